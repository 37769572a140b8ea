/*
 * Holds the game's global state in static fields (screen metrics, progress counters, tutorial
 * flags, hero lineup, equipment, skill levels and wave clears) and saves it to PlayerPrefs as ints
 * and comma-separated strings. A lazily created singleton, kept across scene loads, owns the
 * loaded language table and offers UI, audio, geometry, interpolation and pricing helpers.
 * initialize must run first: it measures the screen, builds the data tables, fills default game
 * info, starts billing and loads the language file. read_information then overwrites those
 * defaults with saved values, writing into ItemSlot objects that set_initgameinfo created.
 */
using UnityEngine;

public class define: MonoBehaviour{
    static public bool debug=false;
    static public bool tstore=false;
    
    static private define m_instance=null;
    /// <summary>
    /// On first access this creates a GameObject named "define" carrying this component. Awake
    /// marks it DontDestroyOnLoad, so the same instance and its text table survive scene changes.
    /// </summary>
    static public define Instance{
        get{
            if(m_instance==null){
                m_instance=new GameObject("define").AddComponent<define>();
            }
            return m_instance;
        }
    }
    
    private define(){
    }
    
    static public int _isreview=0;
    static public int app_idnr=0; //store app id for request review
    static public int screenwidth=960;
    static public int screenheight=640;
    /// <summary>
    /// These initializers run with the 960x640 defaults, so the halves are 480 and 320 and both
    /// ratios are 1 until initialize recomputes them from the real screen.
    /// </summary>
    static public int screenhalfx=screenwidth/2;
    static public int screenhalfy=screenheight/2;
    static public float ratiox=(screenwidth/960.0f);
    static public float ratioy=(screenheight/640.0f);
    static public float rbd=0.5f;

    static public bool _appstarted=false;
    
    static public SystemLanguage _syslang=SystemLanguage.English;
    
    private string[] m_texts;
    
    public GameObject[] m_players=new GameObject[4];
    
    void Awake()
    {
        DontDestroyOnLoad(this);
    }
    
    
    static public int _iscleared=0;

    static public int _tutorial_lobby=0;
    static public int _tutorial_heroshop=0;
    static public int _tutorial_smith=0;
    static public int _tutorial_store=0;
    static public int _tutorial_skillshop=0;
    static public int _tutorial_newheros=0;
    
    static public int _ispurchase=0;
    static public int _viarate=1;
    
    static public int _prologue=0;
    static public int _hard=0;
    static public int _coin=0;
    static public int _catnip=0;
    static public int _worldno=0;
    static public int _stageno=0;
    static public int _playercount=3;
    
    /// <summary>
    /// Sixteen bag slots, each filled by set_initgameinfo with an emptied ItemSlot.
    /// </summary>
    static public ItemSlot[] _inven=new ItemSlot[16];
    static public System.Collections.Generic.List<int> _players=new System.Collections.Generic.List<int>();
    static public int[] _holdheros=new int[10];
    static public System.Collections.Generic.List<int> _roamheros=new System.Collections.Generic.List<int>();
    /// <summary>
    /// Four equipment slots per hero for 12 heroes, in weapon, armor, shield, accessory order: hero
    /// h uses indices h*4 to h*4+3.
    /// </summary>
    static public ItemSlot[] _playeritem=new ItemSlot[48];
    
    /// <summary>
    /// Eleven skill levels per hero for 12 heroes (12*11=132): skill j of hero h sits at h*11+j.
    /// </summary>
    static public int[] _skillLv=new int[132];
    static public int[] _waveclear=new int[120];
    
    static public bool _enablesound=true;
    static public bool _enablemusic=true;

    static public string _debugtext1="none";
    static public string _debugtext2="none";

    public void initialize(){
        _appstarted=true;
        
        screenwidth=Screen.width;
        screenheight=Screen.height;
        
        // On iPhone screens at least 2048 wide the logical size is halved, so 2048x1536 gives
        // 1024x768, halves 512 and 384, ratiox about 1.067 and ratioy 1.2.
        if(Application.platform==RuntimePlatform.IPhonePlayer && Screen.width>=2048)
        {
            screenwidth/=2;
            screenheight/=2;
        }
        
        screenhalfx=screenwidth/2;
        screenhalfy=screenheight/2;
        ratiox=(screenwidth/960.0f);
        ratioy=(screenheight/640.0f);

        // The tables must be built before set_initgameinfo, which reads ArmyData.arrays to equip
        // each hero.
        ItemData.initialize();
        ArmyData.initialize();
        SkillData.initialize();
        MobData.initialize();
        
        set_initgameinfo();
        init_purchase();
        
        // Seeds Unity's random generator from the current millisecond, a value from 0 to 999.
        Random.seed=System.DateTime.Now.Millisecond;

        // Texts load only once per instance, so later initialize calls keep the existing table,
        // including any set_string changes.
        if(m_texts==null)
        {
            string lname="data/lang_en";
            
            // Korean, Japanese and Chinese pick their own file; every other system language falls
            // back to English.
            _syslang=Application.systemLanguage;            

            if(_syslang==SystemLanguage.Korean){
                lname="data/lang_ko";
            }
            else if(_syslang==SystemLanguage.Japanese){
                lname="data/lang_ja";
            }
            else if(_syslang==SystemLanguage.Chinese){
                lname="data/lang_zh-Hans";
            }
            
            TextAsset tdata=Resources.Load(lname) as TextAsset;
            Load_Language(tdata.text);
        }
    }
    
    /// <summary>
    /// Resets the lineup to heroes 0 and 1 and the roaming list to heroes 2 and 3. It also empties
    /// the bag, clears held heroes, re-equips all 12 heroes with their default gear, puts every
    /// hero's first skill at level 1 and clears all waves. Coins, stage and tutorial flags are left
    /// untouched.
    /// </summary>
    void set_initgameinfo(){
        _players.Clear();
        _roamheros.Clear();
        
        _players.Add(0);
        _players.Add(1);
        for(int i=0;i<2;i++)
        {
            _roamheros.Add(2+i);
        }

        for(int i=0;i<16;i++)
        {
            _inven[i]=ItemSlot.create(0);
            _inven[i].empty();
        }
        
        for(int i=0;i<10;i++)
        {
            _holdheros[i]=0;
        }

        // For example, hero 3 gets its weapon at index 12 and its accessory at index 15, taken
        // from ArmyData.arrays[3].
        for(int i=0;i<12;i++)
        {
            aArmy item=ArmyData.arrays[i];
            _playeritem[i*4]=ItemSlot.create(item.weapon);
            _playeritem[i*4+1]=ItemSlot.create(item.armor);
            _playeritem[i*4+2]=ItemSlot.create(item.shield);
            _playeritem[i*4+3]=ItemSlot.create(item.accessory);
        }
        
        for(int i=0;i<12;i++)
        {
            for(int j=0;j<11;j++){
                // Only skill 0 of each hero starts at level 1; for hero 3 that is _skillLv[33].
                _skillLv[i*11+j]=(j==0 ? 1 : 0);
            }
        }

        for(int i=0;i<_waveclear.Length;i++){
            _waveclear[i]=0;
        }
    }
    
    
    void Load_Language(string texts)
    {
        // Each line is "key,text"; the text lands at the line's index, so string ids are line
        // numbers in the file.
        string[] lines=texts.Split('\n');
        
        m_texts=null;
        m_texts=new string[lines.Length];
        
        for(int i=0;i<lines.Length;i++)
        {
            // A line without a comma gives IndexOf -1, so Remove(0,0) keeps the whole line.
            int findex=lines[i].IndexOf(',');
            m_texts[i]=lines[i].Remove(0,findex+1);
            
            int dollar=m_texts[i].IndexOf("$");
            if(dollar>-1){
                // A "$" in the file marks a line break inside a single text entry.
                m_texts[i]=m_texts[i].Replace("$","\n");
            }
        }
    }
    
    public string get_string(int index){
        // Loading texts on demand runs the whole initialize, which also resets the game info
        // arrays and starts billing.
        if(m_texts==null){
            initialize();
        }
        // An index past the end yields an empty string instead of throwing.
        if(index>=m_texts.Length){
            return string.Empty;
        }
        return m_texts[index];
    }
    
    public void set_string(int index,string str)
    {
        // Writes past the end of the table are ignored.
        if(index<m_texts.Length){
            m_texts[index]=str;
        }
    }
    
    
    public void set_NGUIToggleButton(UIImageButton button,bool flag,string on, string off)
    {
        // When flag is true the button shows "off" normally and "on" while pressed; when false the
        // images swap.
        if(flag){
            set_image_NGUIImageButton(button, off, on);
        }
        else{
            set_image_NGUIImageButton(button, on, off);
        }
    }
    
    /// <summary>
    /// Besides disabling the component, this grays the image and turns off every collider under the
    /// button so it can no longer be hit.
    /// </summary>
    public void set_NGUIImageButton_Enable(UIImageButton button,bool isEnable)
    {
        button.enabled=isEnable;
        button.target.color=(isEnable ? Color.white : Color.gray);
        set_collider(button.gameObject, isEnable);
    }
    
    public void set_image_NGUISlider(UISlider slider,string background,string foreground)
    {
        UISprite back = slider.GetComponentInChildren<UISprite>();
        UIFilledSprite top=slider.GetComponentInChildren<UIFilledSprite>();
        
        // MakePixelPerfect resizes a sprite to its native size, so the background's scale is saved
        // first and reapplied to both sprites so the fill keeps the background's size.
        float scalex=back.transform.localScale.x;
        float scaley=back.transform.localScale.y;

        back.spriteName=background;
        back.MakePixelPerfect();
        
        top.spriteName=foreground;
        top.MakePixelPerfect();
        
        back.transform.localScale=new Vector3(scalex,scaley,1);
        top.transform.localScale=new Vector3(scalex,scaley,1);
    }
    
    
    /// <summary>
    /// Keeps the target sprite's scale and position across MakePixelPerfect. Hover reuses the
    /// normal image, so hovering changes nothing.
    /// </summary>
    public void set_image_NGUIImageButton(UIImageButton button,string normal,string pressed)
    {
        float scalex = 0, scaley=0, posx=0,posy=0;
        UISprite button2 = button.target;
        
        if(button2!=null){
            scalex=button2.transform.localScale.x;
            scaley=button2.transform.localScale.y;
            posx=button2.transform.localPosition.x;
            posy=button2.transform.localPosition.y;
        }
        
        button.normalSprite=normal;
        button.hoverSprite= normal;
        button.pressedSprite=pressed;

        if(button2!=null){
            button.target.spriteName=normal;
            button.target.MakePixelPerfect();

            button2.transform.localScale=new Vector3(scalex,scaley,1);
            Vector3 vec2=button2.transform.localPosition;
            vec2.x=posx;vec2.y=posy;
            button2.transform.localPosition = vec2;
        }
    }
    
    public void set_image_NGUIImageButtonWithSprite(UIImageButton button,UISprite sprite,string normal,string pressed)
    {
        if(button!=null)
        {
            button.target=sprite;
            set_image_NGUIImageButton(button, normal, pressed);
            
            // GetComponentInChildren also searches the button's own object; the first UISprite
            // found takes the given sprite's atlas and the normal image.
            UISprite sprite2 = button.GetComponentInChildren<UISprite>();
            if(sprite2!=null){
                sprite2.atlas=sprite.atlas;
                sprite2.spriteName=normal;
            }
        }
    }
    
    public void set_collider(GameObject obj,bool enable)
    {
        if(obj==null){
            return;
        }
        
        // Includes colliders on the object itself and on all its children.
        Collider[] cols=obj.GetComponentsInChildren<Collider>();
        
        foreach(Collider c in cols){
            c.enabled=enable;
        }
    }
    
    public void set_active_collider(GameObject obj,bool enable)
    {
        if(obj==null){
            return;
        }
        obj.SetActive(enable);
        set_collider(obj, enable);
    }
    
    /// <summary>
    /// Adds first and then clamps, so 8 + 5 with the range 0 to 10 gives 10, and 3 - 5 gives 0.
    /// </summary>
    public float increase_clamp(float fvalue,float min,float max,float increasevalue)
    {
        fvalue+=increasevalue;
        if(fvalue <min){
            fvalue=min;
        }
        if(fvalue >max){
            fvalue=max;
        }
        return fvalue;
    }
    
    /// <summary>
    /// Booleans are stored as 1 or 0, because PlayerPrefs has no boolean type.
    /// </summary>
    public void save_option()
    {
        PlayerPrefs.SetInt("viarate",_viarate);
        PlayerPrefs.SetInt("enablesound",(_enablesound ? 1 : 0));
        PlayerPrefs.SetInt("enablemusic",(_enablemusic ? 1 : 0));
    }
    
    
    public void save_information()
    {
        // read_information ignores the whole save unless this string matches, so a change to the
        // layout below has to change both the version and the reader together.
        PlayerPrefs.SetString("FileVersion","1.00");
        
        PlayerPrefs.SetInt("review",_isreview);
        PlayerPrefs.SetInt("prologue",_prologue);
        PlayerPrefs.SetInt("hard",_hard);
        
        PlayerPrefs.SetInt("iscleared",_iscleared);
        
        PlayerPrefs.SetInt("tutorial_lobby",_tutorial_lobby);
        PlayerPrefs.SetInt("tutorial_heroshop",_tutorial_heroshop);
        PlayerPrefs.SetInt("tutorial_smith",_tutorial_smith);
        PlayerPrefs.SetInt("tutorial_store",_tutorial_store);
        PlayerPrefs.SetInt("tutorial_skillshop",_tutorial_skillshop);
        PlayerPrefs.SetInt("tutorial_newheros",_tutorial_newheros);
        
        PlayerPrefs.SetInt("coin",_coin);
        PlayerPrefs.SetInt("catnip",_catnip);
        PlayerPrefs.SetInt("stageno",_stageno);
        PlayerPrefs.SetInt("worldno",_worldno);
        PlayerPrefs.SetInt("ispurchase",_ispurchase);
        PlayerPrefs.SetInt("playercount",_playercount);
    
        // Each slot is written as 8 numbers, idx, Lv, then three optype/opvalue pairs, with every
        // number followed by a comma; 16 slots give 128 numbers and a trailing comma.
        string inven=string.Empty;
        for(int i=0;i<16;i++)
        {
            inven+=_inven[i].idx+",";
            inven+=_inven[i].Lv+",";
            for(int j=0;j<3;j++)
            {
                inven+=_inven[i].optype[j]+",";
                inven+=_inven[i].opvalue[j]+",";
            }
        }
        
        string playeritem=string.Empty;
        for(int i=0;i<48;i++)
        {
            playeritem+=_playeritem[i].idx+",";
            playeritem+=_playeritem[i].Lv+",";
            for(int j=0;j<3;j++)
            {
                playeritem+=_playeritem[i].optype[j]+",";
                playeritem+=_playeritem[i].opvalue[j]+",";
            }
        }
        
        string playersinfo=string.Empty;
        for(int i=0;i<_players.Count;i++)
        {
            playersinfo+=_players[i]+",";
        }
        
        string pholdheros=string.Empty;
        for(int i=0;i<10;i++)
        {
            pholdheros+=_holdheros[i]+",";
        }
        
        string sroamheros=string.Empty;
        for(int i=0;i<_roamheros.Count;i++)
        {
            sroamheros+=_roamheros[i]+",";
        }

        string skillLv=string.Empty;
        for(int i=0;i<_skillLv.Length;i++){
            skillLv+=_skillLv[i]+",";
        }
        
        string pwaveclear=string.Empty;
        for(int i=0;i<_waveclear.Length;i++){
            pwaveclear+=_waveclear[i]+",";
        }

        PlayerPrefs.SetString("inven",inven);
        PlayerPrefs.SetString("playeritem",playeritem);
        PlayerPrefs.SetString("players",playersinfo);
        PlayerPrefs.SetString("holdheros",pholdheros);
        PlayerPrefs.SetString("roamheros",sroamheros);
        PlayerPrefs.SetString("skillLv",skillLv);
        PlayerPrefs.SetString("waveclear",pwaveclear);
    }

    public void read_option()
    {
        // Missing keys default to 1. Any stored value other than 1 reads back as disabled.
        _viarate=PlayerPrefs.GetInt("viarate",1);
        
        int isenablesound=PlayerPrefs.GetInt("enablesound",1);
        _enablesound=(isenablesound==1 ? true : false);
        int isenablemusic=PlayerPrefs.GetInt("enablemusic",1);
        _enablemusic=(isenablemusic==1 ? true : false);
    }
    
    /// <summary>
    /// Reading writes into existing ItemSlot objects, so set_initgameinfo (through initialize) must
    /// have created them before this runs.
    /// </summary>
    public void read_information()
    {
        string sver=PlayerPrefs.GetString("FileVersion");
        // A missing or different version returns before anything changes, leaving the current
        // defaults in place.
        if(sver!="1.00"){
            return;
        }

        char[] delimitors ={','};

        _isreview=PlayerPrefs.GetInt("review",0);
        _prologue=PlayerPrefs.GetInt("prologue",0);
        _hard=PlayerPrefs.GetInt("hard",0);

        _iscleared=PlayerPrefs.GetInt("iscleared",0);
        
        _tutorial_lobby=PlayerPrefs.GetInt("tutorial_lobby",0);
        _tutorial_heroshop=PlayerPrefs.GetInt("tutorial_heroshop",0);
        _tutorial_smith=PlayerPrefs.GetInt("tutorial_smith",0);
        _tutorial_store=PlayerPrefs.GetInt("tutorial_store",0);
        _tutorial_skillshop=PlayerPrefs.GetInt("tutorial_skillshop",0);
        _tutorial_newheros=PlayerPrefs.GetInt("tutorial_newheros",0);
        
        _coin=PlayerPrefs.GetInt("coin",0);
        _catnip=PlayerPrefs.GetInt("catnip",0);
        _stageno=PlayerPrefs.GetInt("stageno",0);
        _worldno=PlayerPrefs.GetInt("worldno",0);
        
        _ispurchase=PlayerPrefs.GetInt("ispurchase",0);
        
        _playercount=PlayerPrefs.GetInt("playercount",3);
        
        string sinven=PlayerPrefs.GetString("inven");
        string splayeritem=PlayerPrefs.GetString("playeritem");
        string splayersinfo=PlayerPrefs.GetString("players");
        string spholdheros=PlayerPrefs.GetString("holdheros");
        string sroamheros=PlayerPrefs.GetString("roamheros");
        string sskillLv=PlayerPrefs.GetString("skillLv");
        string swaveclear=PlayerPrefs.GetString("waveclear");
        
        // A save that has reached a world but sits at stage 0 is moved to stage 1.
        if(_worldno>0 && _stageno==0){
            _stageno=1;
        }
        
        // The lists are cleared because the saved entries are appended below; the fixed arrays are
        // overwritten in place instead.
        _players.Clear();
        _roamheros.Clear();
        
        if(sinven.Length>1)
        {
            string[] strs=sinven.Split(delimitors);
            
            int c=0;
            // i counts slots and c counts numbers, with each slot taking 8. For "5,2,0,0,0,0,0,0,"
            // the split gives 9 parts; slot 0 uses parts 0 to 7, and the empty part 8 from the
            // trailing comma ends the loop.
            for(int i=0;c<strs.Length;i++)
            {
                if(strs[c].Length>0)
                {
                    _inven[i].idx=int.Parse(strs[c++]);
                    _inven[i].Lv=int.Parse(strs[c++]);
                    for(int j=0;j<3;j++)
                    {
                        _inven[i].optype[j]=int.Parse(strs[c++]);
                        _inven[i].opvalue[j]=int.Parse(strs[c++]);
                    }
                }
                else{
                    break;
                }
            }
        }
        
        
        if(splayeritem.Length>1)
        {
            string[] strs=splayeritem.Split(delimitors);
            
            int c=0;
            for(int i=0;c<strs.Length;i++)
            {
                if(strs[c].Length>0)
                {
                    _playeritem[i].idx=int.Parse(strs[c++]);
                    _playeritem[i].Lv=int.Parse(strs[c++]);
                    for(int j=0;j<3;j++)
                    {
                        _playeritem[i].optype[j]=int.Parse(strs[c++]);
                        _playeritem[i].opvalue[j]=int.Parse(strs[c++]);
                    }
                }
                else{
                    break;
                }
            }
        }
        
        if(splayersinfo.Length>1)
        {
            string[] strs=splayersinfo.Split(delimitors);
            
            for(int i=0;i<strs.Length;i++)
            {
                // Empty parts, such as the one after the trailing comma, are skipped.
                if(strs[i].Length>0)
                {
                    _players.Add(int.Parse(strs[i]) );
                }
            }
        }
        
        if(spholdheros.Length>1)
        {
            string[] strs=spholdheros.Split(delimitors);
            
            for(int i=0;i<strs.Length;i++)
            {
                if(strs[i].Length>0)
                {
                    _holdheros[i]=int.Parse(strs[i]);
                }
            }
        }
        
        if(sroamheros.Length>1)
        {
            string[] strs=sroamheros.Split(delimitors);
            
            for(int i=0;i<strs.Length;i++)
            {
                if(strs[i].Length>0)
                {
                    _roamheros.Add(int.Parse(strs[i]) );
                }
            }
        }
        
        if(sskillLv.Length>1)
        {
            string[] strs=sskillLv.Split(delimitors);
            
            for(int i=0;i<strs.Length;i++)
            {
                if(strs[i].Length>0)
                {
                    _skillLv[i]=int.Parse(strs[i]);
                }
            }
        }
        
        if(swaveclear.Length>1)
        {
            string[] strs=swaveclear.Split(delimitors);
            
            for(int i=0;i<strs.Length;i++)
            {
                if(strs[i].Length>0)
                {
                    _waveclear[i]=int.Parse(strs[i]);
                }
            }
        }
        
        delimitors=null;
        
        // A first equipment entry with idx 0 or an empty lineup counts as no usable save, and
        // set_initgameinfo restores the default heroes, gear, skills and waves; coins and counters
        // read above are kept.
        if(_playeritem[0].idx==0 || _players.Count==0){
            set_initgameinfo();
        }
    }
    
    public void reset_information()
    {
        _isreview=0;
        _prologue=0;
        _hard=0;
        // A fresh game starts with 100 coins; the reset is written to PlayerPrefs at once by
        // save_information.
        _coin=100;
        _catnip=0;
        _stageno=0;
        _worldno=0;
        _ispurchase=0;
        _playercount=3;
        
        _iscleared=0;
        
        _tutorial_lobby=0;
        _tutorial_heroshop=0;
        _tutorial_smith=0;
        _tutorial_store=0;
        _tutorial_skillshop=0;
        _tutorial_newheros=0;

        _players.Clear();
        _roamheros.Clear();
        
        set_initgameinfo();
        save_information();
    }
    
    public float get_angle(float ax,float ay,float bx,float by)
    {
        // Returns the signed angle in radians from the cross and dot products; for a=(1,0) and
        // b=(0,1) it gives -π/2, and for a=(0,1) and b=(1,0) it gives +π/2.
        return Mathf.Atan2( (bx*ay - by*ax), (bx*ax + by*ay));
    }
    
    
    Rect m_rect0=new Rect();
    Rect m_coods=new Rect();
    
    public void DrawTextureWithTexCoords(Texture tex, float x,float y,float w,float h, float u,float v,float uw,float vw)
    {
        float ts0=tex.width;
        float ts1=tex.height;
        
        m_rect0.Set(x,y,w,h);
        // Converts a pixel rectangle measured from the texture's top edge into normalized
        // coordinates measured from the bottom. On a 256-high texture, v=0 and vw=64 give a y of
        // (256-64)/256 = 0.75.
        m_coods.Set(u/ts0, (tex.height-(v+vw) )/ts1, uw/ts0,vw/ts1);
        GUI.DrawTextureWithTexCoords(m_rect0, tex, m_coods,true);
    }
    
    public void PlayWave(AudioSource source,AudioClip clip)
    {
        // The volume is reset to 1 on every call, even when sound is off and nothing plays.
        source.volume=1;
        if(_enablesound){
            source.PlayOneShot(clip);
        }
    }
    
    public void PlayBGM(AudioSource source)
    {
        if(_enablemusic){
            source.Play();
        }
        else{
            source.Pause();
        }
    }
    
    public void ConnectReviewPage_IOS(int app_idnr)
    {
    }
    
    public void ConnectReviewPage_TStore(string productid)
    {
        // The link opens only when the tstore flag is on; otherwise the call does nothing.
        if(tstore){
            string url="http://tsto.re/"+productid;
            Application.OpenURL(url);
        }
    }
    
    public void ConnectReviewPage_Android(string bundle)
    {
        string url= "https://play.google.com/store/apps/details?id="+bundle+"&reviewId=0";
        Application.OpenURL(url); 
    }
    
    public void ConnectIOSAppLink(int app_idnr)
    {
    }
    
    public int GetIndexFromString(string str,string token)
    {
        // TrimStart removes any leading characters found in token, treating it as a set of
        // characters, not as a prefix. "slot12" with "slot" gives 12, and int.Parse throws if
        // anything non-numeric remains.
        string strnew=str.TrimStart(token.ToCharArray());
        return int.Parse(strnew);
    }
    
    public static bool GetFlag(uint flag, uint c)
    {
        // True when any bit of c is set in flag.
        return ((flag & c)!=0);
    }
    
    public static uint setFlag(uint flag, uint c)
    {
        // The bits of c are added only when none of them is already set, so a multi-bit c that is
        // partly set leaves flag unchanged.
        if((flag & c)==0)
        {
            flag |= c;
        }
        return flag;
    }

    public bool check_buttontouch(Camera camera,Collider col)
    {
        if(Input.GetMouseButton(0)==false && Input.touchCount==0){
            return false;
        }
        
        // The first touch takes priority; otherwise the mouse position is used while the left
        // button is held.
        Vector3 pos=(Input.touchCount>0 ? (Vector3)Input.touches[0].position : Input.mousePosition);
        
        Ray ray=camera.ScreenPointToRay(pos);
        RaycastHit hit;
        
        if(col.Raycast(ray,out hit, 100000.0f))
        {
            return true;
        }
        return false;
    }
    
    public void GetBezierCurv3D(ref Vector3 outv, Vector3 p1,Vector3 p2,Vector3 p3,float t)
    {
        // Quadratic Bezier (1-t)²p1 + 2(1-t)t·p2 + t²p3; at t=0.5 this is 0.25·p1 + 0.5·p2 +
        // 0.25·p3.
        float tt=t*t;
        float u=1.0f - t;
        float uu=u*u;
        
        outv.x=p1.x*uu + 2.0f*p2.x*u*t + p3.x*tt;
        outv.y=p1.y*uu + 2.0f*p2.y*u*t + p3.y*tt;
        outv.z=p1.z*uu + 2.0f*p2.z*u*t + p3.z*tt;
    }

    Vector2 outv2d=new Vector2(0,0);

    //p1,p2,p3,:curvpoint
    public Vector2 GetBezierCurv2D(Vector2 p1,Vector2 p2, Vector2 p3, float starttime,float endtime, float curtime)
    {
        if(starttime>endtime){
            starttime=endtime;
        }
        
        // curtime counts from the start, since starttime is not subtracted: a span from 2 to 4
        // with curtime 1 gives t=0.5. t is then clamped to the range 0 to 1.
        float t=(curtime)/(endtime-starttime);
        if(t>1.0f){
            t=1.0f;
        }
        if(t<0.0f){
            t=0.0f;
        }

        float tt=t*t;
        float u=1.0f - t;
        float uu=u*u;
        
        // outv2d is a shared scratch Vector2, but Vector2 is a struct, so every caller receives
        // its own copy.
        outv2d.x=p1.x*uu + 2.0f*p2.x*u*t + p3.x*tt;
        outv2d.y=p1.y*uu + 2.0f*p2.y*u*t + p3.y*tt;
        
        return outv2d;
    }
    
    public Vector2 GetLinerVector2D(Vector2 p1, Vector2 p2 , float starttime, float endtime,float curtime)
    {
         if(starttime>endtime){
            starttime=endtime;
        }
        
        float t=(curtime)/(endtime-starttime);
        if(t>1.0f){
            t=1.0f;
        }
        if(t<0.0f){
            t=0.0f;
        }
        
        // Linear blend with the same timing rule as the Bezier helper: t=0.25 between (0,0) and
        // (8,4) gives (2,1).
        outv2d.x=p1.x *(1.0f-t)+p2.x*t;
        outv2d.y=p1.y *(1.0f-t)+p2.y*t;
        
        return outv2d;
    }
    
    
    public Vector2 GetLinerVector2D(float x1,float y1,float x2,float y2, float starttime, float endtime,float curtime)
    {
         if(starttime>endtime){
            starttime=endtime;
        }
        
        float t=(curtime)/(endtime-starttime);
        if(t>1.0f){
            t=1.0f;
        }
        if(t<0.0f){
            t=0.0f;
        }
        
        outv2d.x=x1 *(1.0f-t)+x2*t;
        outv2d.y=y1 *(1.0f-t)+y2*t;
        
        return outv2d;
    }
    
    
    public void setPosition(Transform source,float x,float y,float z)
    {
        Vector3 vec=source.position;
        vec.x=x;vec.y=y;vec.z=z;
        source.position=vec;
    }
    
    
    public void setScale(Transform source,float x,float y,float z)
    {
        Vector3 vec=source.localScale;
        vec.x=x;vec.y=y;vec.z=z;
        source.localScale=vec;
    }
    
    
    Vector2 vec1=new Vector2(0,0);
    Vector2 vec2=new Vector2(0,0);
    
    /// <summary>
    /// These distances use only x and y, ignoring z; vec1 and vec2 are reused scratch values.
    /// </summary>
    public float get_distance(float x1,float y1,float x2,float y2)
    {
        vec1.Set(x1,y1);
        vec2.Set(x2,y2);
        return Vector2.Distance(vec1, vec2);
    }
    
    public float get_distance(Vector3 p1,Vector3 p2)
    {        
        vec1.Set(p1.x, p1.y);
        vec2.Set(p2.x, p2.y);
        return Vector2.Distance(vec1, vec2);
    }
    
    public float get_distance(GameObject a,GameObject b)
    {
        vec1.Set(a.transform.position.x, a.transform.position.y);
        vec2.Set(b.transform.position.x, b.transform.position.y);
        return Vector2.Distance(vec1, vec2);
    }
    
    public int get_price(int baseprice,int increase,int Lv,int maxLv)
    {
        // The level is capped at maxLv-1. Each level past 1 adds an increment that itself grows by
        // the first increment: base 100, increase 10, Lv 4 gives 110, 130, 160. Lv 1 or lower
        // returns the base price.
        if(Lv>=maxLv){
            Lv=maxLv-1;
        }
        
        int newincrease=increase;
        int price=baseprice;
        
        for(int i=0;i<Lv-1;i++){
            price+=increase;
            increase+=newincrease;
        }
        return price;
    }
    
    public string[] split_string(string token,string source)
    {
        // Each character of token acts as a separate separator.
        return source.Split(token.ToCharArray());
    }
    
    public void init_purchase()
    {
        string base64Key="YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        // Starts Google in-app billing with the given base64 key string; initialize calls this
        // after the game info is set up.
        GoogleIAB.init(base64Key);
    }
}
