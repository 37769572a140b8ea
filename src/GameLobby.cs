/*
 * Runs the lobby scene: world map, item shop, smith (equipment), hero home, skill shop, bank
 * purchases and tutorials. Start builds or restores a random shop stock and draws the current
 * world, and Update passes touches to whichever panel is active (shop is panel 5, smith 4, hero
 * home 7). The shop and smith share one drag state: a press picks a slot through check_storetouch,
 * moving more than 15 pixels lifts the item into m_itemdrag, and releasing drops it on the slot
 * under the last touch point. Persistent progress lives in static fields of define and is saved
 * after each change, while buttons arrive by name through OnClickButtonUp.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameLobby : GameBasic
{
    /// <summary>
    /// Reward item for the event area chosen last, with three option type/value pairs filled in by
    /// set_event_window. Being static, it outlives this lobby instance.
    /// </summary>
    public static ItemSlot m_reward;
    /// <summary>
    /// Event number of the chosen area, or 0 for an ordinary wave. Awake and onClickWaveSelect
    /// reset it, and set_event_window sets it.
    /// </summary>
    public static int m_eventtype = 0;
    /// <summary>
    /// Index of the wave picked last on the map. Start's new-heroes tutorial check reads it.
    /// </summary>
    public static int m_selectwaveno = 0;
    public AudioSource m_bgm;
	/// <summary>
	/// Clips indexed by play_wave. Update plays one of indices 7 to 11 at random every ten seconds,
	/// so the array needs at least 12 entries.
	/// </summary>
	public AudioClip[] m_snd;
    public UIImageButton m_butGoBattle;
	public UIAnchor[] m_tutorial_anchor;
	public UISysFontLabel[] m_tutorial_comment;
    /// <summary>
    /// Panel roles by index as used here: 0 world map, 1 bank, 2 event window, 4 smith, 5 shop, 7
    /// hero home, 8 skill shop. Update, check_storetouch and set_shoptext test which of these is
    /// active.
    /// </summary>
    public UIPanel[] m_panels;
    /// <summary>
    /// Only rescaled to the screen ratio in Start.
    /// </summary>
    public UIPanel[] m_panels_subs;
	/// <summary>
	/// One wave selector per world (indices 0 to 3). onClickWorld enables only the selector of the
	/// world being shown.
	/// </summary>
	public UIAnchor[] m_waveselect;
	public UISysFontLabel m_worldtitle;
    /// <summary>
    /// Two icon atlases: index 0 holds items of kind 6 or lower and kind 13, index 1 holds every
    /// other kind. The same test picks the atlas wherever an item icon is drawn.
    /// </summary>
    public UISprite[] m_equipicon;
    public UICamera m_uicamera;
    /// <summary>
    /// Icon that follows the finger while an item is dragged. It is active only between a lift in
    /// onClickSlot* and the drop in update_shop or update_smith.
    /// </summary>
    public UISprite m_dragitem;
    public UILabel m_equipLv;

    // shop
    public static List<aItem> m_update_shoplist = new List<aItem>();
    /// <summary>
    /// Sixteen shop slots. After Start every entry is non-null, and empty slots hold item index 0,
    /// so the drawing code reads .idx without null checks.
    /// </summary>
    ItemSlot[] m_shopslot = new ItemSlot[16];
    public UISprite m_wavechoice;
    public UIImageButton[] m_butslot_shop_shop;
    public UIImageButton[] m_butslot_shop_inven;
    public UILabel[] m_shop_gold;
    public UISysFontLabel[] m_shopitemname;
    public UISysFontLabel m_shopitemcontents;
	public UISprite[] m_shop_players;
	public UISprite[] m_shop_players_disable;
    public UISprite m_shop_select;
    public UISprite m_shop_selecticon;
    public UISprite[] m_shop_valueicon;
    public UISprite[] m_shop_valueicon_magic;
    public UISysFontLabel[] m_shop_value;
    public UISysFontLabel[] m_shop_value_magic;
    public UISysFontLabel[] m_shop_value_option;
    public UIImageButton m_shop_buysell;
    public UISprite[] m_shop_itemstate;
    public UIAnchor[] m_shop_explainboard;

    /// <summary>
    /// Item being dragged. idx 0 means no drag. An index of 1000 or more means it came from the
    /// inventory (onClickSlotInven adds 1000). A smaller index means it came from a shop slot or an
    /// equipment slot.
    /// </summary>
    ItemSlot m_itemdrag = new ItemSlot();

    /// <summary>
    /// Slot where the current press or selection started. In the skill shop it is the selected
    /// skill slot, and in hero home it is set to -1.
    /// </summary>
    int m_sourceslot = 0;
    /// <summary>
    /// Hit code of the current press from check_storetouch (1000+i for an inventory slot, i for
    /// another slot, -1 for none). It is reset to -1 on release.
    /// </summary>
    int m_resultslot = 0;

    /// <summary>
    /// True while a press is held, so the slot hit test runs only on the press's first frame.
    /// </summary>
    bool m_touchdown = false;

	/// <summary>
	/// Latest touch position. The drop test reuses it after release, because Input no longer
	/// reports a position then.
	/// </summary>
	Vector3 m_touchpoint = new Vector3();
    /// <summary>
    /// Position where the current press began, used to measure drag distance.
    /// </summary>
    Vector3 m_touchbegin = new Vector3();

    // Smith
    public UIImageButton[] m_smith_players;
    public UISprite[] m_smith_itemstate;
    public UIImageButton[] m_butslot_smith_equip;
    public UIImageButton[] m_butslot_smith_inven;
    public UILabel[] m_smith_gold;
    public UISprite[] m_smith_hero_disable;
    public UISprite[] m_smith_equip_disable;
    public UISysFontLabel[] m_smith_itemname;
    public UISysFontLabel m_smith_itemcontents;
    public UISprite m_smith_select;
    public UISprite m_smith_selecticon;
    public UISprite[] m_smith_valueicon;
    public UISprite[] m_smith_valueicon_magic;
    public UISysFontLabel[] m_smith_value;
    public UISysFontLabel[] m_smith_value_magic;
    public UISysFontLabel[] m_smith_value_option;
    public UILabel m_smith_charLv;

    /// <summary>
    /// Index into define._players in the smith and skill shop. In hero home it indexes
    /// define._roamheros instead.
    /// </summary>
    int m_selectplayer = 0;
    /// <summary>
    /// Slot currently shown in the detail panel. The buy/sell and upgrade buttons act on this
    /// reference, so changes land in the real inventory or equipment slot.
    /// </summary>
    ItemSlot m_selectslot = null;
    /// <summary>
    /// Longest distance from the press start reached during this press. Because it never shrinks,
    /// moving back toward the start does not cancel a pending lift.
    /// </summary>
    float m_touchlength = 0.0f;

    public UISprite m_smith_herofocus;
    public UISprite[] m_smith_disable;

    public UIImageButton m_smith_upgrade;

    public UISysFontLabel[] m_smith_str_status;

    /// <summary>
    /// 1 while the player is choosing the target of a magic ticket. update_smith does nothing while
    /// this is above zero, and onClickSlot_MagicTicket acts only at 1.
    /// </summary>
    int m_mode_magicticket = 0;
    public SmoothMoves.Sprite m_smith_magicbackground;

    public UIAnchor[] m_smith_explainboard;

    // Home
    public UIImageButton[] m_home_players;
    public UIImageButton[] m_butslot_home_inven;
    public UISysFontLabel[] m_home_itemname;
    public UISysFontLabel m_home_itemcontents;
    public UISprite m_home_selecticon;
    public UISysFontLabel[] m_home_heropoints;
    public UILabel[] m_home_gold;
    public UISprite[] m_employs;

    /// <summary>
    /// Snapshot of the party taken on entering hero home. onClickBackFromHome compares against it
    /// to decide whether hero objects must be respawned.
    /// </summary>
    List<int> m_players = new List<int>();

    // Skill
    public UIImageButton[] m_skill_players;
    public UIImageButton[] m_butslot_skill;
    public UISprite[] m_skill_disable;
    public UILabel[] m_skill_gold;
    public UISysFontLabel[] m_skill_itemname;
    public UISysFontLabel m_skill_itemcontents;
    public UISprite[] m_skill_selecticon;
    public UISysFontLabel[] m_skill_clsname;
    public UIImageButton m_skill_upgrade;
    public UISprite m_skill_choiceskill;
    public UISprite m_skill_choicehero;
    public UILabel[] m_skill_lv;

    // event
    public UISysFontLabel m_event_strmission;
    public UISysFontLabel[] m_event_strname;
    public UISysFontLabel[] m_event_stropt;
    public UISprite m_event_icon;
    public UIImageButton m_event_battle;

    /// <summary>
    /// Countdown in seconds set by onClickGoBattle. When it crosses zero, Update loads the battle
    /// scene.
    /// </summary>
    float m_timer_fightstart = 0.0f;
    GameObject m_battlestart = null;

    float m_timer_catcry = 0.0f;
    /// <summary>
    /// Area data for the world currently drawn on the map, reloaded by onClickWorld.
    /// </summary>
    RegenData m_winfo;

	/// <summary>
	/// Tutorial step. 1, 2 and 7 are the lobby walkthrough steps. 101 to 105 are single-page
	/// tutorials whose done flag onClickTutorialNext sets on close.
	/// </summary>
	int m_tutorial_index = 0;

    /// <summary>
    /// Loading overlay shown while a store purchase is pending. remove_loadingbar clears it.
    /// </summary>
    GameObject m_loading = null;

    /// <summary>
    /// In debug purchases, the pack bought: 0 to 4 for coin packs, 100 to 104 for catnip packs.
    /// success_purchase decodes it.
    /// </summary>
    int m_googleiap = 0;
    /// <summary>
    /// Seconds since the currency labels were last refreshed.
    /// </summary>
    float m_timer_coinerror = 0.0f;

	// Lifecycle
    void Awake()
    {
        // Runs the one-time app setup only if the lobby is the first scene to start.
        if (define._appstarted == false)
        {
            define.Instance.initialize();
        }

        define.Instance.read_option();

        define.Instance.read_information();

        // Puts players into UI mode while in the lobby.
        GPlayer.m_uimode = true;

        // -1 means no wave is chosen, so onClickGoBattle does nothing until the player picks one.
        GameRuns.m_waveno = -1;

        m_resultslot = -1;

        m_eventtype = 0;
     }

	// Use this for initialization
	void Start ()
	{
        // Starts the lobby music through define.
        define.Instance.PlayBGM(m_bgm);

        // Scales every panel by the screen ratio, so the fixed-layout UI fits the device.
        foreach (UIPanel panel in m_panels)
        {
            if (panel != null)
            {
                panel.transform.localScale = new Vector3(define.ratiox, define.ratioy, 1.0f);
            }
        }

        foreach (UIPanel panel in m_panels_subs)
        {
            if (panel != null)
            {
                panel.transform.localScale = new Vector3(define.ratiox, define.ratioy, 1.0f);
            }
        }

        RegenData info = new RegenData();
        // Reads the current world and stage only to get shoprank. A shoprank of 0 leaves the shop
        // empty.
        info.read_regen(define._worldno, define._stageno);

        List<aItem> lowlist = new List<aItem>();
        List<aItem> weaponlist = new List<aItem>();
        List<aItem> ironlist = new List<aItem>();
        List<aItem> specialist = new List<aItem>();

        if (info.shoprank > 0)
        {
            // Rolls new stock only when no stock is remembered from an earlier load in this
            // session.
            if (m_update_shoplist.Count == 0)
            {
                int add = 0;

                // Random.Range with int bounds excludes the upper bound, so 4 to 8 ordinary items
                // are rolled.
                int randslot = UnityEngine.Random.Range(4, 9);
                // Sorts the item table into pools. Items of kind below 12 go to lowlist when their
                // rank equals the shop rank, or to specialist at rank 8 or more. Other kinds go to
                // weaponlist (rank 1 before world 2, rank 2 from world 2) or to ironlist (rank 3).
                foreach (aItem item in ItemData.arrays)
                {
                    if (item.kind < 12)
                    {
                        if (item.rank == info.shoprank)
                        {
                            lowlist.Add(item);
                        }
                        else if (item.rank >= 8)
                        {
                            specialist.Add(item);
                        }
                    }
                    // Weapon
                    else if (define._worldno < 2 && item.rank == 1)
                    {
                        weaponlist.Add(item);
                    }
                    else if (define._worldno >= 2 && item.rank == 2)
                    {
                        weaponlist.Add(item);
                    }
                    // iron
                    else if (item.rank == 3)
                    {
                        ironlist.Add(item);
                    }
                }

                while (add < randslot)
                {
                    // Picks a random entry from lowlist. The pick is removed only once it is
                    // accepted.
                    int selectslot = UnityEngine.Random.Range(0, lowlist.Count);

                    #region equi pcheck
                    bool flagexist = false;
                    for (int b = 0; b < define._players.Count; ++b)
                    {
                        // Tests whether any party member could equip the pick. Such picks are
                        // rejected half the time and rolled again, which tilts the stock away from
                        // gear the party can already use.
                        if (check_equip_putenable(define._players[b], lowlist[selectslot].idx) == true)
                        {
                            flagexist = true;
                            break;
                        }
                    }
                    if (flagexist == true)
                    {
                        if (UnityEngine.Random.Range(0, 100) < 50)
                        {
                            continue; // already exist
                        }
                    }
                    #endregion equi pcheck

                    m_shopslot[add] = ItemSlot.create(lowlist[selectslot].idx);
                    lowlist.RemoveAt(selectslot);

                    // Magic roll 0 to 99. 21 values (0 to 20) give a magic item. Tiers: 0 to 3
                    // give tier 0, 4 to 7 tier 1, 8 to 13 tier 2, 14 to 20 tier 3. For example, a
                    // roll of 10 gives set_magicupgrade tier 2.
                    int magicrand = UnityEngine.Random.Range(0, 100);
                    if (magicrand <= 20)
                    {
                        set_magicupgrade(m_shopslot[add], (magicrand <= 3) ? 0 : (magicrand <= 7) ? 1 : (magicrand <= 13) ? 2 : 3);
                    }

                    add++;
                }

                // Always adds two distinct items from weaponlist after the ordinary items.
                for (int w = 0; w < 2; w++)
                {
                    int wslot = UnityEngine.Random.Range(0, weaponlist.Count);

                    m_shopslot[add++] = ItemSlot.create(weaponlist[wslot].idx);
                    weaponlist.RemoveAt(wslot);
                }

                // 10% chance of one ironlist item. At most 8+2+1+1 = 12 slots are filled, which
                // stays within the 16 slots.
                if (UnityEngine.Random.Range(0, 100) < 10)
                {
                    int islot = UnityEngine.Random.Range(0, ironlist.Count);

                    m_shopslot[add++] = ItemSlot.create(ironlist[islot].idx);
                }

                // 30% chance of one special item, only when the pool has any.
                if (UnityEngine.Random.Range(0, 100) < 30 && specialist.Count > 0)
                {
                    int sslot = UnityEngine.Random.Range(0, specialist.Count);

                    m_shopslot[add++] = ItemSlot.create(specialist[sslot].idx);
                }

                for (int b = 0; b < 16; ++b)
                {
                    if (m_shopslot[b] != null)
                    {
                        // Records each stocked item by its table entry (index minus 1), so the
                        // next lobby load rebuilds the same stock.
                        m_update_shoplist.Add(ItemData.arrays[m_shopslot[b].idx - 1]);
                    }
                }

            }
            else
            {
                for (int s = 0; s < m_update_shoplist.Count; s++)
                {
                    m_shopslot[s] = ItemSlot.create(m_update_shoplist[s].idx);
                }
            }
        }

        lowlist = null;
        weaponlist = null;
        specialist = null;
        ironlist = null;

        // Fills every slot left empty with an index-0 item, so no slot is null.
        for (int s = 0; s < 16; ++s)
        {
            if (m_shopslot[s] == null)
            {
                m_shopslot[s] = ItemSlot.create(0);
            }
        }

        // Banner shown when a battle starts. It stays hidden until onClickGoBattle.
        m_battlestart = Instantiate(Resources.Load("prefabs/fightstart")) as GameObject;
        m_battlestart.SetActive(false);

        // Draws the map and loads m_winfo. The review check below reads m_winfo, so this call must
        // come first.
        onClickWorld(GameRuns.m_worldno);

        AutoFade.Instance.stop_loading();

        // Review
        if (define._isreview == 0 && GameRuns.m_worldno == define._worldno)
        {
            aArea area = m_winfo.areas[define._stageno];
            // Clear flags are stored 30 per world, so world 1 stage 5 reads index 35.
            area.clear = define._waveclear[define._worldno * 30 + define._stageno];

            // Asks only on an uncleared stage whose boss id is 20 to 22, and only when the network
            // is reachable.
            if (area.clear == 0 && m_winfo.bossidnr >= 20 && m_winfo.bossidnr < 23 &&
                Application.internetReachability != NetworkReachability.NotReachable)
            {
                AlertWindow.create_alertviewWithType(define.Instance.get_string(629), AlertWindow.AlertType.Alert_Review);
            }
        }

        // Hero objects persist between scenes. Each is reset to life 1 and the idle animation,
        // then hidden until a panel shows it.
        for (int b = 0; b < define._players.Count; ++b)
        {
            if (define.Instance.m_players[b] != null)
            {
                GPlayer gp = define.Instance.m_players[b].GetComponent<GPlayer>();
                gp.set_life(1);
                gp.m_anim.Stop();
                gp.m_anim.Play("idle");
                
                define.Instance.m_players[b].SetActive(false);
            }
        }

		// The first lobby visit starts the walkthrough at step 1.
		if (define._tutorial_lobby == 0)
		{
			m_tutorial_anchor[0].gameObject.SetActive(true);
			m_tutorial_comment[0].Text = define.Instance.get_string(636);
			m_tutorial_index = 1;
		}
		else if (define._tutorial_newheros == 0)
		{
			// The new-heroes tutorial appears on stage 6, or after the wave 3 just picked has been
			// cleared.
			if (define._stageno == 6 ||
				(m_selectwaveno == 3 && define._waveclear[define._worldno * 30 + m_selectwaveno] > 0))
			{
				m_tutorial_anchor[0].gameObject.SetActive(true);
				m_tutorial_comment[0].Text = define.Instance.get_string(643);
				m_tutorial_index = 105;
			}
		}
    }

    #region Shop

    /// <summary>
    /// Hit-tests a screen point against the slots of the active panel. It returns 1000+i for
    /// inventory slot i, i for a shop slot, equipment slot or party slot, and -1 for a miss. Panels
    /// are checked in the same order Update uses (shop, smith, hero home).
    /// </summary>
    int check_storetouch(Vector3 pos)
    {
        RaycastHit hit;
        Ray ray = m_uicamera.camera.ScreenPointToRay(pos);

        if (m_panels[5].gameObject.activeSelf)
        {
            // In the shop, inventory slot i is tested before shop slot i at each index. Only the
            // first hit counts.
            for (int add = 0; add < 16; ++add)
            {
                if (m_butslot_shop_inven[add].collider.Raycast(ray, out hit, 100000.0f))
                {
                    return 1000 + add;
                }

                if(m_butslot_shop_shop[add].collider.Raycast(ray, out hit, 100000.0f))
                {
                    return add;
                }
            }
        }
        else if(m_panels[4].gameObject.activeSelf)
        {
            for (int add = 0; add < 16; ++add)
            {
                if (m_butslot_smith_inven[add].collider.Raycast(ray, out hit, 100000.0f))
                {
                    return 1000 + add;
                }
            }

            for (int add = 0; add < 4; ++add)
            {
                if(m_butslot_smith_equip[add].collider.Raycast(ray, out hit, 100000.0f))
                {
                    return add;
                }
            }
        }
        else if (m_panels[7].gameObject.activeSelf) // home
        {
            for (int add = 0; add < 16; ++add)
            {
                if (m_butslot_home_inven[add].collider.Raycast(ray, out hit, 100000.0f))
                {
                    return 1000 + add;
                }
            }

            for (int add = 0; add < 4; ++add)
            {
                if (m_home_players[add].collider.Raycast(ray, out hit, 100000.0f))
                {
                    return add;
                }
            }
        }


        return -1;
    }

	void update_shop()
	{
        if (Input.GetMouseButton(0) || Input.touchCount > 0)
        {
            Vector3 touchpos;

            // A touch takes priority over the mouse when both are present.
            touchpos = (Input.touchCount > 0) ? (Vector3)Input.touches[0].position : Input.mousePosition;

            if (m_touchdown == false)
            {
                // Hit test once per press, on its first frame.
                int res = check_storetouch(touchpos);

                // Inventory press: selects the slot and shows its sell price.
                if (res >= 1000)
                {
                    play_wave(0);

                    //TouchBegin
                    int gap = res - 1000;

                    m_resultslot = res;
                    m_sourceslot = gap;
                    
                    m_selectslot = define._inven[gap];
                    set_shopitem_contents(define._inven[gap], m_butslot_shop_inven[gap].transform.localPosition,false);
                }
                else if (res > -1)
                {
                    play_wave(0);

                    m_resultslot = res;
                    m_sourceslot = res;

                    m_selectslot = m_shopslot[res];
                    set_shopitem_contents(m_shopslot[res], m_butslot_shop_shop[res].transform.localPosition,true);
                }

                m_touchdown = true;

                m_touchbegin.Set(touchpos.x, touchpos.y, touchpos.z);
            }

            m_touchpoint.Set(touchpos.x, touchpos.y, touchpos.z);


            {
                // Tracks the farthest the finger has moved from the press start.
                Vector3 length = m_touchpoint - m_touchbegin;

                if (length.magnitude > m_touchlength)
                {
                    m_touchlength = length.magnitude;
                }
            }

            // Lifts the pressed item once the press has moved more than 15 pixels and no drag is
            // active. An empty pressed slot returns early inside onClickSlot*, leaving m_itemdrag
            // at 0.
            if (m_resultslot > -1 && 
                m_touchlength > 15.0f &&
                m_dragitem.gameObject.activeSelf == false &&
                m_itemdrag.idx == 0)
            {
                // Get Item
                if (m_resultslot >= 1000)
                {
                    // Lifting from the inventory removes the item from its slot, so every drop
                    // path below must put it somewhere.
                    onClickSlotInven(m_resultslot - 1000);
                }
                else if(m_resultslot > -1)
                {
                    // Lifting from the shop copies the item. The shop slot keeps it until a buy
                    // succeeds.
                    onClickSlotShop(m_resultslot);
                }
            }
        }
        else
        {
            // Release with no drag in progress: clears the press state so the next press hit-tests
            // again.
            m_touchdown = false;
            m_touchlength = 0.0f;
            m_resultslot = -1;
        }


        // Drop handling. It runs on the first frame with neither mouse nor touch while an item is
        // held.
        if (m_itemdrag.idx > 0)
        {
            // Touch end
            if (Input.GetMouseButton(0) == false && Input.touchCount == 0)
            {
                int res = check_storetouch(m_touchpoint);

                if (res >= 1000)
                {
                    play_wave(1);

                    int gap = res - 1000;

                    // Inventory to inventory: the source slot takes the target's item and the
                    // target takes the dragged item. When both are the same slot, the item just
                    // goes back.
                    if (m_itemdrag.idx >= 1000) // Switch
                    {
                        if (gap != m_sourceslot)
                        {
                            define._inven[m_sourceslot].copy(define._inven[gap]);
                            define._inven[gap].copy(m_itemdrag);
                        }
                        else // same slot
                        {
                            define._inven[gap].copy(m_itemdrag);
                        }

                        set_shopitem_contents(define._inven[gap], m_butslot_shop_inven[gap].transform.localPosition, false);
                    }
                    else
                    {
                        // Shop to inventory is a buy. shop_itembuysell copies m_itemdrag into the
                        // first empty inventory slot, not necessarily the slot under the finger,
                        // and the shop slot is emptied only if the buy succeeded.
                        bool isSell = shop_itembuysell(true, m_shopslot[m_sourceslot]); // buy

                        if(isSell == true)
                        {
                            m_shopslot[m_sourceslot].empty();
                        }
                    }
                    define.Instance.save_information();
                }
                else if (res > -1)
                {
                    play_wave(1);

                    // An inventory item dropped on a shop slot is sold. It was already removed
                    // from the inventory when lifted. A shop item dropped back on the shop needs
                    // no action because its slot was never emptied.
                    if (m_itemdrag.idx >= 1000)
                    {
                        shop_itembuysell(false, m_itemdrag);
                        define.Instance.save_information();
                    }

                }
                else
                {
                    // Dropped outside any slot: an inventory item returns to its source slot. A
                    // shop item needs nothing.
                    if (m_itemdrag.idx >= 1000)
                    {
                        define._inven[m_sourceslot].copy(m_itemdrag);
                    }
                }

                show_shop_invendisplay();

                m_itemdrag.empty();
                m_dragitem.gameObject.SetActive(false);
            }
            else
            {
                // While the drag continues, converts the touch position to panel coordinates:
                // divides by the screen ratio and shifts y down by 640. For example, a touch at
                // (480, 320) with ratios of 1 gives (480, -320) at depth -18.
                Vector3 mouse = Vector3.zero;

                if (Input.touchCount > 0)
                {
                    mouse = Input.touches[0].position;
                }

                mouse.x = mouse.x / define.ratiox;
                mouse.y = mouse.y / define.ratioy - 640.0f;
                mouse.z = -18.0f;

                m_dragitem.transform.localPosition = mouse;
            }
        }
	}
   
    void update_smith()
    {
        // Input is frozen while a magic-ticket target is being chosen. Slot taps then go through
        // onClickSlot_MagicTicket instead.
        if (m_mode_magicticket > 0)
            return;

        if (Input.GetMouseButton(0) || Input.touchCount > 0)
        {
            Vector3 touchpos;

            touchpos = (Input.touchCount > 0) ? (Vector3)Input.touches[0].position : Input.mousePosition;

            if (m_touchdown == false)
            {
                int res = check_storetouch(touchpos);

                if (res >= 1000)
                {
                    play_wave(0);
                    //TouchBegin
                    int gap = res - 1000;

                    m_resultslot = res;
                    m_sourceslot = gap;

                    

                    m_selectslot = define._inven[gap];
                    set_smithitem_contents(define._inven[gap], m_butslot_smith_inven[gap].transform.localPosition,false);
                }
                else if (res > -1)
                {
                    play_wave(0);

                    m_resultslot = res;
                    m_sourceslot = res;

                    // Each hero has four equipment slots in define._playeritem, starting at hero
                    // index times 4. Hero 3, slot 2 is index 14.
                    m_selectslot = define._playeritem[define._players[m_selectplayer] * 4 + res];
                    set_smithitem_contents(define._playeritem[define._players[m_selectplayer] * 4 + res], m_butslot_smith_equip[res].transform.localPosition,false);
                }

                m_touchdown = true;

                m_touchbegin.Set(touchpos.x, touchpos.y, touchpos.z);
            }

            m_touchpoint.Set(touchpos.x, touchpos.y, touchpos.z);


            {
                Vector3 length = m_touchpoint - m_touchbegin;

                if (length.magnitude > m_touchlength)
                {
                    m_touchlength = length.magnitude;
                }
            }

            if (m_resultslot > -1 &&
                m_touchlength > 15.0f &&
                m_dragitem.gameObject.activeSelf == false &&
                m_itemdrag.idx == 0)
            {
                // Get Item
                if (m_resultslot >= 1000)
                {
                    // Lifting empties the inventory slot, and the drag index gets 1000 added.
                    onClickSlotInven(m_resultslot - 1000);
                }
                else if (m_resultslot > -1)
                {
                    // Lifting empties the equipment slot as well, so the hero's gear stays removed
                    // until the drop writes it back.
                    onClickSlotEquip(m_resultslot);
                }

                // Redraws both slot grids so the emptied source slot shows as empty at once.
                if (m_resultslot > -1)
                {
                    show_smith_invendisplay();
                }
            }
        }
        else
        {
            m_resultslot = -1;
            m_touchdown = false;
            m_touchlength = 0.0f;
        }


        if (m_itemdrag.idx > 0)
        {
            if (Input.GetMouseButton(0) == false && Input.touchCount == 0)
            {
                int res = check_storetouch(m_touchpoint);

                if (res >= 1000)
                {
                    play_wave(1);

                    int gap = res - 1000;

                    // Inventory to inventory swap, the same as in the shop.
                    if (m_itemdrag.idx >= 1000) // Switch
                    {
                        if (m_sourceslot != gap)
                        {
                            define._inven[m_sourceslot].copy(define._inven[gap]);
                            define._inven[gap].copy(m_itemdrag);
                        }
                        else
                        {
                            define._inven[m_sourceslot].copy(m_itemdrag);
                        }
                    }
                    else
                    {
                        // Equipment to inventory. The dragged index has no 1000 offset, so the
                        // table entry is idx minus 1.
                        aItem newItem = ItemData.arrays[ m_itemdrag.idx - 1];

                        
                        // Accepted when the inventory slot is empty and the dragged item is of
                        // class 3, or when the hero can wear the inventory item and it shares the
                        // dragged item's class. The inventory item then moves into the vacated
                        // equipment slot, which can make it empty.
                        if ((define._inven[gap].idx == 0 && newItem.cls == 3) ||
                            (check_equip_putenable(define._players[m_selectplayer], define._inven[gap].idx) == true &&
                            check_equip_cls(m_itemdrag.idx, define._inven[gap].idx) == true))
                        {
                            define._playeritem[define._players[m_selectplayer] * 4 + m_sourceslot].copy(define._inven[gap]);
                            define._inven[gap].copy(m_itemdrag);
                        }
                        else
                        {
                            // Otherwise the item returns to the equipment slot it came from.
                            define._playeritem[define._players[m_selectplayer] * 4 + m_sourceslot].copy(m_itemdrag);
                        }

                        
                    }

                    define.Instance.save_information();

                    set_smithitem_contents(define._inven[gap], m_butslot_smith_inven[gap].transform.localPosition, true);
                }
                else if (res > -1)
                {
                    play_wave(1);

                    if (m_itemdrag.idx >= 1000)
                    {
                        // Equip Done
                        int player = define._players[m_selectplayer];
                        // Inventory to equipment. The table entry is idx minus 1000 minus 1.
                        aItem eqi = ItemData.arrays[m_itemdrag.idx - 1000 - 1];
                        // The hero must be able to wear the item, its class must match the
                        // currently worn item's class (or that slot is empty), and its class must
                        // equal the slot index, because equipment slot n holds class n.
                        if (check_equip_putenable(player, m_itemdrag.idx - 1000) == true &&
                            check_equip_cls(define._playeritem[player * 4 + res].idx, m_itemdrag.idx - 1000) &&
                            eqi.cls == res)
                        {
                            // Swap: the worn item goes back to the source inventory slot.
                            define._inven[m_sourceslot].copy(define._playeritem[define._players[m_selectplayer] * 4 + res]);
                            define._playeritem[define._players[m_selectplayer] * 4 + res].copy(m_itemdrag);

                           set_smithitem_contents(define._playeritem[define._players[m_selectplayer] * 4 + res], m_butslot_smith_equip[res].transform.localPosition,true);
                        }
                        else
                        {
                            define._inven[m_sourceslot].copy(m_itemdrag);
                        }
                        
                    }
                    else
                    {
                        // Equipment dropped on an equipment slot always goes back to where it was
                        // lifted.
                        define._playeritem[define._players[m_selectplayer] * 4 + m_sourceslot].copy(m_itemdrag);
                    }

                    define.Instance.save_information();
                }
                else
                {
                    // Dropped outside any slot: the item returns to its origin, which the 1000
                    // offset identifies.
                    if (m_itemdrag.idx >= 1000)
                    {
                        define._inven[m_sourceslot].copy(m_itemdrag);
                    }
                    else
                    {
                        define._playeritem[define._players[m_selectplayer] * 4 + m_sourceslot].copy(m_itemdrag);
                    }
                }

                show_smith_invendisplay();

                m_itemdrag.empty();
                m_dragitem.gameObject.SetActive(false);
            }
            else
            {
                Vector3 mouse = Vector3.zero;

                if (Input.touchCount > 0)
                {
                    mouse = Input.touches[0].position;
                }

                mouse.x = mouse.x / define.ratiox;
                mouse.y = mouse.y / define.ratioy - 640.0f;
                mouse.z = -18.0f;

                m_dragitem.transform.localPosition = mouse;
            }
        }
    }

    /// <summary>
    /// Hero home has no drag input. Its buttons act through OnClickButtonUp.
    /// </summary>
    void update_selecthero()
    {
        
    }

    void Update()
    {
        // A zero frame time (for example while time is scaled to zero) skips the whole frame.
        if (Time.deltaTime == 0) return;

        // Offers to quit on Escape only when no alert window is open, so holding the key does not
        // stack alerts.
        if (AlertWindow.m_alertobject == null)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                AlertWindow.create_alertviewWithType("Are you sure quit?", AlertWindow.AlertType.Alert_GameEnd);
            }
        }

		// Only one panel's input handler runs per frame, in the same order check_storetouch tests
		// panels.
		if (m_panels[5].gameObject.activeSelf)
		{
			update_shop();
		}
        else if(m_panels[4].gameObject.activeSelf)
        {
            update_smith();
        }
        else if (m_panels[7].gameObject.activeSelf)
        {
            update_selecthero();
        }

        if (m_timer_fightstart > 0.0f)
        {
            m_timer_fightstart -= Time.deltaTime;

            // The countdown from onClickGoBattle runs out here. The fade and scene 4 load start
            // once.
            if (m_timer_fightstart <= 0.0f)
            {
                AutoFade.Instance.start_loading();
                AutoFade.LoadLevel(4, 1.5f, 1.5f, Color.black);
            }
        }

        m_timer_catcry += Time.deltaTime;

        if (m_timer_catcry > 10.0f)
        {
            m_timer_catcry = 0.0f;

            // Random.Range(0, 5) gives 0 to 4, so one of clips 7 to 11 plays every ten seconds.
            define.Instance.PlayWave(audio, m_snd[7 + UnityEngine.Random.Range(0, 5)]);
        }

        m_timer_coinerror += Time.deltaTime;

        if (m_timer_coinerror > 1.0f)
        {
            m_timer_coinerror = 0.0f;

            // Refreshes the currency labels once per second, so amounts changed elsewhere show up
            // without a direct call.
            set_shoptext();
        }
    }



    void LateUpdate()
    {
    }

    /// <summary>
    /// Redraws both shop grids from m_shopslot and define._inven. An empty slot's icon is hidden by
    /// alpha 0 rather than deactivated, so its collider stays hit-testable.
    /// </summary>
    void show_shop_invendisplay()
    {
        for (int b = 0; b < 16; ++b)
        {
            UISprite spr = m_butslot_shop_shop[b].GetComponentInChildren<UISprite>();

            if (m_shopslot[b].idx > 0)
            {
                aItem load = ItemData.arrays[m_shopslot[b].idx - 1];
                // Atlas 0 holds kinds 0 to 6 and 13, and atlas 1 holds the rest.
                int atlas = (load.kind <= 6 || load.kind == 13) ? 0 : 1;

                define.Instance.set_image_NGUIImageButtonWithSprite(m_butslot_shop_shop[b], m_equipicon[atlas], load.image, load.image);

                spr.alpha = 1.0f;
            }
            else
            {
                spr.alpha = 0.0f;
            }
        }

        for (int b = 0; b < 16; ++b)
        { 
            UISprite spr = m_butslot_shop_inven[b].GetComponentInChildren<UISprite>();

            if (define._inven[b].idx > 0)
            {
                aItem load = ItemData.arrays[define._inven[b].idx - 1];
                int atlas = load.kind <= 6 || load.kind == 13 ? 0 : 1;

                define.Instance.set_image_NGUIImageButtonWithSprite(m_butslot_shop_inven[b], m_equipicon[atlas], load.image, load.image);

                spr.alpha = 1.0f;
            }
            else
            {
                spr.alpha = 0.0f;
            }
        }
    }

    /// <summary>
    /// Redraws the selected hero's four equipment slots and the 16 inventory slots. It greys out
    /// inventory items the hero cannot wear.
    /// </summary>
    void show_smith_invendisplay()
    {
        int playeridx = define._players[m_selectplayer];

        for (int b = 0; b < 4; ++b)
        {
            UISprite spr = m_butslot_smith_equip[b].GetComponentInChildren<UISprite>();

            if (define._playeritem[playeridx * 4 + b].idx > 0)
            {
                aItem load = ItemData.arrays[define._playeritem[playeridx * 4 + b].idx - 1];
                int atlas = load.kind <= 6 || load.kind == 13 ? 0 : 1;

                define.Instance.set_image_NGUIImageButtonWithSprite(m_butslot_smith_equip[b], m_equipicon[atlas], load.image, load.image);

                spr.alpha = 1.0f;
            }
            else
            {
                spr.alpha = 0.0f;
            }
        }

        for (int b = 0; b < 16; ++b)
        {
            // Computed for every slot, but used only for filled ones. An empty slot's overlay is
            // always hidden.
            bool enable = check_equip_putenable(define._players[m_selectplayer], define._inven[b].idx);

            UISprite spr = m_butslot_smith_inven[b].GetComponentInChildren<UISprite>();

            if (define._inven[b].idx > 0)
            {
                aItem load = ItemData.arrays[define._inven[b].idx - 1];
                int atlas = load.kind <= 6 || load.kind == 13 ? 0 : 1;

                define.Instance.set_image_NGUIImageButtonWithSprite(m_butslot_smith_inven[b], m_equipicon[atlas], load.image, load.image);

                spr.alpha = 1.0f;

                // The grey overlay borrows the slot's atlas, so it matches the icon drawn under
                // it.
                m_smith_disable[b].atlas = m_butslot_smith_inven[b].target.atlas;
                m_smith_disable[b].gameObject.SetActive(!enable);
            }
            else
            {
                spr.alpha = 0.0f;
                m_smith_disable[b].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Draws the four party slots and ten held-hero slots in hero home.
    /// </summary>
    void show_home_invendisplay()
    {
        for (int b = 0; b < 4; ++b)
        {
            UISprite spr = m_home_players[b].GetComponentInChildren<UISprite>();

            if (b >= define._players.Count)
            {
                spr.alpha = 0.0f;

                // The fourth party slot shows a lock while only three party places are owned.
                // Tapping it offers to buy the fourth (see select_alertwindow).
                if(b == 3 &&  define._playercount <= 3)
                { 
                    spr.alpha = 1.0f;
                    define.Instance.set_image_NGUIImageButton(m_home_players[b], "headq_hero_lock", "headq_hero_lock");
                }
            }
            else
            {
                spr.alpha = 1.0f;
                string name = string.Format("charicon{0:00}", define._players[b]);
                define.Instance.set_image_NGUIImageButton(m_home_players[b], name, name);
            }
        }
        
        for (int b = 0; b < 10; ++b)
        {
            UISprite spr = m_butslot_home_inven[b].GetComponentInChildren<UISprite>();

            if (define._holdheros[b] == 0)
            {
                spr.alpha = 0.0f;
            }
            else
            {
                spr.alpha = 1.0f;
                // Held heroes are stored as hero index plus 1, so 0 marks an empty slot. A stored
                // 5 shows charicon04.
                string name = string.Format("charicon{0:00}", define._holdheros[b] - 1);
                define.Instance.set_image_NGUIImageButton(m_butslot_home_inven[b], name, name);
            }
        }
    }

    /// <summary>
    /// Draws the skill shop for the selected hero: class name, party icons, and the hero's 11
    /// skills.
    /// </summary>
    void show_skill_invendisplay()
    {
        // Hero names are string entries 321 onward, offset by hero index.
        string clsname = define.Instance.get_string(321 + define._players[m_selectplayer]);

        m_skill_clsname[1].Text = clsname;
        m_skill_clsname[0].Text = clsname;

        for (int b = 0; b < 4; ++b)
        {
            UISprite spr = m_skill_players[b].GetComponentInChildren<UISprite>();

            if (b >= define._players.Count)
            {
                spr.alpha = 0.0f;
            }
            else
            {
                spr.alpha = 1.0f;
                string name = string.Format("charicon{0:00}", define._players[b]);
                define.Instance.set_image_NGUIImageButton(m_skill_players[b], name, name);
            }
        }

        aArmy aa = ArmyData.arrays[define._players[m_selectplayer]];

        for (int b = 0; b < 11; ++b)
        {
            aSkill sk = SkillData.arrays[aa.skill[b] - 1];
            define.Instance.set_image_NGUIImageButton(m_butslot_skill[b], sk.image, sk.image);

            // Skill levels are stored 11 per hero. Hero 2, skill 4 reads index 26.
            int skillLv = define._skillLv[define._players[m_selectplayer] * 11 + b];
            // A skill still at level 0 gets the disabled overlay.
            m_skill_disable[b].gameObject.SetActive((skillLv <= 0) ? true : false);

            // Only the first seven skills have a level label. Skills 7 to 10 go up to level 1 only
            // (see set_skillshop_contents).
            if(b < 7)
            { 
                m_skill_lv[b].text = "" + skillLv;
            }
       }
    }

    #endregion Shop

    #region UIAction
    /// <summary>
    /// Opens the event window for an uncleared event area. It builds m_reward with fixed options
    /// and disables the battle button when the party breaks the event's rule.
    /// </summary>
    void set_event_window(int widx, aArea area)
    {
        // Re-enables the battle button first, so a block from an earlier event does not carry
        // over.
        define.Instance.set_active_collider(m_panels[2].gameObject, true);

        define.Instance.set_NGUIImageButton_Enable(m_event_battle, true);

        m_eventtype = area.eventno;

        if (area.eventno == 1)
        {
            // Event 1 rewards item 3 on world 0, wave 10, and item 19 elsewhere.
            m_reward = ItemSlot.create((widx == 0 && area.waveno == 10) ? 3 : 19);
            m_reward.optype[0] = 0;
            m_reward.opvalue[0] = 5;
            m_reward.optype[1] = 2;
            m_reward.opvalue[1] = 5;
            m_reward.optype[2] = 4;
            m_reward.opvalue[2] = 8;
        }
        else if(area.eventno == 2)
        {
            m_reward = ItemSlot.create(45);
            m_reward.optype[0] = 0;
            m_reward.opvalue[0] = 5;
            m_reward.optype[1] = 2;
            m_reward.opvalue[1] = 5;
            m_reward.optype[2] = 3;
            m_reward.opvalue[2] = 1;

            // Event 2 is blocked while hero 1 or hero 7 is in the party.
            for (int p = 0; p < define._players.Count; p++)
            {
                if (define._players[p] == 1 || define._players[p] == 7)
                {
                    define.Instance.set_NGUIImageButton_Enable(m_event_battle, false);
                    break;
                }
            }
        }
        else if (area.eventno == 3)
        {
            m_reward = ItemSlot.create(96);
            m_reward.optype[0] = 1;
            m_reward.opvalue[0] = 5;
            m_reward.optype[1] = 2;
            m_reward.opvalue[1] = 5;
            m_reward.optype[2] = 3;
            m_reward.opvalue[2] = 1;

            // Event 3 is blocked while hero 3, 5 or 10 is in the party.
            for (int p = 0; p < define._players.Count; p++)
            {
                if (define._players[p] == 3 || define._players[p] == 5 || define._players[p] == 10)
                {
                    define.Instance.set_NGUIImageButton_Enable(m_event_battle, false);
                    break;
                }
            }
        }
        else if (area.eventno == 4)
        {
            m_reward = ItemSlot.create(88);
            m_reward.optype[0] = 1;
            m_reward.opvalue[0] = 5;
            m_reward.optype[1] = 2;
            m_reward.opvalue[1] = 5;
            m_reward.optype[2] = 3;
            m_reward.opvalue[2] = 1;
            // Event 4 requires a party of exactly three heroes.
            if (define._players.Count != 3)
            {
                define.Instance.set_NGUIImageButton_Enable(m_event_battle, false);
            }
        }

        // Mission texts are string entries 647 onward, one per event number starting at 1.
        m_event_strmission.Text = define.Instance.get_string(647 + area.eventno - 1);

        UISysFontLabel[] label = m_event_strname;
        // Item names are string entries indexed by item index, so item 19's name is entry 19.
        string name = define.Instance.get_string(1 + m_reward.idx - 1);
        label[1].Text = name;
        label[0].Text = name;

        // Option names are string entries 616 onward by option type. Each line shows name, value
        // and a percent sign.
        m_event_stropt[0].Text = define.Instance.get_string(616 + m_reward.optype[0]) + " " + m_reward.opvalue[0] + "%";
        m_event_stropt[1].Text = define.Instance.get_string(616 + m_reward.optype[1]) + " " + m_reward.opvalue[1] + "%";
        m_event_stropt[2].Text = define.Instance.get_string(616 + m_reward.optype[2]) + " " + m_reward.opvalue[2] + "%";

        aItem eitem = ItemData.arrays[m_reward.idx - 1];
        // Same atlas rule as the slot icons.
        m_event_icon.atlas = m_equipicon[(eitem.kind <= 6 || eitem.kind == 13) ? 0 : 1].atlas;
        m_event_icon.spriteName = eitem.image;
    }

    /// <summary>
    /// Fills the shop detail panel for one slot: name, stats, options, price, level and a
    /// better/worse marker for each party member. isBuy picks the buy price and button, or the sell
    /// price and button.
    /// </summary>
    void set_shopitem_contents(ItemSlot item, Vector3 pos, bool isBuy)
    {
        // An empty slot leaves the previous details on screen.
        if (item.idx < 1) return;

        // English and Japanese get their own name font size. Other languages keep the current
        // size.
        if (define._syslang == SystemLanguage.English)
        {
            int fsize = 30;
            m_shopitemname[1].FontSize = fsize;
            m_shopitemname[0].FontSize = fsize;
        }
        else if(define._syslang == SystemLanguage.Japanese)
        { 
			int fsize = 33;
			m_shopitemname[1].FontSize = fsize;
			m_shopitemname[0].FontSize = fsize;
		}

        aItem _id = ItemData.arrays[item.idx - 1];

        UISysFontLabel[] label = m_shopitemname;

        string name = define.Instance.get_string(1 + _id.idx - 1);

        label[1].Text = name;
        label[0].Text = name;

		m_shopitemcontents.Text = define.Instance.get_string(161 + _id.idx - 1);

        // Magic items (first option value above 0, kind below 12) get a blue name.
        Color namecolor = (item.opvalue[0] > 0 && _id.kind < 12) ? Color.blue : Color.black;
        label[1].color = namecolor;
        label[0].color = namecolor;

        Vector3 default_pos = pos;
        default_pos.z = -10.0f;
        m_shop_select.transform.localPosition = default_pos;

        m_shop_selecticon.atlas = m_equipicon[(_id.kind <= 6 || _id.kind == 13) ? 0 : 1].atlas;
        m_shop_selecticon.spriteName = _id.image;
        
		// Magic items use the second explain board, which also lists up to three options. Options
		// with value 0 are hidden.
		if (item.opvalue[0] > 0 && _id.kind < 12)
		{
            m_shop_explainboard[0].gameObject.SetActive(false);
            m_shop_explainboard[1].gameObject.SetActive(true);

            m_shop_valueicon_magic[1].spriteName = (_id.def > 0) ? "shop_item_def" : "shop_item_att";
            m_shop_value_magic[0].Text = "" + _id.chp;
            m_shop_value_magic[1].Text = "" + ((_id.def > 0) ? _id.def : _id.atk);

            m_shop_valueicon_magic[0].gameObject.SetActive((_id.kind >= 12) ? false : true);
            m_shop_valueicon_magic[1].gameObject.SetActive((_id.kind >= 12) ? false : true);
            m_shop_value_magic[0].gameObject.SetActive((_id.kind >= 12) ? false : true);
            m_shop_value_magic[1].gameObject.SetActive((_id.kind >= 12) ? false : true);

			for(int b = 0 ; b < 3; ++b)
			{
				if(item.opvalue[b] > 0)
				{
					m_shop_value_option[b].gameObject.SetActive(true);
					m_shop_value_option[b].Text = define.Instance.get_string(616 + item.optype[b]) + " " + item.opvalue[b] +"%";
				}	
				else
				{
					m_shop_value_option[b].gameObject.SetActive(false);
				}
			}
		}
		else
		{
            m_shop_explainboard[0].gameObject.SetActive(true);
            m_shop_explainboard[1].gameObject.SetActive(false);

            m_shop_valueicon[1].spriteName = (_id.def > 0) ? "shop_item_def" : "shop_item_att";
            m_shop_value[0].Text = "" + _id.chp;
            m_shop_value[1].Text = "" + ((_id.def > 0) ? _id.def : _id.atk);

            m_shop_valueicon[0].gameObject.SetActive((_id.kind >= 12) ? false : true);
            m_shop_valueicon[1].gameObject.SetActive((_id.kind >= 12) ? false : true);
            m_shop_value[0].gameObject.SetActive((_id.kind >= 12) ? false : true);
            m_shop_value[1].gameObject.SetActive((_id.kind >= 12) ? false : true);

            // The description text is shown only for kinds 12 and up, which have no stat lines.
            m_shopitemcontents.gameObject.SetActive((_id.kind < 12) ? false : true);
		}

		if (isBuy == true)
		{
			m_shop_gold[2].text = "" + _id.get_buyprice(item);

			define.Instance.set_image_NGUIImageButton(m_shop_buysell, "shop_shop_buy00", "shop_shop_buy01");
		}
		else
		{
			m_shop_gold[2].text = "" + _id.get_sellprice(item);

			define.Instance.set_image_NGUIImageButton(m_shop_buysell, "shop_shop_sell00", "shop_shop_sell01");
		}

        // The level label reads "+ Lv-1", so Lv 3 shows "+ 2". It is hidden at Lv 1 and for kinds
        // 12 and up.
        m_equipLv.gameObject.SetActive((item.Lv > 1 && _id.kind < 12));
        m_equipLv.text = "+ " + (item.Lv - 1);

        // Compares the item's base defence, or its attack when it has no defence, with the
        // level-scaled value of the item each hero wears in the same class slot. An empty slot
        // counts as 0.
        int myvalue = _id.def > 0 ? _id.def : _id.atk;
        for (int b = 0; b < define._players.Count; ++b)
        {
            int playeridx = define._players[b];

            bool enableput = check_equip_putenable(define._players[b], item.idx);

            m_shop_players_disable[b].gameObject.SetActive(!enableput);

            int comp = 0;
            if (define._playeritem[playeridx * 4 + _id.cls].idx > 0)
            {
                ItemSlot eiquip = define._playeritem[playeridx * 4 + _id.cls];
                aItem equipitem = ItemData.arrays[eiquip.idx - 1];
                comp = equipitem.def > 0 ? equipitem.get_def(eiquip.Lv) : equipitem.get_atk(eiquip.Lv);
            }

            // Marker 00 means an improvement and marker 01 a downgrade. Equal values, or a hero
            // who cannot wear the item, show none. For example, attack 12 against a worn 10 shows
            // 00.
            if (enableput && myvalue > comp && _id.kind < 12)
            {
                m_shop_itemstate[b].gameObject.SetActive(true);
                m_shop_itemstate[b].spriteName = "shop_item_stat00";
            }
            else if (enableput && myvalue < comp && _id.kind < 12)
            {
                m_shop_itemstate[b].gameObject.SetActive(true);
                m_shop_itemstate[b].spriteName = "shop_item_stat01";
            }
            else
            {
                m_shop_itemstate[b].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fills the smith detail panel for a slot and sets it as m_selectslot. It also refreshes the
    /// selected hero's model and stat labels. updateequip false sets m_disable_changeequip on the
    /// hero before create_army. It is forced back to true when the hero object had to be spawned
    /// here.
    /// </summary>
    void set_smithitem_contents(ItemSlot item, Vector3 pos, bool updateequip = true)
    {
        if (item.idx < 1) return;

        if (define._syslang == SystemLanguage.English)
        {
            int fsize = 30;
            m_smith_itemname[1].FontSize = fsize;
            m_smith_itemname[0].FontSize = fsize;
        }
        else if (define._syslang == SystemLanguage.Japanese)
        {
            int fsize = 33;
			m_smith_itemname[1].FontSize = fsize;
			m_smith_itemname[0].FontSize = fsize;

        }

        aItem _id = ItemData.arrays[item.idx - 1];

        UISysFontLabel[] label = m_smith_itemname;

        string name = define.Instance.get_string(1 + _id.idx - 1);

        label[1].Text = name;
        label[0].Text = name;

        m_smith_itemcontents.Text = define.Instance.get_string(161 + _id.idx - 1);

        Color namecolor = (item.opvalue[0] > 0 && _id.kind < 12) ? Color.blue : Color.black;
        label[1].color = namecolor;
        label[0].color = namecolor;

        Vector3 default_pos = pos;
        default_pos.z = -10.0f;
        m_smith_select.transform.localPosition = default_pos;


        m_selectslot = item;
        m_smith_selecticon.atlas = m_equipicon[(_id.kind <= 6 || _id.kind == 13) ? 0 : 1].atlas;
        m_smith_selecticon.spriteName = _id.image;

		if (item.opvalue[0] > 0 && _id.kind < 12)
		{
            m_smith_explainboard[0].gameObject.SetActive(false);
            m_smith_explainboard[1].gameObject.SetActive(true);

            m_smith_valueicon_magic[1].spriteName = (_id.def > 0) ? "shop_item_def" : "shop_item_att";
            m_smith_value_magic[0].Text = "" + _id.chp;
            // Unlike the shop panel, the smith shows the level-scaled main stat.
            m_smith_value_magic[1].Text = "" + _id.get_mainpoint(item.Lv);

            m_smith_value_magic[0].gameObject.SetActive(true);
            m_smith_value_magic[1].gameObject.SetActive(true);
            m_smith_valueicon_magic[0].gameObject.SetActive(true);
            m_smith_valueicon_magic[1].gameObject.SetActive(true);

			for(int b = 0 ; b < 3; ++b)
			{
				if(item.opvalue[b] > 0)
				{
					m_smith_value_option[b].gameObject.SetActive(true);
					m_smith_value_option[b].Text = define.Instance.get_string(616 + item.optype[b]) + " " + item.opvalue[b] +"%";
				}	
				else
				{
					m_smith_value_option[b].gameObject.SetActive(false);
				}
			}
		}
		else
		{
            m_smith_explainboard[0].gameObject.SetActive(true);
            m_smith_explainboard[1].gameObject.SetActive(false);

            m_smith_valueicon[1].spriteName = (_id.def > 0) ? "shop_item_def" : "shop_item_att";
            m_smith_value[0].Text = "" + _id.chp;
            m_smith_value[1].Text = "" + _id.get_mainpoint(item.Lv);

            m_smith_value[0].gameObject.SetActive((_id.kind >= 12) ? false : true);
            m_smith_value[1].gameObject.SetActive((_id.kind >= 12) ? false : true);
            m_smith_valueicon[0].gameObject.SetActive((_id.kind >= 12) ? false : true);
            m_smith_valueicon[1].gameObject.SetActive((_id.kind >= 12) ? false : true);

            m_smith_itemcontents.gameObject.SetActive((_id.kind < 12) ? false : true);
		}

        // Kind 13 items get a use button and no price. This is the button onClickSmithUpgrade uses
        // to enter magic-ticket mode.
        if(_id.kind == 13)
        {
            define.Instance.set_image_NGUIImageButton(m_smith_upgrade, "shop_use00", "shop_use01");
            m_smith_gold[2].gameObject.SetActive(false);
        }
        else
        {
            define.Instance.set_image_NGUIImageButton(m_smith_upgrade, "shop_upgrade00", "shop_upgrade01");
            m_smith_gold[2].gameObject.SetActive(true);
        }

        m_equipLv.gameObject.SetActive((item.Lv > 1 && _id.kind < 12));
        m_equipLv.text = "+ " + (item.Lv - 1);

        // Upgrading is offered below level 3 for kinds under 12, and for item 153. The price shows
        // 0 when upgrading is not offered.
        bool enable = (item.Lv < 3 && (_id.kind < 12 || item.idx == 153));
        define.Instance.set_NGUIImageButton_Enable(m_smith_upgrade, enable);

        m_smith_gold[2].text = "" + ((enable == true) ? _id.get_upgradeprice(item) : 0);

        // Level-scaled value, unlike set_shopitem_contents, so upgraded items compare at their
        // current strength.
        int myvalue = _id.def > 0 ? _id.get_def(item.Lv) : _id.get_atk(item.Lv);
        for (int b = 0; b < define._players.Count; ++b)
        {
            if (_id.kind >= 12)
            {
                m_smith_itemstate[b].gameObject.SetActive(false);
            }
            else
            { 
                int playeridx = define._players[b];

                bool enableput = check_equip_putenable(playeridx, item.idx);

                int comp = 0;
                if (define._playeritem[playeridx * 4 + _id.cls].idx > 0)
                {
                    ItemSlot eiquip = define._playeritem[playeridx * 4 + _id.cls];
                    aItem equipitem = ItemData.arrays[eiquip.idx - 1];
                    comp = equipitem.def > 0 ? equipitem.get_def(eiquip.Lv) : equipitem.get_atk(eiquip.Lv);
                }

                if (enableput && myvalue > comp)
                {
                    m_smith_itemstate[b].gameObject.SetActive(true);
                    m_smith_itemstate[b].spriteName = "shop_item_stat00";
                }
                else if (enableput && myvalue < comp)
                {

                    m_smith_itemstate[b].gameObject.SetActive(true);
                    m_smith_itemstate[b].spriteName = "shop_item_stat01";
                }
                else
                {
                    m_smith_itemstate[b].gameObject.SetActive(false);
                }
                
                // Only the selected hero's object is spawned (when missing) and rebuilt, so its
                // stats reflect the current gear.
                if (b == m_selectplayer)
                {
                    if (define.Instance.m_players[b] == null)
                    {
                        define.Instance.m_players[b] = Instantiate(Resources.Load(string.Format("prefabs/army{0:00}", define._players[b]))) as GameObject;
                        // Hero objects persist across scene loads and are shared through
                        // define.Instance.m_players.
                        DontDestroyOnLoad(define.Instance.m_players[b]);
                        
                        updateequip = true;
                    }

                    GPlayer gp = define.Instance.m_players[b].GetComponent<GPlayer>();
					gp.m_disable_changeequip = !updateequip;
                    gp.create_army(b, Vector3.zero);
                }
            }
        }

		for (int b = 0; b < define._players.Count; ++b)
		{ 
			if(define.Instance.m_players[b] != null)
			{ 
				// Shows only the selected hero, placed at a fixed spot with x scale -1.2, which
				// mirrors the model.
				define.Instance.m_players[b].SetActive((b == m_selectplayer) ? true : false);

                define.Instance.m_players[b].transform.position = new Vector3(758.0f, 43.0f + 12.0f, 10.0f);
                define.Instance.m_players[b].transform.localScale = new Vector3(-1.2f, 1.2f, 1.0f);
			}
        }

        GPlayer selected = define.Instance.m_players[m_selectplayer].GetComponent<GPlayer>();

        // Attack, defence and max HP are read from the rebuilt hero object.
        m_smith_str_status[0].Text = "" + selected.m_atk;
        m_smith_str_status[1].Text = "" + selected.m_def;
        m_smith_str_status[2].Text = "" + selected.m_mhp;

        // Equipment slot overlays: only the slot matching the item's class stays lit, and only
        // when the selected hero can wear the item.
        for (int b = 0; b < 4; ++b)
        {
            if (b == _id.cls && check_equip_putenable(define._players[m_selectplayer], item.idx))
            {
                m_smith_equip_disable[b].gameObject.SetActive(false);
            }
            else
            {
                m_smith_equip_disable[b].gameObject.SetActive(true);
            }

            // Party slots beyond the party size are always greyed. The others are greyed when that
            // hero cannot wear the item.
            if (b >= define._players.Count)
            {
                m_smith_hero_disable[b].gameObject.SetActive(true);
            }
            else
            {
                bool heroenable = check_equip_putenable(define._players[b], item.idx);

                m_smith_hero_disable[b].gameObject.SetActive(heroenable ? false : true);
            }
        }
    }

    /// <summary>
    /// Fills the hero-home detail panel for a roaming hero index. -1 clears it to blanks and zeros.
    /// </summary>
    void set_herohome_contents(int heroidx)
    {
        if (heroidx == -1)
        {
            UISysFontLabel[] label = m_home_itemname;

            string name = " ";

            label[1].Text = name;
            label[0].Text = name;

            m_home_itemcontents.Text = " ";

            m_home_selecticon.alpha = 0.0f;
            m_home_heropoints[0].Text = "0";
            m_home_heropoints[1].Text = "0";
            m_home_heropoints[2].Text = "0";

            m_home_gold[2].text = "0";

            for (int b = 0; b < 10; ++b)
            {
                m_employs[b].gameObject.SetActive(false);
            }
        }
        else
        {

            UISysFontLabel[] label = m_home_itemname;

            string name = define.Instance.get_string(321 + heroidx);

            label[1].Text = name;
            label[0].Text = name;

            // Hero descriptions are string entries 336 onward by hero index.
            m_home_itemcontents.Text = define.Instance.get_string(336 + heroidx);

            m_home_selecticon.alpha = 1.0f;
            m_home_selecticon.spriteName = string.Format("charicon{0:00}", heroidx);

            m_home_heropoints[0].Text = "" + ArmyData.getchp(heroidx);
            m_home_heropoints[1].Text = "" + ArmyData.getatt(heroidx);
            m_home_heropoints[2].Text = "" + ArmyData.getdef(heroidx);

            m_home_gold[2].text = "" + ArmyData.arrays[heroidx].cost;

            for (int b = 0; b < 10; ++b)
            {
                // The ten m_employs entries stand for hero indices 2 to 11: entry b lights for
                // hero b+2.
                m_employs[b].gameObject.SetActive((b + 2 == heroidx) ? true : false);
            }
        }
    }

    /// <summary>
    /// Skill prerequisites for the selected hero. Slot 0 is always open, and slot k below 7 needs
    /// slot k-1 learned. Slots 7, 8, 9 and 10 need slots 1, 2, 4 and 5 respectively. The first two
    /// tests read m_sourceslot, so callers set m_sourceslot to the slot before calling. For
    /// example, slot 3 needs level 1 or more in slot 2.
    /// </summary>
    bool check_skillupgrade_enable(int skillslot)
    {
        bool ret = false;
        if (m_sourceslot == 0)
        {
            ret = true;
        }
        else if(skillslot < 7 && define._skillLv[define._players[m_selectplayer] * 11 + (m_sourceslot - 1)] > 0)
        {
            ret = true;
        }
        else if (skillslot == 7 && define._skillLv[define._players[m_selectplayer] * 11 + 1] > 0)
        {
            ret = true;
        }
        else if (skillslot == 8 && define._skillLv[define._players[m_selectplayer] * 11 + 2] > 0)
        {
            ret = true;
        }
        else if (skillslot == 9 && define._skillLv[define._players[m_selectplayer] * 11 + 4] > 0)
        {
            ret = true;
        }
        else if (skillslot == 10 && define._skillLv[define._players[m_selectplayer] * 11 + 5] > 0)
        {
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Fills the skill detail panel and moves the hero and skill markers. Skill is a 1-based skill
    /// table index.
    /// </summary>
    void set_skillshop_contents(int skill, int skillLv, int skillslot)
    {
        if (skill < 1) return;

        aSkill _id = SkillData.arrays[skill - 1];

        UISysFontLabel[] label = m_skill_itemname;

        // Skill names start at string entry 351 and descriptions at 471, both by skill index.
        string name = define.Instance.get_string(351 + skill - 1);

        label[1].Text = name;
        label[0].Text = name;

        m_skill_itemcontents.Text = define.Instance.get_string(471 + skill - 1);

        m_skill_selecticon[0].spriteName = _id.image;
        // A level-0 skill shows a lock sprite over its icon.
        if (skillLv > 0)
        {
            m_skill_selecticon[1].gameObject.SetActive(false);
        }
        else
        {
            m_skill_selecticon[1].gameObject.SetActive(true);
            m_skill_selecticon[1].spriteName = "headq_skill_block";
        }

        bool enablePool = check_skillupgrade_enable(skillslot);

        // The first seven skill slots go to level 3, and the rest to level 1 only.
        int maxlevel = (skillslot < 7) ? 3 : 1;

        define.Instance.set_NGUIImageButton_Enable(m_skill_upgrade, skillLv < maxlevel && enablePool);
        // The price is 0 when the skill is maxed or its prerequisite is missing. Otherwise it is
        // the catnip cost at the current level.
        m_skill_gold[2].text = "" + ((skillLv >= maxlevel || enablePool == false) ? 0 : _id.get_catnip(skillLv));

        Vector3 heropos = m_skill_players[m_selectplayer].transform.localPosition;
        heropos.z = -9.0f;
        m_skill_choicehero.transform.localPosition = heropos;


        Vector3 skillpos = m_butslot_skill[skillslot].transform.localPosition;
        skillpos.z = -9.0f;
        m_skill_choiceskill.transform.localPosition = skillpos;
    }

    /// <summary>
    /// Writes coin and catnip amounts into the labels of whichever panel is active.
    /// </summary>
    void set_shoptext()
    {
        int coin = define._coin;
        // Caps only the shown number. The stored amount is unchanged.
        if (coin > 999999) coin = 999999;    // maxsize

        int catnip = define._catnip;
        if (catnip > 9999) catnip = 9999;    // maxsize     

        if (m_panels[4].gameObject.activeSelf)
		{
            m_smith_gold[0].text = "" + coin;
            m_smith_gold[1].text = "" + catnip;
		}
        else if(m_panels[5].gameObject.activeSelf)
		{
            m_shop_gold[0].text = "" + coin;
            m_shop_gold[1].text = "" + catnip;
		}
        else if (m_panels[7].gameObject.activeSelf)
        {
            m_home_gold[0].text = "" + coin;
            m_home_gold[1].text = "" + catnip;
        }
        else if (m_panels[8].gameObject.activeSelf)
        {
            m_skill_gold[0].text = "" + coin;
            m_skill_gold[1].text = "" + catnip;
        }
    }

    /// <summary>
    /// Buys or sells one item and returns whether the transaction happened. A buy copies
    /// m_itemdrag, not the slot argument, into the first empty inventory slot, so callers must load
    /// m_itemdrag with the bought item first. A sell only adds coins, and the caller removes the
    /// item.
    /// </summary>
    bool shop_itembuysell(bool isBuy, ItemSlot slot)
	{
        int identi = slot.idx;
        // An inventory slot's drag copy carries the 1000 offset, so it is removed before the table
        // lookup.
        if( identi >= 1000)
        {
            identi -= 1000;
        }

		aItem _id = ItemData.arrays[identi-1];

		if(isBuy)
		{
			if(define._coin >= _id.get_buyprice(slot))
			{
				bool buyenable = false;
				for( int b = 0 ; b < 16 ; ++b)
				{
					if(define._inven[b].idx == 0)
					{
						buyenable = true;
						// Coins are taken only after a free slot is found. A full inventory costs
						// nothing and returns false.
						define._coin -= _id.get_buyprice(slot);

						set_shoptext();

						define._inven[b].copy(m_itemdrag);

						play_wave(4);

						break;
					}
				}
				if(buyenable == false)
				{
					UnityEngine.Debug.Log("Not Empty inven slot!");
                    return false;
				}
			}
			else
			{
				play_wave(2);
				UnityEngine.Debug.Log("Not enough gold!");
                return false;
			}
		}
		else
		{
			define._coin += _id.get_sellprice(slot);

			set_shoptext();

			play_wave(4);
		}

        return true;
	}

    /// <summary>
    /// True when both items exist and share a class, or when exactly one exists. False when both
    /// are empty or their classes differ. For example, (0, 25) is true.
    /// </summary>
    bool check_equip_cls(int item1idx, int item2idx)
    {
        if (item1idx <= 0 && item2idx <= 0) return false;

        aItem i1item = null;
        aItem i2item = null;

        if (item1idx > 0)
        {
            i1item = ItemData.arrays[item1idx - 1];
        }

        if (item2idx > 0)
        {
            i2item = ItemData.arrays[item2idx - 1];
        }

        if (i1item != null && i2item != null && i1item.cls == i2item.cls)
        {
            return true;
        }
        else if (i1item == null && i2item != null)
        {
            return true;
        }
        else if (i2item == null && i1item != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Whether hero index player can wear item itemid. Index 0 or below is never wearable, and
    /// kinds 12 and up suit any hero. Otherwise each hero index allows a fixed set of kinds.
    /// </summary>
    bool check_equip_putenable(int player, int itemid)
    {
        if (itemid <= 0) return false;

        aItem eqip = ItemData.arrays[itemid - 1];

        if (eqip.kind >= 12)
        {
            return true;
        }

        switch (player)
        {
            // weapon
            case 0:
                {
                    if (eqip.kind == 0 || eqip.kind == 7 || eqip.kind == 8)
                    {
                        return true;
                    }
					else if(eqip.kind == 9)
					{
						// Hero 0 can use kind 9 only after learning skill slot 9.
						if(define._skillLv[player * 11 + 9] > 0)
						{
							return true;
						}
					}
                }
                break;
            // bow
            case 1:
            case 3:
            case 7:
            case 10:
                {
                    if (eqip.kind == 4 || eqip.kind == 11)
                    {
                        return true;
                    }
                }
                break;
            // Spear
            case 2:
                {
                    if (eqip.kind == 5 || eqip.kind == 10)
                    {
                        return true;
                    }
                }
                break;
            // Concli
            case 4:
            case 9:
                {
                    if (eqip.kind == 0 || eqip.kind == 7 || eqip.kind == 9)
                    {
                        return true;
                    }
                }
                break;
            // Pala
            case 5:
                {
                    if (eqip.kind == 6 || eqip.kind == 8)
                    {
                        return true;
                    }
                }
                break;
            // Wind
            case 6:
                {

                    if (eqip.kind == 2 || eqip.kind == 10)
                    {
                        return true;
                    }
                }
                break;
            // Bby
            case 8:
                {

                    if (eqip.kind == 3 || eqip.kind == 8)
                    {
                        return true;
                    }
                }
                break;
            // Revi
            case 11:
                {

                    if (eqip.kind == 1 || eqip.kind == 9)
                    {
                        return true;
                    }
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Replaces a slot's options with random ones for magic tier utype (0 to 3). The tier sets how
    /// many options are drawn, and the current world sets their values.
    /// </summary>
    public static void set_magicupgrade(ItemSlot slot, int utype)
    {
        slot.empty_option();

        int[] minopt = { 2, 1, 1, 1 };
        int[] maxopt = { 4, 4, 3, 2 };

        // The upper bound is exclusive: tier 0 gives 2 or 3 options, tier 1 gives 1 to 3, tier 2
        // gives 1 or 2, and tier 3 gives exactly 1.
        int opcount = UnityEngine.Random.Range(minopt[utype], maxopt[utype]);

        // Rows are option types 0 to 6. Columns are world bands: world 4 and up, world 3, and
        // below world 3.
        int[,] opptvalue = {  {5, 4, 2},
                              {5, 4, 2},
                              {6, 4, 2},
                              {3, 2, 1},
                              {5, 4, 2},
                              {5, 4, 2},
                              {5, 4, 2}
                                , };
    

        List<int> optypelist = new List<int>();
        for (int b = 0; b < 7; ++b)
        {
            optypelist.Add(b);
        }

        // Picks the value column. For example, world 3 with option type 2 gives 4.
        int wavetype = (define._worldno >= 4) ? 0 : (define._worldno >= 3) ? 1 : 2;

        for (int b = 0; b < opcount; ++b)
        {
            int slotrand = UnityEngine.Random.Range(0, optypelist.Count);

            slot.optype[b] = optypelist[slotrand];
            slot.opvalue[b] = opptvalue[optypelist[slotrand], wavetype];

            // Each drawn type is removed from the pool, so a slot never gets the same option type
            // twice.
            optypelist.RemoveAt(slotrand);
        }

        optypelist = null;
    }

    #endregion Shop

    /// <summary>
    /// Handles the answer to an alert window, told apart by AlertWindow.m_source. 1 confirms a
    /// magic-ticket target, and 2 buys the fourth party place.
    /// </summary>
    void select_alertwindow(bool yes)
    {
        // Magic Ticket
        if (AlertWindow.m_source == 1 && m_mode_magicticket == 1)
        {
            if (yes == true)
            {
                // m_sourceslot still points at the ticket's inventory slot, which
                // onClickSmithUpgrade checked before entering ticket mode.
                int gap = m_sourceslot;

                // The target comes from the slot button name saved by onClickSlot_MagicTicket:
                // "butSlot_e" for equipment, otherwise inventory.
                int target = AlertWindow.m_strsource.Contains("butSlot_e") ? 0 : 1;

                if (target == 0)
                {
                    int slotindx = define.Instance.GetIndexFromString(AlertWindow.m_strsource, "butSlot_e");

                    ItemSlot res = define._playeritem[define._players[m_selectplayer] * 4 + slotindx];

                    play_wave(6);

                    // A ticket always applies tier 2 options and is consumed.
                    set_magicupgrade(res, 2);
                    define._inven[gap].empty();

                    set_smithitem_contents(res, m_butslot_smith_equip[slotindx].transform.localPosition, false);
                    returnSmithFromMagicTicket(res);
                }
                else
                {
                    int slotindx = define.Instance.GetIndexFromString(AlertWindow.m_strsource, "butSlot_i");

                    play_wave(6);

                    set_magicupgrade(define._inven[slotindx], 2);
                    define._inven[gap].empty();

                    set_smithitem_contents(define._inven[slotindx], m_butslot_smith_inven[slotindx].transform.localPosition, false);
                    returnSmithFromMagicTicket(define._inven[slotindx]);
                }

                show_smith_invendisplay();

                define.Instance.save_information();
            }
            else
            {
                returnSmithFromMagicTicket(m_selectslot);
            }
        }
        else if (AlertWindow.m_source == 2 && yes == true)
        {
            // The fourth party place costs 2000 coins. With fewer coins a message is shown and
            // nothing changes.
            if (define._coin >= 2000)
            {
                play_wave(6);

                define._coin -= 2000;
                define._playercount = 4;
                show_home_invendisplay();
                set_shoptext();
                define.Instance.save_information();
            }
            else
            {
                AlertMessage.create_alertmessage(define.Instance.get_string(628));
            }
        }
    }

    /// <summary>
    /// Records that the review prompt was answered, so Start stops offering it. Type 0 also grants
    /// 1000 coins.
    /// </summary>
    void go_reviewwindow(int type)
    {
        Debug.Log("go_reviewwindow");
        if(type == 0)
        {
            define._coin += 1000;
        }

        define._isreview = 1;

        define.Instance.save_information();

        AlertWindow.exit_alertwindow();
    }

    /// <summary>
    /// Spawns the loading overlay and scales its panel to the screen like the lobby panels.
    /// </summary>
    GameObject create_loading()
    {
        GameObject so = Instantiate(Resources.Load("prefabs/Loading")) as GameObject;

		UIPanel up = so.GetComponentInChildren<UIPanel>();
        if (up != null)
        {
            up.transform.localScale = new Vector3(define.ratiox, define.ratioy, 1.0f);
        }

        return so;
    }

    void remove_loadingbar()
    {
        if (m_loading != null)
        {
            // Destroyed at once, so a quick second purchase does not see a stale overlay.
            DestroyImmediate(m_loading);
            m_loading = null;
        }
    }

    public override void failed_purchase(string message)
    {
        remove_loadingbar();
    }

    /// <summary>
    /// Adds the coin pack for index 0 to 4, marks the account as having purchased, saves and
    /// refreshes the labels.
    /// </summary>
    void purchase_coin(int index)
    {
        if (index == 0)
        {
            define._coin += 4000;
        }
        else if (index == 1)
        {
            define._coin += 9000;
        }
        else if (index == 2)
        {
            define._coin += 25000;
        }
        else if (index == 3)
        {
            define._coin += 55000;
        }
        else if (index == 4)
        {
            define._coin += 120000;
        }

        define._ispurchase = 1;
        define.Instance.save_information();

        play_wave(4);

        set_shoptext();
    }

    /// <summary>
    /// Catnip counterpart of purchase_coin, for packs 0 to 4.
    /// </summary>
    void purchase_catnip(int index)
    {
        if (index == 0)
        {
            define._catnip += 150;
        }
        else if (index == 1)
        {
            define._catnip += 330;
        }
        else if (index == 2)
        {
            define._catnip += 910;
        }
        else if (index == 3)
        {
            define._catnip += 2000;
        }
        else if (index == 4)
        {
            define._catnip += 4400;
        }

        define._ispurchase = 1;
        define.Instance.save_information();

        play_wave(4);

        set_shoptext();
    }


    /// <summary>
    /// Store callback after a successful purchase. It maps the product id to a pack, then consumes
    /// the purchase so the same pack can be bought again.
    /// </summary>
    public override void success_purchase(GooglePurchase info)
    {
        play_wave(4);

        // Debug purchases all use the store's test product id. m_googleiap tells the packs apart:
        // 0 to 4 for coins, 100 and up for catnip.
        if( info.productId == "android.test.purchased") // test
        {
            if(m_googleiap <= 4)
            {
                purchase_coin(m_googleiap);

            }
            else
            {
                purchase_catnip(m_googleiap - 100);
            }
        }

        else if(info.productId.CompareTo("com.wildcats.gold00") == 0)
        {
            purchase_coin(0);
        }
        else if (info.productId.CompareTo("com.wildcats.gold01") == 0)
        {
            purchase_coin(1);
        }
        else if (info.productId.CompareTo("com.wildcats.gold02") == 0)
        {
            purchase_coin(2);
        }
        else if (info.productId.CompareTo("com.wildcats.gold03") == 0)
        {
            purchase_coin(3);
        }
        else if (info.productId.CompareTo("com.wildcats.gold04") == 0)
        {
            purchase_coin(4);
        }
        else if (info.productId.CompareTo("com.wildcats.catnip00") == 0)
        {
            purchase_catnip(0);
        }
        else if (info.productId.CompareTo("com.wildcats.catnip01") == 0)
        {
            purchase_catnip(1);
        }
        else if (info.productId.CompareTo("com.wildcats.catnip02") == 0)
        {
            purchase_catnip(2);
        }
        else if (info.productId.CompareTo("com.wildcats.catnip03") == 0)
        {
            purchase_catnip(3);
        }
        else if (info.productId.CompareTo("com.wildcats.catnip04") == 0)
        {
            purchase_catnip(4);
        }

        GoogleIAB.consumeProduct(GoogleIAB.m_currentpurchase_item);

        remove_loadingbar();
    }



    /// <summary>
    /// Shows world widx on the map: sets the title, reloads m_winfo and restyles every wave button
    /// by its clear state. It also hides the wave marker and battle button until a wave is picked.
    /// </summary>
    void onClickWorld(int widx)
    {
        define.Instance.set_active_collider(m_panels[0].gameObject, true);

        m_wavechoice.gameObject.SetActive(false);
        m_butGoBattle.gameObject.SetActive(false);

        GameRuns.m_worldno = widx;

        m_worldtitle.Text = define.Instance.get_string(630 + widx);

        // The current world opens at the player's stage, and any other world at stage 1.
        int stageno = (widx == define._worldno) ? define._stageno : 1;

		m_winfo = null;
        m_winfo = new RegenData();
        m_winfo.read_regen(widx, stageno);
		
		m_winfo.read_areainfo(widx);
		
        for (int b = 0; b < 4; ++b)
        {
            define.Instance.set_active_collider(m_waveselect[b].gameObject, (b != widx) ? false : true);
        }

        // Wave buttons are matched to areas by child order, so the selector's buttons must follow
        // area order.
        UIImageButton[] firstlist = m_waveselect[widx].GetComponentsInChildren<UIImageButton>();


        for (int b = 0; b < m_winfo.wavecount; ++b)
        {
            aArea area = m_winfo.areas[b];
            area.clear = define._waveclear[widx * 30 + b];
			
			// Attribute 1 links to the previous world. Attribute 2 links to the next world once
			// its parent area is cleared.
			if (area.attribute == 1)
            {
                define.Instance.set_image_NGUIImageButton(firstlist[b], "lobby_prevworld00", "lobby_prevworld01");
            }
            else if(area.attribute == 2 && area.isclear_parent(widx))
			{
				define.Instance.set_image_NGUIImageButton(firstlist[b], "lobby_nextworld00", "lobby_nextworld01");
			}
            else if (area.clear == 0 && area.isclear_parent(widx) && area.noclear_child(widx))
            {
                string name = "battlemap_zone01";

                if (area.eventno > 0)
                    name = "lobby_eventzone00";
				
				define.Instance.set_image_NGUIImageButton(firstlist[b], name, name);
            }
            else if (area.clear > 0)
            {
                string name = "battlemap_zone03";
		
				// A cleared event area loses its collider, so an event cannot be replayed.
				if(area.eventno > 0)
				{
					name = "lobby_eventzone01";
					define.Instance.set_collider(firstlist[b].gameObject, false);
				}
				
                define.Instance.set_image_NGUIImageButton(firstlist[b], name, name);
            }
            else
            {
                define.Instance.set_image_NGUIImageButton(firstlist[b], "battlemap_zone00", "battlemap_zone00");
            }
        }
    }

    /// <summary>
    /// Closes panels 1 to 8, hides hero models and level labels, then redraws the map.
    /// </summary>
    void onClickBackToWorld()
    {
        play_wave(1);

        
        for (int b = 1; b < 9; ++b)
        {
            if (m_panels[b] != null)
            {
                define.Instance.set_active_collider(m_panels[b].gameObject, false);
            }
        }

        for (int b = 0; b < define._players.Count; ++b)
        {
            if (define.Instance.m_players[b] != null)
            {
                define.Instance.m_players[b].SetActive(false);
            }
        }

        for (int b = 0; b < 10; ++b)
        {
            m_employs[b].gameObject.SetActive(false);
        }
        m_equipLv.gameObject.SetActive(false);
        onClickWorld(GameRuns.m_worldno);
    }

    void onClickBackFromShop()
    {
        play_wave(1);

        for (int b = 0; b < define._players.Count; ++b)
        {
            if (define.Instance.m_players[b] != null)
            {
                define.Instance.m_players[b].SetActive(false);
            }
        }

        for (int b = 0; b < 10; ++b)
        {
            m_employs[b].gameObject.SetActive(false);
        }
        m_equipLv.gameObject.SetActive(false);
        define.Instance.set_active_collider(m_panels[5].gameObject, false);
        define.Instance.set_active_collider(m_panels[4].gameObject, false);
        onClickWorld(GameRuns.m_worldno);
    }

    /// <summary>
    /// Leaves hero home. When the party changed, it respawns hero objects whose slot now holds a
    /// different hero.
    /// </summary>
    void onClickBackFromHome()
    {
        play_wave(1);

        bool change = false;

        if (define._players.Count == m_players.Count)
        {
            for (int b = 0; b < define._players.Count; ++b)
            {
                if (define._players[b] != m_players[b])
                {
                    change = true;
                    break;
                }
            }
        }

        if (change || define._players.Count != m_players.Count)
        {
            for (int b = 0; b < define._players.Count; ++b)
            {
                if (define.Instance.m_players[b] != null)
                {
                    // Unity appends "(Clone)" to instantiated objects, so the object name tells
                    // which hero it was built for. For example, if slot 0 now holds hero 4 but its
                    // object is named army02(Clone), the object is destroyed and army04 is
                    // spawned.
                    string text = string.Format("army{0:00}(Clone)", define._players[b]);
                    if (define.Instance.m_players[b].name.Contains(text) == false)
                    {
                        DestroyImmediate(define.Instance.m_players[b]);
                        define.Instance.m_players[b] = null;
                    }

                    if (define.Instance.m_players[b] == null)
                    {
                        string path = string.Format("prefabs/army{0:00}", define._players[b]);
                        define.Instance.m_players[b] = Instantiate(Resources.Load(path)) as GameObject;
                        define.Instance.m_players[b].SetActive(false);
                        DontDestroyOnLoad(define.Instance.m_players[b]);

                        GPlayer gp = define.Instance.m_players[b].GetComponent<GPlayer>();
                        gp.m_disable_changeequip = false;
                        gp.create_army(b, Vector3.zero);
                    }
                }
            }
        }

        for (int b = 0; b < define._players.Count; ++b)
        {
            if (define.Instance.m_players[b] != null)
            {
                define.Instance.m_players[b].SetActive(false);
            }
        }

        for (int b = 0; b < 10; ++b)
        {
            m_employs[b].gameObject.SetActive(false);
        }
        m_equipLv.gameObject.SetActive(false);

        define.Instance.set_active_collider(m_panels[7].gameObject, false);
        define.Instance.set_active_collider(m_panels[8].gameObject, false);
        onClickWorld(GameRuns.m_worldno);
    }

    /// <summary>
    /// Starts a coin pack purchase for the button's index. With isedit false the store path is
    /// always taken, with the loading overlay up until the store answers.
    /// </summary>
    void onClickCashGold(string type)
    {
        int idx = define.Instance.GetIndexFromString(type, "butCashGold");

        bool isedit = false;

        if(isedit == true)
        { 
            purchase_coin(idx);
        }
        else
        {
            m_loading = create_loading();

            // In debug the test product is bought and the pack index is remembered for
            // success_purchase.
            if (define.debug)
            {
                m_googleiap = idx;
                GoogleIAB.purchaseProduct("android.test.purchased");

            }
            else
            {
                switch (idx)
                {
                    // 0 : 4000, 1 : 9000, 2 : 25000, 3 : 55000, 4 : 120000
                    case 0:
                        GoogleIAB.purchaseProduct("com.wildcats.gold00");
                        break;
                    case 1:
                        GoogleIAB.purchaseProduct("com.wildcats.gold01");
                        break;
                    case 2:
                        GoogleIAB.purchaseProduct("com.wildcats.gold02");
                        break;
                    case 3:
                        GoogleIAB.purchaseProduct("com.wildcats.gold03");
                        break;
                    case 4:
                        GoogleIAB.purchaseProduct("com.wildcats.gold04");
                        break;
                }
            }
            
        }
    }


    void onClickCashCatnip(string type)
    {
        // Catnip counterpart of onClickCashGold. Debug remembers the index plus 100, so
        // success_purchase can tell it from a coin pack.
        int idx = define.Instance.GetIndexFromString(type, "butCashCatnip");

        bool isedit = false;

        if(isedit == true)
        {
            purchase_catnip(idx);
        }
        else
        {
            if (define.debug)
            {
                m_googleiap = idx + 100;
                GoogleIAB.purchaseProduct("android.test.purchased");
            }
            else
            {
                switch (idx)
                {
                    // 0 : 150, 1 : 330, 2 : 910, 3 : 2000, 4 : 4400
                    case 0:
                        GoogleIAB.purchaseProduct("com.wildcats.catnip00");
                        break;
                    case 1:
                        GoogleIAB.purchaseProduct("com.wildcats.catnip01");
                        break;
                    case 2:
                        GoogleIAB.purchaseProduct("com.wildcats.catnip02");
                        break;
                    case 3:
                        GoogleIAB.purchaseProduct("com.wildcats.catnip03");
                        break;
                    case 4:
                        GoogleIAB.purchaseProduct("com.wildcats.catnip04");
                        break;
                }
            }
        }


    }

    /// <summary>
    /// Handles a wave button. Event areas open the event window, and world links switch the map.
    /// Otherwise the wave is selected, the marker moves and the battle button appears when the wave
    /// is playable or cleared.
    /// </summary>
    void onClickWaveSelect(string type)
    {
        play_wave(0);

        int idx = define.Instance.GetIndexFromString(type, "butWave");

		Debug.Log("onClickWaveSelect: " + idx);

        m_eventtype = 0;

        int world = GameRuns.m_worldno;
        aArea area = m_winfo.areas[idx];

        area.clear = define._waveclear[world * 30 + idx];
        m_selectwaveno = idx;

        // A playable event area opens its window and then falls through to select the wave too, so
        // confirming can start the battle.
        if (area.clear == 0 && area.isclear_parent(world) && area.noclear_child(world) && area.eventno > 0)
        {
            set_event_window(world, area);
        }		
		else if (area.attribute == 1)
        {
            // World links return right away, so no wave is selected.
            onClickWorld(GameRuns.m_worldno - 1);
            return;
        }
		else if(area.attribute == 2 && area.isclear_parent(GameRuns.m_worldno))
		{
			onClickWorld(GameRuns.m_worldno + 1);
			return;
		}

        m_wavechoice.gameObject.SetActive(true);

        GameRuns.m_waveno = idx;

        // The && pairs bind before ||, so this reads: playable and uncleared, or already cleared.
        if (area.clear == 0 && area.isclear_parent(world) && area.noclear_child(world) || area.clear > 0)
        {
            m_butGoBattle.gameObject.SetActive(true);
        }
        else
        {
            m_butGoBattle.gameObject.SetActive(false);
        }

        // Button names carry a two-digit index, so wave 7 is "butWave07".
        GameObject go = GameObject.Find("butWave" + string.Format("{0:00}", idx));
        Vector3 pos;
        if (go != null)
        {
            pos = m_wavechoice.gameObject.transform.localPosition;
            pos.x = go.transform.localPosition.x;
            pos.y = go.transform.localPosition.y;
            m_wavechoice.gameObject.transform.localPosition = pos;
        }
    }

	void onClickSlotShop(int index)
	{
		Debug.Log("onClickSlotShop: " + index);

        if( m_shopslot[index].idx == 0)
        {
            return;
        }

        aItem _id = ItemData.arrays[m_shopslot[index].idx - 1];

        // Copies the shop item into the drag without emptying the shop slot.
        m_itemdrag.copy(m_shopslot[index]);

        m_dragitem.atlas = m_equipicon[(_id.kind <= 6 || _id.kind == 13) ? 0 : 1].atlas;
        m_dragitem.spriteName = _id.image;
        m_dragitem.gameObject.SetActive(true);
    }

    void onClickSlotEquip(int index)
    {
        Debug.Log("onClickSlotEquip: " + index);

        ItemSlot item = define._playeritem[define._players[m_selectplayer] * 4 + index];

        if (item.idx == 0)
        {
            return;
        }

        aItem _id = ItemData.arrays[item.idx - 1];

        m_itemdrag.copy(item);

        m_dragitem.atlas = m_equipicon[(_id.kind <= 6 || _id.kind == 13) ? 0 : 1].atlas;
        m_dragitem.spriteName = _id.image;
        m_dragitem.gameObject.SetActive(true);

        // The equipment slot is emptied at lift, so the drop must write the item back.
        item.empty();
    }

    void onClickSlotInven(int index)
    {
        Debug.Log("onClickSlotInven: " + index);

        if (define._inven[index].idx == 0)
        {
            return;
        }

        aItem _id = ItemData.arrays[define._inven[index].idx - 1];

        m_itemdrag.copy(define._inven[index]);
        // Marks the drag as coming from the inventory.
        m_itemdrag.idx += 1000;

        m_dragitem.atlas = m_equipicon[(_id.kind <= 6 || _id.kind == 13) ? 0 : 1].atlas;
        m_dragitem.spriteName = _id.image;
        m_dragitem.gameObject.SetActive(true);

        // The inventory slot is emptied at lift, and its icon is hidden right away.
        define._inven[index].empty();

        if (m_panels[5].gameObject.activeSelf)
        {
            UISprite spr = m_butslot_shop_inven[index].GetComponentInChildren<UISprite>();
            spr.alpha = 0.0f;
        }
        else if(m_panels[4].gameObject.activeSelf)
        {
            UISprite spr = m_butslot_smith_inven[index].GetComponentInChildren<UISprite>();
            spr.alpha = 0.0f;
        }
    }

    /// <summary>
    /// Buy/sell button. The button's sprite name (set by set_shopitem_contents) decides the action.
    /// </summary>
    void onClickShopBuySell()
    {
		if(m_sourceslot < 0 || m_selectslot.idx == 0)
		{
			return;
		}

        if (m_shop_buysell.target.spriteName.Contains("buy"))
        {
            // shop_itembuysell copies from m_itemdrag, so the shop item is loaded there first and
            // cleared afterwards.
            m_itemdrag.copy(m_shopslot[m_sourceslot]);
            bool isSell = shop_itembuysell(true, m_shopslot[m_sourceslot]); // buy

            if(isSell == true)
            { 
                m_shopslot[m_sourceslot].empty();
            }

            m_itemdrag.empty();
        }
        else
        {
            // Sells the selected inventory slot and empties it.
            shop_itembuysell(false, define._inven[m_sourceslot]); // sell

            define._inven[m_sourceslot].empty();
        }

		define.Instance.save_information();

		show_shop_invendisplay();
    }

    /// <summary>
    /// Selects the smith hero from the button index and shows that hero's first equipment slot.
    /// </summary>
    void onClickSmithPlayer(string type)
    {
        play_wave(0);

        m_selectplayer = define.Instance.GetIndexFromString(type, "butSmithPlayer");

        m_selectslot = define._playeritem[define._players[m_selectplayer] * 4];
        show_smith_invendisplay();
        set_smithitem_contents(define._playeritem[define._players[m_selectplayer] * 4], m_butslot_smith_equip[0].transform.localPosition, true);

        Vector3 pos = m_smith_players[m_selectplayer].transform.localPosition;
        pos.z = -9.0f;
        m_smith_herofocus.transform.localPosition = pos;
    }

    /// <summary>
    /// Leaves magic-ticket mode: re-enables every collider in the smith panel and reshows the slot.
    /// </summary>
    void returnSmithFromMagicTicket(ItemSlot slot)
    {
        m_mode_magicticket = 0;

        m_smith_herofocus.gameObject.SetActive(true);
        m_smith_magicbackground.gameObject.SetActive(false);
        Collider[] coliders = m_panels[4].gameObject.GetComponentsInChildren<Collider>();
        foreach (Collider col in coliders)
        {
            col.enabled = true;
        }

        set_smithitem_contents(slot, m_smith_select.transform.localPosition, false);
    } 

    /// <summary>
    /// Enters magic-ticket mode. Only the slot buttons stay clickable. Equipment slot 3 and
    /// inventory items of kind 12 and up are greyed, matching the targets onClickSlot_MagicTicket
    /// rejects.
    /// </summary>
    void onClickMagicTicket()
    {
        play_wave(0);

        m_mode_magicticket = 1;

        m_smith_magicbackground.gameObject.SetActive(true);
        Collider[] coliders = m_panels[4].gameObject.GetComponentsInChildren<Collider>();
        foreach (Collider col in coliders)
        {
            if (col.name.Contains("butSlot_e") || col.name.Contains("butSlot_i"))
                continue;

            col.enabled = false;
        }

        m_smith_herofocus.gameObject.SetActive(false);
        for (int b = 0; b < 4; ++b)
        {
            m_smith_equip_disable[b].gameObject.SetActive((b == 3) ? true : false);
        }

        for (int b = 0; b < 16; ++b)
        {
            if (define._inven[b].idx > 0)
            {
                aItem item = ItemData.arrays[define._inven[b].idx - 1];
                m_smith_disable[b].gameObject.SetActive((item.kind < 12) ? false : true);
            }
        }

        define.Instance.set_NGUIImageButton_Enable(m_smith_upgrade, false);
    }

    /// <summary>
    /// Upgrade button. An item at level 3 or an empty slot does nothing.
    /// </summary>
    void onClickSmithUpgrade()
    {
        if (m_selectslot.idx == 0 || m_selectslot.Lv >= 3)
        {
            return;
        }

        // magic-ticket
        if (m_sourceslot >= 0 && m_selectslot == define._inven[m_sourceslot] && m_selectslot.idx == 153)
        {
            onClickMagicTicket();
            return;
        }

        aItem _id = ItemData.arrays[m_selectslot.idx - 1];

        if (_id.rank == 7 && m_selectslot.Lv > 2)
        {
            return;
        }

        int upgradeprice = _id.get_upgradeprice(m_selectslot);

        if (define._coin >= upgradeprice) // 업그레이드 요구값.
        {
            define._coin -= upgradeprice;

            set_shoptext();

            // Reaching level 3 below rank 7 turns the item into the first table item with the next
            // rank and the same kind and class, at level 1. For example, a rank 2 item upgraded
            // from level 2 becomes a rank 3 item at level 1. Without such an item it stays at
            // level 3.
            m_selectslot.Lv++;

			bool change = false;
            if (m_selectslot.Lv > 2 && _id.rank < 7)
            {
                int nextrank = _id.rank + 1;

                foreach (aItem next in ItemData.arrays)
                {
                    if (next.rank == nextrank && next.kind == _id.kind && next.cls == _id.cls)
                    {
                        m_selectslot.idx = next.idx;
                        m_selectslot.Lv = 1;

						change = true;

                        show_smith_invendisplay();

                        break;
                    }
                }
            }
            // change is true only when the item was replaced, so the hero model updates its
            // equipment then.
            set_smithitem_contents(m_selectslot, m_smith_select.transform.localPosition, change);

            define.Instance.save_information();

            play_wave(5);
        }
    }

    /// <summary>
    /// Hires the roaming hero at m_selectplayer when coins cover its cost. The hero goes into the
    /// first free held slot as index plus 1.
    /// </summary>
    void onClickHeroEmploy()
    {
        if (m_selectplayer < define._roamheros.Count)
        {
            aArmy _aa = ArmyData.arrays[define._roamheros[m_selectplayer]];

            if (_aa.cost <= define._coin)
            {
                define._coin -= _aa.cost;

                for (int b = 0; b < 10; ++b)
                {
                    if (define._holdheros[b] == 0)
                    {
                        define._holdheros[b] = _aa.idx + 1;
                        break;
                    }
                }

                define._roamheros.RemoveAt(m_selectplayer);
                m_selectplayer = 0;

                set_shoptext();
                // Selection returns to the first roaming hero, or clears when none is left.
                set_herohome_contents((define._roamheros.Count > 0) ? define._roamheros[0] : -1);

                show_home_invendisplay();

                define.Instance.save_information();

                play_wave(5);
            }
        }
    }

    /// <summary>
    /// Cycles through roaming heroes with wrap-around. With three heroes, left from 0 goes to 2.
    /// </summary>
    void onClickRoamHeroArrow(int type)
    {
        if (define._roamheros.Count == 0)
        {
            return;
        }

        play_wave(0);

        if (type == 0) // left
        {
            if (--m_selectplayer < 0)
            {
                m_selectplayer = define._roamheros.Count - 1;
            }
        }
        else
        {
            if (++m_selectplayer >= define._roamheros.Count)
            {
                m_selectplayer = 0;
            }
        }

        int curSelect = (m_selectplayer < define._roamheros.Count) ? define._roamheros[m_selectplayer] : -1;
        set_herohome_contents(curSelect);
    }

    /// <summary>
    /// Party slot tap. The locked fourth slot offers to buy it. Otherwise the hero moves back to
    /// the first free held slot, as long as at least one hero stays in the party.
    /// </summary>
    void onClickSelectHeroCurPlayer(string type)
    {
        play_wave(1);

        int idx = define.Instance.GetIndexFromString(type, "butSelectHeroCur");

        Debug.Log("onClickSelectHeroCurPlayer: " + idx);

        if(define._playercount <= 3 && idx == 3)
        {
            AlertWindow.m_source = 2;
            AlertWindow.create_alertviewWithType(define.Instance.get_string(627), AlertWindow.AlertType.Alert_Notic);
        }
        else if (idx < define._players.Count && define._players.Count > 1)
        {
            for (int b = 0; b < 10; ++b)
            {
                if (define._holdheros[b] == 0)
                {
                    define._holdheros[b] = define._players[idx] + 1;
                    define._players.RemoveAt(idx);

                    show_home_invendisplay();
                    define.Instance.save_information();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Held hero tap. It adds the hero to the end of the party when there is room and spawns its
    /// object at that party index.
    /// </summary>
    void onClickSelectHeroHoldHero(string type)
    {
        play_wave(0);

        int idx = define.Instance.GetIndexFromString(type, "butSelectHeroR");

        Debug.Log("onClickSelectHeroHoldHero: " + idx);

        // A party of three without the fourth place bought gets the purchase offer instead.
        if (define._players.Count == 3 && define._playercount <= 3)
        {
            AlertWindow.m_source = 2;
            AlertWindow.create_alertviewWithType(define.Instance.get_string(627), AlertWindow.AlertType.Alert_Notic);
            return;
        }


        if (define._holdheros[idx] > 0 && define._players.Count < define._playercount)
        {
            int newindex = define._players.Count;

            define._players.Add(define._holdheros[idx] - 1); 

            define._holdheros[idx] = 0;

            // Any object left at the new party index is replaced by a fresh one for the hero now
            // placed there.
            if (define.Instance.m_players[newindex] != null) DestroyImmediate(define.Instance.m_players[newindex]);
            define.Instance.m_players[newindex] = Instantiate(Resources.Load(string.Format("prefabs/army{0:00}", define._players[newindex]))) as GameObject;
            define.Instance.m_players[newindex].SetActive(false);
            DontDestroyOnLoad(define.Instance.m_players[newindex]);

            GPlayer gp = define.Instance.m_players[newindex].GetComponent<GPlayer>();
            gp.m_disable_changeequip = false;
            gp.create_army(newindex, Vector3.zero);

            show_home_invendisplay();
            define.Instance.save_information();
        }
    }

    /// <summary>
    /// Selects a hero in the skill shop and shows its first skill. m_sourceslot 0 keeps
    /// check_skillupgrade_enable consistent.
    /// </summary>
    void onClickSkillShopHero(string type)
    {
        play_wave(0);
        
        int idx = define.Instance.GetIndexFromString(type, "butSkillHero");

        m_selectplayer = idx;
        m_sourceslot = 0;

        aArmy aa = ArmyData.arrays[define._players[idx]];

        set_shoptext();
        set_skillshop_contents(aa.skill[0], define._skillLv[define._players[m_selectplayer] * 11], 
            0);

        show_skill_invendisplay();
    }

    void onClickSkillShopSkill(string type)
    {
        play_wave(0);

        int idx = define.Instance.GetIndexFromString(type, "butSkillSelectl");

        aArmy aa = ArmyData.arrays[define._players[m_selectplayer]];

        // Set before set_skillshop_contents, because check_skillupgrade_enable reads m_sourceslot.
        m_sourceslot = idx;
        set_skillshop_contents(aa.skill[idx], define._skillLv[define._players[m_selectplayer] * 11 + idx], idx);
    }

    /// <summary>
    /// Raises the selected skill one level when it is below its maximum, its prerequisite is
    /// learned and catnip covers the cost.
    /// </summary>
    void onClickSkillShopUpgrade()
    {
        int maxlevel = (m_sourceslot < 7) ? 3 : 1;

        int curlevel = define._skillLv[define._players[m_selectplayer] * 11 + m_sourceslot];

        if (curlevel < maxlevel)
        {
            aArmy aa = ArmyData.arrays[define._players[m_selectplayer]];
            aSkill _id = SkillData.arrays[aa.skill[m_sourceslot] - 1];

            bool enable = check_skillupgrade_enable(m_sourceslot);

            if (_id.get_catnip(curlevel) <= define._catnip && enable == true)
            {
                define._catnip -= _id.get_catnip(curlevel);

                define._skillLv[define._players[m_selectplayer] * 11 + m_sourceslot]++;
                set_shoptext();

                set_skillshop_contents(aa.skill[m_sourceslot], define._skillLv[define._players[m_selectplayer] * 11 + m_sourceslot], 
                    m_sourceslot);
                show_skill_invendisplay();
                define.Instance.save_information();

                play_wave(5);
            }
            else
            {
                play_wave(2);
                UnityEngine.Debug.Log("Not enough catnip!");
            }
        }
    }
   

    /// <summary>
    /// Starts a battle only when a wave is chosen. It shows the banner, blocks map input and starts
    /// the two-second countdown Update waits on.
    /// </summary>
    void onClickGoBattle()
    {
        if (GameRuns.m_waveno < 0)
        {
            return;
        }
		
		m_battlestart.SetActive(true);
		m_timer_fightstart = 2.0f;
		define.Instance.set_collider(m_panels[0].gameObject, false);
    }

    /// <summary>
    /// Opens the shop panel, showing party icons and the first shop slot. The first visit shows the
    /// shop tutorial page.
    /// </summary>
    void onClickGoShop()
    {
        play_wave(0);

        define.Instance.set_active_collider(m_panels[0].gameObject, false);

        m_selectplayer = 0;
        define.Instance.set_active_collider(m_panels[5].gameObject, true);

        m_sourceslot = 0;

        for (int b = 0; b < 4; ++b)
        {
            m_shop_itemstate[b].gameObject.SetActive(false);
            m_shop_players_disable[b].gameObject.SetActive(false);

            if (b >= define._players.Count)
            {
                m_shop_players[b].gameObject.SetActive(false);
            }
            else
            {
                m_shop_players[b].gameObject.SetActive(true);
                m_shop_players[b].spriteName = string.Format("charicon{0:00}", define._players[b]);
            }
        }

        set_shoptext();
        show_shop_invendisplay();

        m_selectslot = m_shopslot[0];
        set_shopitem_contents(m_shopslot[0], m_butslot_shop_shop[0].transform.localPosition, true);

        m_dragitem.gameObject.SetActive(false);

        if(define._tutorial_store == 0)
        { 
			m_tutorial_anchor[0].gameObject.SetActive(true);
			m_tutorial_comment[0].Text = define.Instance.get_string(641);
			m_tutorial_index = 103;
        }	
    }

    /// <summary>
    /// Opens the smith panel with hero 0 selected and its first equipment slot shown. The first
    /// visit shows the smith tutorial page.
    /// </summary>
    void onClickGoArmory()
    {
        play_wave(0);

        define.Instance.set_active_collider(m_panels[0].gameObject, false);

        m_selectplayer = 0;
        define.Instance.set_active_collider(m_panels[4].gameObject, true);

        m_sourceslot = 0;

        for (int b = 0; b < 4; ++b)
        {
            m_smith_itemstate[b].gameObject.SetActive(false);

            if (b >= define._players.Count)
            {
                m_smith_players[b].gameObject.SetActive(false);
            }
            else
            {
                m_smith_players[b].gameObject.SetActive(true);
                string charname = string.Format("charicon{0:00}", define._players[b]);
                define.Instance.set_image_NGUIImageButton(m_smith_players[b], charname, charname);
            }
        }

        set_shoptext();
        show_smith_invendisplay();

        m_selectslot = define._playeritem[define._players[0] * 4];
        set_smithitem_contents(m_selectslot, m_butslot_smith_equip[0].transform.localPosition, true);

        Vector3 pos = m_smith_players[m_selectplayer].transform.localPosition;
        pos.z = -9.0f;
        m_smith_herofocus.transform.localPosition = pos;

        m_dragitem.gameObject.SetActive(false);

		if(define._tutorial_smith == 0)
		{
			m_tutorial_anchor[0].gameObject.SetActive(true);
			m_tutorial_comment[0].Text = define.Instance.get_string(640);
			m_tutorial_index = 102;
		}
    }

    /// <summary>
    /// Opens the skill shop with hero 0 and skill slot 0.
    /// </summary>
    void onClickGoSkillShop()
    {
        play_wave(0);

        define.Instance.set_active_collider(m_panels[0].gameObject, false);

        m_selectplayer = 0;
        define.Instance.set_active_collider(m_panels[8].gameObject, true);

        aArmy aa = ArmyData.arrays[define._players[0]];

        m_sourceslot = 0;

        set_shoptext();

        set_skillshop_contents(aa.skill[0], define._skillLv[define._players[0] * 11], 0);

        show_skill_invendisplay();
		
		if(define._tutorial_skillshop == 0)
		{
			m_tutorial_anchor[0].gameObject.SetActive(true);
			m_tutorial_comment[0].Text = define.Instance.get_string(642);
			m_tutorial_index = 104;
		}
    }

    /// <summary>
    /// Opens hero home. It snapshots the party for onClickBackFromHome and shows the first roaming
    /// hero.
    /// </summary>
    void onClickGoHeroShop()
    {
        play_wave(0);

        m_players.Clear();
        for (int b = 0; b < define._players.Count; ++b)
        {
            m_players.Add(define._players[b]);
        }

        define.Instance.set_active_collider(m_panels[0].gameObject, false);

        m_selectplayer = 0;
        define.Instance.set_active_collider(m_panels[7].gameObject, true);

        // -1 means no slot is selected, so onClickShopBuySell returns early if reached from here.
        m_sourceslot = -1;

        set_shoptext();

        set_herohome_contents((define._roamheros.Count > 0) ? define._roamheros[0] : -1);

        show_home_invendisplay();



		// During the walkthrough, entering hero home moves it to step 2.
		if(define._tutorial_lobby == 0)
		{
			m_tutorial_anchor[0].gameObject.SetActive(true);
			m_tutorial_comment[0].Text = define.Instance.get_string(638);
			m_tutorial_index = 2;
		}
    }

    void onClickBank()
    {
        play_wave(0);
        define.Instance.set_active_collider(m_panels[1].gameObject,true);
        define.Instance.set_active_collider(m_panels[0].gameObject,false);
    }

    void onclickGoTitle()
    {
        play_wave(0);

        // Returns to scene 2 with the same fade timing as the battle load.
        AutoFade.LoadLevel(2, 1.5f, 1.5f, Color.black);
    }

    /// <summary>
    /// Handles a slot tap in magic-ticket mode. It saves the button name for select_alertwindow,
    /// asks for confirmation on a valid target, and leaves the mode on an invalid one.
    /// </summary>
    void onClickSlot_MagicTicket(string type)
    {
        if (m_mode_magicticket != 1)
            return;

        int target = type.Contains("butSlot_e") ? 0 : 1;

        AlertWindow.m_source = 1;
        AlertWindow.m_strsource = type;

        if (target == 0)
        {
            // Exception case
            int slotindx = define.Instance.GetIndexFromString(type, "butSlot_e");
            // Equipment slot 3 and empty equipment slots cannot take a ticket.
            if (slotindx == 3 || define._playeritem[define._players[m_selectplayer] * 4 + slotindx].idx == 0)
            {
                play_wave(2);

                returnSmithFromMagicTicket(m_selectslot);
            }
            else
            {
                AlertWindow.create_alertviewWithType(define.Instance.get_string(613), AlertWindow.AlertType.Alert_Notic);
            }
        }
        else
        {
            int slotindx = define.Instance.GetIndexFromString(type, "butSlot_i");

            if (define._inven[slotindx].idx == 0)
            {
                returnSmithFromMagicTicket(m_selectslot);
            }
            else
            {
                aItem item = ItemData.arrays[define._inven[slotindx].idx - 1];

                // Inventory items of kind 12 and up cannot take a ticket.
                if (item.kind >= 12)
                {
                    play_wave(2);

                    returnSmithFromMagicTicket(m_selectslot);
                }
                else
                {
                    AlertWindow.create_alertviewWithType(define.Instance.get_string(613), AlertWindow.AlertType.Alert_Notic);
                }
            }
        }
    }

	/// <summary>
	/// Advances the tutorial. Index 101 to 105 closes a single page and sets its done flag. Lower
	/// indexes walk the lobby steps 1, 2, 7, then 101, and type tells which page's Next button was
	/// pressed.
	/// </summary>
	void onClickTutorialNext(int type)
	{
        play_wave(0);

        if (m_tutorial_index > 100)
		{
			if(m_tutorial_index == 101)
			{
				define._tutorial_lobby = 1;
			}
			else if(m_tutorial_index == 102)
			{
				define._tutorial_smith = 1;
			}
			else if(m_tutorial_index == 103)
			{
				define._tutorial_store = 1;
			}
			else if(m_tutorial_index == 104)
			{
				define._tutorial_skillshop = 1;
			}
			else if(m_tutorial_index == 105)
			{
				define._tutorial_newheros = 1;

				// Finishing tutorial 105 adds heroes 4 to 11 to the roaming list.
				for(int k = 2 ; k < 10; k++)
				{
					define._roamheros.Add(2 + k);
				}
			}

			define.Instance.save_information();
			
			m_tutorial_anchor[0].gameObject.SetActive(false);
			m_tutorial_anchor[1].gameObject.SetActive(false);

		}
		else if(type == 0)
		{
			if( m_tutorial_index == 1)
			{
				m_tutorial_index = 2;
				m_tutorial_anchor[0].gameObject.SetActive(false);
				m_tutorial_anchor[1].gameObject.SetActive(true);
				m_tutorial_comment[1].Text = define.Instance.get_string(637);
			}
			else if(m_tutorial_index == 2)
			{
				m_tutorial_anchor[0].gameObject.SetActive(false);
				m_tutorial_anchor[2].gameObject.SetActive(true);
				m_tutorial_index = 7;
			}
		}
		else if(type == 1)
		{
			if( m_tutorial_index == 2)
			{
				m_tutorial_anchor[1].gameObject.SetActive(false);
				onClickGoHeroShop();
			}
		}
		else if(type == 2)
		{
			if(m_tutorial_index == 7)
			{
				// The walkthrough's final step hires the first roaming hero, subject to the usual
				// coin check.
				onClickHeroEmploy();
				
				m_tutorial_index = 101;
				m_tutorial_comment[0].Text = define.Instance.get_string(639);
				m_tutorial_anchor[0].gameObject.SetActive(true);
				m_tutorial_anchor[2].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Closes the event window. Type 1 also starts the battle for the wave selected with it.
	/// </summary>
	void onClickEventConfirm(int type)
	{
		if( type == 1)
		{
			onClickGoBattle();
		}
		
		define.Instance.set_active_collider(m_panels[2].gameObject, false);
	}


	#region Basic
	public override void play_wave(int idx)
	{
		// Out-of-range clip indexes are ignored.
		if(idx < m_snd.Length)
		{
			define.Instance.PlayWave(audio, m_snd[idx]);
		}
	}
	
	#region gameend
	public override void GUIGameEndMode_Destory()
	{
	}
	#endregion gamend
	
	#region DeviceCallBack
	public override void did_fade_end()
	{
		Debug.Log("did_fade_end : GameLobby");
	}
	#endregion DeviceCallBack
	
	#endregion Basic

	#region UI

	/// <summary>
	/// Dispatches button releases by object name. Order matters where Contains is used: the exact
	/// "butSelectHeroRight" test must come before the "butSelectHeroR" prefix test, which would
	/// also match it.
	/// </summary>
	void OnClickButtonUp(string type)
	{
		if( type == "butBackToWorld")
		{
			onClickBackToWorld();
		}
        else if(type.Contains("butCashGold"))
        {
            onClickCashGold(type);
        }
        else if(type.Contains("butCashCatnip"))
        {
            onClickCashCatnip(type);
        }
        else if(type.Contains("butWave")) 
        {
            onClickWaveSelect(type);
        }
        else if(type == "butBuySell")
        {
            onClickShopBuySell();
        }
        else if(type.Contains("butSmithPlayer"))
        {
            onClickSmithPlayer(type);    
        }
        else if(type == "butSmithUpgrade")
        {
            onClickSmithUpgrade();
        }
        else if( type == "butHeroEmploy")
        {
            onClickHeroEmploy();
        }
        else if( type == "butSelectHeroLeft")
        {
            onClickRoamHeroArrow(0);
        }
        else if( type == "butSelectHeroRight")
        {
            onClickRoamHeroArrow(1);
        }
        else if(type.Contains("butSelectHeroCur"))
        {
            onClickSelectHeroCurPlayer(type);
        }
        else if(type.Contains("butSelectHeroR"))
        {
            onClickSelectHeroHoldHero(type);
        }
        else if(type.Contains("butSkillHero"))
        {
            onClickSkillShopHero(type);
        }
        else if(type.Contains("butSkillSelectl"))
        {
            onClickSkillShopSkill(type);
        }
        else if(type == "butSkillUpgrade")
        {
            onClickSkillShopUpgrade();
        }
        else if(type == "butGoBattle")
        {
            onClickGoBattle();
        }
        else if(type == "butBackFromShop")
        {
            onClickBackFromShop();
        }
        else if(type == "butBackFromHome")
        {
            onClickBackFromHome();
        }
        else if(type == "butGoShop")
        {
            onClickGoShop();
        }
        else if(type == "butGoArmory")
        {
            onClickGoArmory();
        }
        else if(type == "butGoSkillShop")
        {
            onClickGoSkillShop();
        }
        else if(type == "butGoHeroShop")
        {
            onClickGoHeroShop();
        }
        else if(type == "butGoBank")
        {
            onClickBank();
        }
        else if(type == "butGoTitle")
        {
            onclickGoTitle();
        }
        else if(type.Contains("butSlot_e") || type.Contains("butSlot_i"))
        {
            onClickSlot_MagicTicket(type);
        }
		else if(type == "butTutorialType00Next")
        {
            onClickTutorialNext(0);
        }
        else if(type == "butTutorialType01Next")
        {
            onClickTutorialNext(1);
        }
        else if(type == "butTutorialType02Next")
        {
            onClickTutorialNext(2);
        }
        else if(type == "butMissonYES")
        {
            onClickEventConfirm(1);
        }
        else if(type == "butMissonNO")
        {   
                onClickEventConfirm(0);
        }

    }

	void OnClickButtonDown(string type)
	{
	}
	
	void OnActivate(UICheckbox check)
	{
	}
	
	#endregion UI

}
