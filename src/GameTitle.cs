/*
 * Runs the title screen: sets up saved settings, scales the UI panels, plays background music and
 * drives the idle animations and sounds each frame. Button presses arrive as names in
 * OnClickButtonUp, which hands each one to a handler. The handlers switch between four panels by
 * turning colliders off on the panel being left and on for the panel being opened. Index 0 is the
 * main menu, 1 options, 2 reset confirmation and 3 more games. Sound and music toggles are written
 * back with save_option straight away.
 */
using System;
using System.Security.Cryptography;

using UnityEngine;

using SmoothMoves;

public class GameTitle : GameBasic {
    
    public AudioSource m_bgm;
    public AudioClip[] m_snd;
    
    public UIImageButton[] m_butSnd;
    public UIPanel[] m_panels;
    public UIImageButton m_butOption;
    
    public BoneAnimation m_anim;
    public UISprite[] m_signclr;
    /// <summary>
    /// Seconds since the last sign sprite change; reset to zero after passing one second.
    /// </summary>
    float m_timer_signclr;
    /// <summary>
    /// Index of the one visible m_signclr sprite, cycling 0, 1, 2.
    /// </summary>
    int m_count_signclr;
    
    /// <summary>
    /// Seconds since the last random idle cry; one plays after every ten seconds.
    /// </summary>
    float m_timer_catcry;
    
    void Awake() {
        // Initialization runs only on the first start of the app, but options and information are
        // read again each time this scene wakes.
        if( !define._appstarted ) {
            define.Instance.initialize();
        }
        
        define.Instance.read_option();
        define.Instance.read_information();
    }
    
    
    void Start() {
        
        // Null entries in m_panels are skipped, so empty slots in the array are allowed.
        foreach( UIPanel _panel in m_panels ) {
            if( _panel != null ) _panel.transform.localScale = new Vector3( define.ratiox, define.ratioy, 1.0f );            
        }
        
        
        define.Instance.PlayBGM( m_bgm );
        
        define.Instance.set_NGUIToggleButton( m_butSnd[0], define._enablemusic, "title_bgm00", "title_bgm01" );
        define.Instance.set_NGUIToggleButton( m_butSnd[1], define._enablesound, "title_sound00", "title_sound01" );
        
        // Only sprite 0 stays visible at first, matching the starting m_count_signclr of 0.
        m_signclr[1].gameObject.SetActive(false);
        m_signclr[2].gameObject.SetActive(false);
    }
    
    void Update() {
     
        // A quit alert is only requested while no alert window exists, so holding Escape doesn't
        // keep asking for new ones.
        if( AlertWindow.m_alertobject == null ){
            if( Input.GetKey( KeyCode.Escape ) ){
                AlertWindow.create_alertviewWithType( "Are you sure quit?", AlertWindow.AlertType.Alert_GameEnd );
            }
        }
        
        m_timer_signclr += Time.deltaTime;
        if( m_timer_signclr > 1.0f ) {
            m_timer_signclr = 0.0f;

            // Wraps the count at three; for example, from 2 it rises to 3 and goes back to 0, so
            // sprite 0 is shown next.
            if( ++m_count_signclr >= 3 ) {
                m_count_signclr = 0;
            }
            for( int i=0; i<3; i++ ) m_signclr[i].gameObject.SetActive( i==m_count_signclr?true:false );
        }
        
        m_timer_catcry += Time.deltaTime;
        if( m_timer_catcry > 10.0f ) {
            m_timer_catcry = 0.0f;
            // Random.Range with ints excludes its upper bound, so this picks m_snd[3] to m_snd[8],
            // which means m_snd needs at least ten clips.
            define.Instance.PlayWave( audio, m_snd[3+UnityEngine.Random.Range(0, 6)] );
        }
    }
    
    
    void onClickGoBattle() {
        
        define.Instance.PlayWave( audio, m_snd[9] );
        
        AutoFade.Instance.start_loading();
        // A prologue value above zero loads scene 3, otherwise scene 5, fading through black
        // either way.
        if( define._prologue > 0) {
            AutoFade.LoadLevel( 3, 1.5f, 1.5f, Color.black);
        } else {
            AutoFade.LoadLevel( 5, 1.5f, 1.5f, Color.black);
        }
    }
    
    void onClickSound(int type) {
        
        define.Instance.PlayWave( audio, m_snd[0] );
        
        if( type == 0 ) {
            define._enablemusic = !define._enablemusic;
            define.Instance.set_NGUIToggleButton( m_butSnd[0], define._enablemusic, "title_bgm00", "title_bgm01" );
            if( m_bgm != null ) {
                // Music is paused rather than stopped, so turning it back on resumes the track
                // where it left off.
                if(define._enablemusic) {m_bgm.Play();} else {m_bgm.Pause();}
            }
            
            define.Instance.save_option();
        } else if( type == 1 ) {
            define._enablesound = !define._enablesound;
            define.Instance.set_NGUIToggleButton( m_butSnd[1], define._enablesound, "title_sound00", "title_sound01" );
            
            define.Instance.save_option();
        } else if( type == 2 ) {
            
            //set enable of panels
            define.Instance.set_collider( m_panels[1].gameObject, false );
            // Type 2 opens the reset confirmation over the options panel, and the bone animation
            // is hidden until onClickResetConfirm shows it again.
            define.Instance.set_active_collider( m_panels[2].gameObject, true );
            
            m_anim.gameObject.SetActive( false );
        }
    }
    
    void onClickOption() {
        
        define.Instance.PlayWave( audio, m_snd[0] );

        //set enable of panels
        define.Instance.set_collider( m_panels[0].gameObject, false );
        define.Instance.set_active_collider( m_panels[1].gameObject, true );
    }
    
    void onClickLinkApp(int type) {
        
        // No connection shows a message instead of opening the store page.
        if( Application.internetReachability == NetworkReachability.NotReachable ) {
            AlertMessage.create_alertmessage( "Connect Failed.\nPlease, Check network." );
        } else {
            if( type == 0 ) {
                define.Instance.ConnectReviewPage_Android( "com.elmeren.bloodygirl" );
            } else {
                define.Instance.ConnectReviewPage_Android( "com.elmeren.eternityhero" );
            }
        }
    }
    
    void onClickResetConfirm(int type) {
        
        if( type == 1 ) {
            
            // On confirm, the lobby's static shop update list is cleared before the saved
            // information is reset.
            GameLobby.m_update_shoplist.Clear();
            
            define.Instance.PlayWave( audio, m_snd[2] );
            define.Instance.reset_information();
        }
        else {
            define.Instance.PlayWave( audio, m_snd[0] );
        }
        
        // Both answers close the options and confirmation panels and give input back to the main
        // menu, so a reset always returns straight to the title.
        define.Instance.set_active_collider( m_panels[1].gameObject, false );
        define.Instance.set_active_collider( m_panels[2].gameObject, false );
        
        define.Instance.set_collider( m_panels[0].gameObject, true );
        
        m_anim.gameObject.SetActive( true );
    }
    
    void onClickOptionBack() {
        define.Instance.PlayWave( audio, m_snd[0] );
        define.Instance.set_active_collider( m_panels[1].gameObject, false );
        define.Instance.set_collider( m_panels[0].gameObject, true );
    }
    
    void onClickMoreGameBack() {
        define.Instance.PlayWave( audio, m_snd[0] );
        define.Instance.set_active_collider( m_panels[3].gameObject, false );
        define.Instance.set_collider( m_panels[0].gameObject, true );
    }
    
    void onClickMoreGame() {
        define.Instance.PlayWave( audio, m_snd[0] );
        define.Instance.set_collider( m_panels[0].gameObject, false );
        define.Instance.set_active_collider( m_panels[3].gameObject, true );
    }
    
    /// <summary>
    /// The base class requires these overrides; this screen needs no behaviour from them apart from
    /// the fade log.
    /// </summary>
    public override void play_wave( int idx ){}
    
    public override void GUIGameEndMode_Destory(){
    }
    
    public override void did_fade_end() {
        Debug.Log( "did_fade_end : GameTitle" );
    }
    
    /// <summary>
    /// Names with no match are ignored. The "butReset" button sends type 2 to onClickSound, which
    /// opens the confirmation.
    /// </summary>
    void OnClickButtonUp( string type ){
        
        if( type == "butGoBattle" ) {
            onClickGoBattle();
        }else if( type == "butMusic" ) {
            onClickSound(0);
        }else if( type == "butSound" ) {
            onClickSound(1);
        }else if( type == "butReset" ) {
            onClickSound(2);
        }else if( type == "butOption" ) {
            onClickOption();
        }else if( type == "butResetOK" ) {
            onClickResetConfirm(1);
        }else if( type == "butResetNO" ) {
            onClickResetConfirm(0);
        }else if( type == "butOptionCancel" ) {
            onClickOptionBack();
        }else if( type == "butMoreGameCancel" ) {
            onClickMoreGameBack();
        }else if( type == "butMoreGame" ) {
            onClickMoreGame();
        }else if( type == "butLinkAlice" ) {
            onClickLinkApp(0);
        }else if( type == "butLinkEternity" ) {
            onClickLinkApp(1);
        }
    }
    void OnClickButtonDown( string type ){
        
    }

    void OnActivate(UICheckbox check) {
        
    }
}
