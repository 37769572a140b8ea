/*
 * Runs one battle scene from setup to result. Awake and Start reset the static state shared with
 * the actor classes, read the wave's spawn data, place the persistent army objects and pre-build
 * an inactive object pool that find_charobj reuses. While the state is Run, Update refreshes the
 * GClient.m_armies and GClient.m_mobs arrays from tags, turns touches into hero selection and drag
 * orders, and then calls update_monster, update_skill, update_timer and update_adjust_attposition
 * in that order, all of which read those arrays. Game clear pays coin, catnip and possibly an item
 * and saves; failure pays nothing; after a delay either result loads another level.
 */
using UnityEngine;
using System.Collections.Generic;
using SmoothMoves;

public class GameRuns : GameBasic
{
	/// <summary>
	/// Static, so the values set before the scene loads are kept. Combined as worldno*30 + waveno
	/// to index define._waveclear; for example, world 1 wave 4 is slot 34.
	/// </summary>
	public static int m_worldno = 0;
	public static int m_waveno = 0;
	/// <summary>
	/// Running id handed to each created enemy. create_enemy advances it and sets it back to 11
	/// once it reaches 20000.
	/// </summary>
	public static int m_enemycount = 11;

	public AudioSource m_bgm;
	public AudioClip[] m_snd;

	public UISprite m_bootyicon;
	public UISprite[] m_bootyitem;
	public UISprite[] m_imggameclear;
	public UIImageButton[] m_butActiveSkill;
	public UISlider[] m_slidActiveskill;
	public EasyMotion2D.Camera2D[] m_camera;
	public Camera m_uicamera;
	public UIPanel[] m_panels;
	public UILabel m_strGold;
	public UILabel m_strCatnip;
	public UISysFontLabel[] m_strNotic;
	public AudioClip m_bossbgmclip;
	public AudioClip m_clearbgmclip;
	public AudioClip m_failbgmclip;
	public UILabel[] m_strEventTime;

	public UIImageButton m_butTempGameClear;

	/// <summary>
	/// Pool of instances shared through the static find_charobj. An entry is free while inactive
	/// and is matched by its "(Clone)" name. The pool is built in Awake and Start and nulled in
	/// OnDestroy.
	/// </summary>
	public static List<GameObject> m_prefabs;
	public static Texture2D m_texhp;
	public static Rect m_battlefield = new Rect(150, -580, 690, 410);
	public static GameState m_state;
	/// <summary>
	/// While above zero, update_monster does nothing and the boss spawn timer in update_timer is
	/// held.
	/// </summary>
	public static float m_timer_skillrunning = 0f;

	RegenData m_regen;
	/// <summary>
	/// Scratch buffer for the actors that all target one actor in update_adjust_attposition. It is
	/// cleared before each of the two passes.
	/// </summary>
	private GClient[] m_selection = new GClient[10];
	/// <summary>
	/// Longest distance in screen pixels from the touch start during the current touch. A value
	/// above 20 turns the touch into a drag.
	/// </summary>
	private float m_touchlength = 0f;
	/// <summary>
	/// Pulse timers for the three skill buttons. Update lowers them at five times frame time and
	/// scales the button by PingPong(timer, 0.25).
	/// </summary>
	float[] m_skillclicktimer = new float[3];

	private bool m_touchdown = false;
	private bool m_buttondown = false;
	private bool m_touchchar = false;
	private Vector3 m_touchpoint = new Vector3();
	private Vector3 m_touchbegin = new Vector3();
	private GameObject m_herofocus;
	private BoneAnimation m_dragfocus;
	private LineRenderer m_lineRenderer;

	private int m_takecoin = 0;
	private int m_takecatnip = 0;
	/// <summary>
	/// Per-clip cooldowns matching m_snd. Only clip 0 gets one (0.1 s), in play_wave.
	/// </summary>
	private float[] m_overlapsnd;
	private EasyMotion2D.SpriteRenderer m_landspace;

	public enum GameState
	{
		Ready = 0,
		Run,
		Pause,
		Failed,
		GameClear
	}
	/// <summary>
	/// Skill index chosen in onClickActiveSkill and read by update_skill when the 0.6 s ready phase
	/// ends. Zero means no ready phase is pending.
	/// </summary>
	int m_startskillidx = 0;
	int m_skillindex = 0;

	float m_timer_dragfocus = 0f;
	float m_timer_mobregen = 0f;
	float m_timer_bossgen = 0f;
	/// <summary>
	/// Counts up after the game is cleared or failed, to time the level change in Update.
	/// </summary>
	float m_timer_gameclear = 0;
	float m_timer_checkfail = 0f;
	float m_timer_whiteflash = 0f;
	float m_timer_notic = 0f;
	float m_timer_skillready = 0f;
	float m_timer_eventrun= 0f;
	int m_flashtype = 0;
	Vector3[] m_camposition = new Vector3[2];
	CameraShake m_camshake;

	/// <summary>
	/// Rotates through the six spawn points (0..5) for mobs spawned together at the start of a
	/// battle.
	/// </summary>
	int m_appearcount = 0;
	bool m_landscape_color_white = false;
	/// <summary>
	/// Set by obtain_booty to 0 (none), 1 (jewel), 3 (magic item) or 4 (other item). step_gameclear
	/// shows the matching sprite.
	/// </summary>
	int m_havebooty = 0;
	/// <summary>
	/// 1 fades to the clear music, 2 to the fail music. LateUpdate performs the fade and resets it
	/// to 0.
	/// </summary>
	int m_changebgmfade = 0;
	bool m_isLastWave = false;
	bool m_goEnding = false;
	/// <summary>
	/// Round-robin position in the first battle's mob list, used by get_mobindex.
	/// </summary>
	int m_bossmobcount = 0;

	GPlayer m_skillbeginner;

	/// <summary>
	/// Pauses without the click sound when the app is sent to the background mid-battle.
	/// </summary>
	void OnApplicationPause( bool pauseStatus ) {
		if(pauseStatus && m_state == GameState.Run) {
			onClickPause(false);
		}
	}
	/// <summary>
	/// The statics reset here persist across scene loads, so a stale army or mob array from a
	/// previous battle would otherwise leak in. m_snd must be assigned in the inspector because
	/// m_overlapsnd is sized from it.
	/// </summary>
	void Awake() {
		m_timer_skillrunning = 0f;
		m_appearcount = Random.Range(0, 6);
		// First spawn tick happens 8 s into a normal wave. Start lowers this to 5 s for boss
		// waves.
		m_timer_mobregen = 8f;

		GClient.m_goldbuff = 1f;
		GClient.m_catnipbuff = 1f;

		GClient.m_armies = null;
		GClient.m_mobs = null;
		GPlayer.m_chivalry = null;

		GPlayer.m_selecthero = null;

		m_overlapsnd = new float[m_snd.Length];

		// define is initialised once per app run. Options, information and battle tables are
		// re-read for each battle.
		if(!define._appstarted) define.Instance.initialize();
		define.Instance.read_option();
		define.Instance.read_information();
		BattleData.initialize();

		m_prefabs = new List<GameObject>();
		// The starting positions of both cameras are captured before anything can move them.
		m_camposition[0] = m_camera[0].transform.position;
		m_camposition[1] = m_camera[1].transform.position;
		m_texhp = Resources.Load("data/hp") as Texture2D;

		m_state = GameState.Run;

		GPlayer.m_uimode = false;
	}

	/// <summary>
	/// Reads the spawn data for the current world and wave before anything else, because the music,
	/// landscape, boss handling and pool all depend on it. Boss ids 23 to 26 mark the last wave of
	/// a world, which set_gameclear uses to advance the world.
	/// </summary>
	void Start () {
		m_regen = new RegenData();
		m_regen.read_regen(m_worldno, m_waveno);
		if(m_regen.bossidnr > 0) {
			m_bgm.Stop();
			m_bgm.clip = m_bossbgmclip;

			if(m_regen.bossidnr >= 23 && m_regen.bossidnr <= 26) {
				m_isLastWave = true;
			}
		}
		define.Instance.PlayBGM(m_bgm);

		foreach(UIPanel panel in m_panels) {
			panel.transform.localScale = new Vector3(define.ratiox, define.ratioy, 1f);
		}

		// The landscape prefab name is built from landno with two digits; for example, landno 3
		// loads "prefabs/landscape03".
		GameObject landscape = Instantiate(Resources.Load(string.Format("prefabs/landscape{0:00}", m_regen.landno))) as GameObject;
		m_landspace = landscape.GetComponent<EasyMotion2D.SpriteRenderer>();

		m_herofocus = Instantiate(Resources.Load("prefabs/herochoiced")) as GameObject;
		m_herofocus.SetActive(false);

		GameObject dragfocus = Instantiate(Resources.Load("prefabs/dragfocus")) as GameObject;
		dragfocus.SetActive(false);
		m_dragfocus = dragfocus.GetComponent<BoneAnimation>();

		m_strNotic[0].alpha = m_strNotic[1].alpha = 0;

		// The two-point line drawn in OnGUI from the selected hero's marker to the drag marker.
		m_lineRenderer = gameObject.AddComponent<LineRenderer>();

		m_lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
		m_lineRenderer.SetColors(Color.green, Color.green);
		m_lineRenderer.SetWidth(3.5f, 3.5f);
		m_lineRenderer.SetVertexCount(2);

		// Skill buttons and sliders stay hidden until onTouchBegin selects a hero.
		for(int ii = 0 ; ii < 3 ; ii++) {
			m_butActiveSkill[ii].gameObject.SetActive(false);
			m_slidActiveskill[ii].gameObject.SetActive(false);
		}

		GPlayer.m_uimode = false;

		// Formation slots. posArmy is indexed by player number, so up to four players are placed.
		// Each player object is placed 600 units left of its slot and mirrored on x, then
		// create_army receives the slot itself.
		Vector3[] posArmy = new Vector3[4];
		posArmy[0] = new Vector3( 480f, -320f, 100f);
		posArmy[1] = new Vector3( 276f, -320f, 10f);
		posArmy[2] = new Vector3( 480f, -466f, 10f);
		posArmy[3] = new Vector3( 276f, -466f, 10f);
		for(int ii = 0 ; ii < define._players.Count ; ii++) {
			bool disable = false;
			// Player objects are created once and kept across scenes with DontDestroyOnLoad. A
			// player reused from an earlier battle has equipment changes disabled.
			if(define.Instance.m_players[ii] == null) {
				define.Instance.m_players[ii] = Instantiate(Resources.Load(string.Format("prefabs/army{0:00}", define._players[ii]))) as GameObject;
				DontDestroyOnLoad(define.Instance.m_players[ii]);
			} else {
				disable = true;
			}
			define.Instance.m_players[ii].SetActive(true);
			define.Instance.setPosition(define.Instance.m_players[ii].transform, posArmy[ii].x-600f, posArmy[ii].y, posArmy[ii].z);
			define.Instance.setScale(define.Instance.m_players[ii].transform, -1f, 1f, 1f);

			GPlayer plr = define.Instance.m_players[ii].GetComponent<GPlayer>();
			plr.m_disable_changeequip = disable;
			plr.create_army(ii, posArmy[ii]);
			plr.initialize();
			// If several players have passive skill 86, the last one checked becomes m_chivalry.
			if(plr.find_passiveskill(86)) {
				GPlayer.m_chivalry = plr;
			}
		}

		// On a boss wave already cleared (an earlier world, or this world with the wave's clear
		// flag set), Random.Range(0, 100) > 50 succeeds for 51..99, a 49-in-100 chance. In that
		// case the boss id is replaced by 28. The boss appears after 8 s.
		if(m_regen.bossidnr > 0) {
			bool skipboss = false;
			if(define._worldno > m_worldno || (define._worldno >= m_worldno && define._waveclear[m_worldno*30 + m_waveno] > 0)) {
				if(Random.Range(0, 100) > 50) {
					skipboss = true;
				}
			}
			m_timer_bossgen = 8f;
			m_timer_mobregen = 5f;
			if(skipboss) {
				m_regen.bossidnr = 28;
			}
		}

		// Event type 1 runs a countdown from 181 s. The first whole-second drop to 180 redraws the
		// label as "03" ":00", the same text set here.
		if(GameLobby.m_eventtype != 1) {
			m_strEventTime[0].gameObject.SetActive(false);
			m_strEventTime[1].gameObject.SetActive(false);
		} else {
			m_timer_eventrun = 181f;
			m_strEventTime[0].text = "03";
			m_strEventTime[1].text = ":00";
		}

		if(!define.debug) {
			m_butTempGameClear.gameObject.SetActive(false);
		}

		// The pool is filled before the loading screen is released, so the first spawns can reuse
		// instances.
		prepare_resources();
		AutoFade.Instance.stop_loading();
	}

	/// <summary>
	/// Static references are dropped so they do not point at destroyed objects after this scene
	/// unloads.
	/// </summary>
	void OnDestroy() {
		m_texhp = null;
		m_prefabs = null;
		m_selection = null;
		m_skillclicktimer = null;
		m_camposition = null;
	}

	/// <summary>
	/// Pre-instantiates inactive, off-screen instances for find_charobj. Effects get one each. Each
	/// mob kind used by any queued battle is pooled once through the usedmobs marks: kinds below 17
	/// get four copies, other kinds get one, and kind 17 also pools an m18. The boss gets one copy.
	/// usedmobs has 50 entries, so mob kinds must be below 50.
	/// </summary>
	void prepare_resources() {
		string[] items = {
			"arrow00",
			"heal", "attackeft00", "attackeft01", "attackeft02", "attackeft03", "attackeft04",
			"antifar", "skillready"
		};
		foreach(string item in items) {
			GameObject ob = Instantiate(Resources.Load("prefabs/"+item)) as GameObject;
			ob.SetActive(false);
			m_prefabs.Add(ob);
		}

		int[] usedmobs = new int[50];
		foreach(int baindex in m_regen.warsno) {
			aBattle ba = BattleData.arrays[baindex];
			foreach(int mindex in ba.mobs) {
				if(usedmobs[mindex] == 0) {
					usedmobs[mindex] = 1;
					int idx = 0;
					while(idx < (mindex < 17 ? 4 : 1)) {
						string prefabname = string.Format("prefabs/m{0:00}", mindex);
						GameObject ob = Instantiate(Resources.Load(prefabname), new Vector3(-10000, 0, 10), Quaternion.identity) as GameObject;
						ob.SetActive(false);
						m_prefabs.Add(ob);
						idx++;
					}

					if(mindex == 17) {
						GameObject mob = Instantiate(Resources.Load("prefabs/m18"), new Vector3(-10000, 0, 10), Quaternion.identity) as GameObject;
						mob.SetActive(false);
						m_prefabs.Add(mob);
					}
				}
			}
		}
		if(m_regen.bossidnr > 0) {
			GameObject ob = Instantiate(Resources.Load(
						string.Format("prefabs/m{0:00}", m_regen.bossidnr)),
						new Vector3(-10000, 0, 10),
						Quaternion.identity) as GameObject;
			ob.SetActive(false);
			m_prefabs.Add(ob);
		}
		usedmobs = null;
	}

	/// <summary>
	/// Orders actors by ascending world y. check_touch_actor returns the first hit after sorting,
	/// so where actors overlap, the one with the lower y wins the touch.
	/// </summary>
	int compare_sort(GameObject a, GameObject b) {
		if (a.transform.position.y < b.transform.position.y) {
			return -1;
		}
		if (a.transform.position.y > b.transform.position.y) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Turns a world and wave into a running stage number, using waves per world of 11, 12, 13 and
	/// 15. For example, world 2 wave 3 gives 11 + 12 + 3 = 26. A negative wave counts as 0, and
	/// worldno must not exceed 4.
	/// </summary>
	int get_stageno(int worldno, int waveno) {
		if(waveno < 0) waveno = 0;
		int[] stagelands = {11, 12, 13, 15};

		int stageno = waveno;
		for(int ii = 0 ; ii < worldno ; ii++) {
			stageno += stagelands[ii];
		}
		return stageno;
	}

	/// <summary>
	/// Shows the message for 4 s. update_timer keeps it fully opaque for 3 s and fades it out over
	/// the last second.
	/// </summary>
	void set_notic_string(string msg) {
		m_timer_notic = 4f;
		m_strNotic[0].Text = m_strNotic[1].Text = msg;
	}

	public override void return_landscapecolor() {
		m_landscape_color_white = true;
	}

	/// <summary>
	/// A new shake replaces any running one. update_timer drops it once updae_timer returns true.
	/// While one is running, onClickActiveSkill refuses new skills.
	/// </summary>
	public override void set_camera_shake(int type) {
		m_camshake = null;
		m_camshake = new CameraShake();
		m_camshake.initialize(m_camera[0], m_camera[1], type);
	}

	/// <summary>
	/// The tag "Army" selects allies and any other tag selects mobs. The shared static array is
	/// sorted in place by y. A ray from the battle camera through the last touch point is tested
	/// against each living actor's collider, and actors with m_chp at or below 0 are skipped.
	/// </summary>
	GameObject check_touch_actor(string strTag) {
		GameObject[] objects = strTag == "Army" ? GClient.m_armies : GClient.m_mobs;
		System.Array.Sort(objects, compare_sort);

		RaycastHit hit;
		Ray ray = m_camera[1].camera.ScreenPointToRay(m_touchpoint);
		if(objects != null && objects.Length > 0) {
			foreach(GameObject ob in objects) {
				GClient scr = ob.GetComponent<GClient>();
				if(scr.m_chp <= 0) continue;
				if(ob.collider.Raycast(ray, out hit, 100000f)) {
					return ob;
				}
			}
		}

		return null;
	}

	public Vector3 GetScreenPosition(Vector3 source)
	{
		return m_camera[1].camera.WorldToScreenPoint(source);
	}

	/// <summary>
	/// Keeps the hero marker just above the selected hero (z + 0.3) and draws the line at z 27.
	/// After release, m_timer_dragfocus starts at 1 and is lowered by twice the frame time on each
	/// call. Meanwhile the drag marker pulses in scale between 1 and 1.8 and follows the hero's
	/// current target. When the timer runs out, the marker is hidden and the line collapsed.
	/// </summary>
	void OnGUI() {
		if(m_dragfocus == null) return;

		if(GPlayer.m_selecthero != null) {
			Vector3 pos = GPlayer.m_selecthero.transform.position;
			define.Instance.setPosition(m_herofocus.transform, pos.x, pos.y, pos.z + 0.3f);
		}
		if(m_timer_dragfocus > 0f || (m_dragfocus.gameObject.activeSelf && m_herofocus.activeSelf)) {
			Vector3 start = m_herofocus.transform.position;
			start.z = 27f;
			Vector3 end = m_dragfocus.transform.position;
			end.z = 27f;
			m_lineRenderer.SetPosition(0, start);
			m_lineRenderer.SetPosition(1, end);
		}
		if(m_timer_dragfocus > 0f) {
			m_timer_dragfocus -= Time.deltaTime * 2;
			if(m_timer_dragfocus <= 0) {
				m_dragfocus.gameObject.SetActive(false);
				m_lineRenderer.SetPosition(0, new Vector3(0, 0, 0));
				m_lineRenderer.SetPosition(1, new Vector3(0, 0, 0));
			}

			float sx = Mathf.PingPong(m_timer_dragfocus, 0.8f);
			define.Instance.setScale(m_dragfocus.transform, 1f+sx, 1f+sx, 27f);

			if(GPlayer.m_selecthero != null) {
				GClient sc = GPlayer.m_selecthero.GetComponent<GClient>();
				if(sc.m_target != null) {
					Vector3 pos = sc.m_target.transform.position;
					define.Instance.setPosition(m_dragfocus.transform, pos.x, pos.y, 27f);
				}
			}
		}
	}

	/// <summary>
	/// Reveals the result panel step by step: 0 gold, 1 catnip, 2 the looted item. For step 2,
	/// m_havebooty 1 and 4 use sprite slot 1, and 2 and 3 use slot 0, matching where obtain_booty
	/// wrote the sprite name.
	/// </summary>
	void step_gameclear(int step) {
		if(step == 0) {
			m_imggameclear[0].gameObject.SetActive(true);
			m_strGold.gameObject.SetActive(true);
			play_wave(44);
		} else if(step == 1) {
			m_imggameclear[1].gameObject.SetActive(true);
			m_strCatnip.gameObject.SetActive(true);
			play_wave(44);
		} else if(step == 2 && m_havebooty > 0) {
			m_bootyicon.gameObject.SetActive(true);
			if(m_havebooty == 1) {
				m_bootyitem[0].gameObject.SetActive(false);
				m_bootyitem[1].gameObject.SetActive(true);
			} else if(m_havebooty == 2) {
				m_bootyitem[0].gameObject.SetActive(true);
				m_bootyitem[1].gameObject.SetActive(false);
			} else if(m_havebooty >= 3) {
				m_bootyitem[0].gameObject.SetActive(m_havebooty == 3 ? true : false);
				m_bootyitem[1].gameObject.SetActive(m_havebooty != 3 ? true : false);
			}
			play_wave(44);
		}
	}

	/// <summary>
	/// In event mode, a clear after the countdown has hit zero counts as failure. A first clear of
	/// this wave pays the full award times the buffs and may unlock later stages and worlds. A
	/// repeat clear pays less the further behind the player's progress the wave is. Non-replacement
	/// boss waves add 20%, then loot is rolled, totals are added, armies are told to celebrate, and
	/// progress is saved.
	/// </summary>
	void set_gameclear() {
		if(GameLobby.m_eventtype == 1 && m_timer_eventrun <= 0f) {
			set_gamefailed();
			return;
		}
		Debug.Log("Game Clear!!!");
		m_changebgmfade = 1;
		m_bgm.loop = false;
		GameLobby.m_update_shoplist.Clear();

		m_state = GameState.GameClear;

		m_timer_gameclear = 0f;
		m_dragfocus.gameObject.SetActive(false);
		m_lineRenderer.SetWidth(0, 0);
		m_takecoin = Mathf.RoundToInt(m_regen.awardcoin * GClient.m_goldbuff);
		m_takecatnip = Mathf.RoundToInt(m_regen.awardcatnip * GClient.m_catnipbuff);
		Instantiate(Resources.Load("prefabs/gameclear"));
		if(define._waveclear[m_worldno*30 + m_waveno] == 0) {
			m_regen.read_areainfo(m_worldno);
			int stageno = define._stageno;
			// Raises the stage progress to the highest child area minus one, and only on the
			// player's furthest world. For example, childno {5, 7} lifts _stageno to 6 if it was
			// lower.
			if(m_worldno >= define._worldno && m_regen.areas[m_waveno].childno.Length > 0) {
				int maxno = 0;
				for(int ii = 0 ; ii < m_regen.areas[m_waveno].childno.Length ; ii++) {
					if(m_regen.areas[m_waveno].childno[ii] > maxno) maxno = m_regen.areas[m_waveno].childno[ii];
				}
				if(maxno-1 > define._stageno) define._stageno = maxno-1;
			}
			define._waveclear[m_worldno*30 + m_waveno] = 1;
			// Beating a last wave on the furthest world advances the world. Reaching world 4
			// before the game has ever been completed sends the player to the ending and keeps
			// world 3 with the stage saved above.
			if(m_isLastWave && m_worldno >= define._worldno) {
				if(++define._worldno >= 4 && define._iscleared == 0) {
					m_goEnding = true;
					m_worldno = 3;
					define._worldno = 3;
					define._stageno = stageno;
				} else {
					define._stageno = 1;
				}
			}
		} else {
			RegenData tregen = new RegenData();
			tregen.read_areainfo(define._worldno);
			aArea area = tregen.areas[define._stageno];

			int curstage = get_stageno(m_worldno, m_waveno);
			int maxstage = get_stageno(define._worldno, area.parentno-1);
			// Integer division groups the gap in stages by fives. For example, maxstage 30 and
			// curstage 18 give 12 / 5 = 2, so per = 0.9 - 0.2 = 0.7. The lines below never let the
			// pay drop under half the base award before the buffs are applied.
			float per = 0.9f - ((maxstage - curstage) / 5) * 0.1f;

			m_takecoin = Mathf.RoundToInt(m_regen.awardcoin * per);
			m_takecatnip = Mathf.RoundToInt(m_regen.awardcatnip * per);

			if(m_takecoin < m_regen.awardcoin/2) m_takecoin = m_regen.awardcoin/2;
			if(m_takecatnip < m_regen.awardcatnip/2) m_takecatnip = m_regen.awardcatnip/2;

			m_takecoin = Mathf.RoundToInt(m_takecoin * GClient.m_goldbuff);
			m_takecatnip = Mathf.RoundToInt(m_takecatnip * GClient.m_catnipbuff);
			tregen = null;
		}

		// Boss id 28 is the replacement chosen in Start and gets no bonus.
		if(m_regen.bossidnr > 0 && m_regen.bossidnr != 28) {
			m_takecoin += (int)(m_takecoin * 0.2f);
			m_takecatnip += (int)(m_takecatnip * 0.2f);
		}

		m_strCatnip.text = string.Empty+m_takecatnip;
		m_strGold.text = string.Empty+m_takecoin;

		obtain_booty();

		define._coin += m_takecoin;
		define._catnip += m_takecatnip;

		GameObject[] targets = GameObject.FindGameObjectsWithTag("Army");
		foreach(GameObject target in targets) {
			GClient client = target.GetComponent<GClient>();
			client.SendMessage("set_victory", SendMessageOptions.DontRequireReceiver);
		}

		define.Instance.save_information();
	}

	/// <summary>
	/// No reward is added. The labels show whatever m_takecoin and m_takecatnip already hold. Mobs
	/// not yet in a state at or beyond Victory return to idle.
	/// </summary>
	void set_gamefailed() {
		Debug.Log("Game Failed!!!");
		m_changebgmfade = 2;
		m_bgm.loop = false;
		GameLobby.m_update_shoplist.Clear();

		m_state = GameState.Failed;

		m_timer_gameclear = 0f;
		m_strCatnip.text = string.Empty+m_takecatnip;
		m_strGold.text = string.Empty+m_takecoin;
		Instantiate(Resources.Load("prefabs/gamefailed"));

		GameObject[] targets = GameObject.FindGameObjectsWithTag("Mob");
		foreach(GameObject target in targets) {
			GClient client = target.GetComponent<GClient>();
			if(client.m_state < GClient.State.Victory) {
				client.set_anim(GClient.State.Idle, "idle");
			}
		}
	}

	/// <summary>
	/// With the queue empty, create_enemy returns null from then on. A normal wave then clears as
	/// soon as the last mob is gone.
	/// </summary>
	public override void set_mobregen_clear()
	{
		m_regen.warsno.Clear();
	}

	/// <summary>
	/// Cycles through the first queued battle's mob list and wraps to the start after its last
	/// entry. It returns 0 when no battle is queued.
	/// </summary>
	public override int get_mobindex()
	{
		if(m_regen.warsno.Count > 0) {
			aBattle ba = BattleData.arrays[m_regen.warsno[0]];
			int idx = ba.mobs[m_bossmobcount];
			if(++m_bossmobcount >= ba.mobs.Count) m_bossmobcount = 0;
			return idx;
		}
		return 0;
	}

	/// <summary>
	/// Boss waves do not spawn from the queue here. They end once the queue and the mob list are
	/// both empty and the remaining m_timer_mobregen (5 s from Start) runs out. Normal waves tick
	/// every 2 s: the first tick of a battle tries to spawn up to maxno mobs at rotating spawn
	/// points, and later ticks spawn one at a time. A mob leaves the list only if create_enemy
	/// returned an object, otherwise it is retried on the next tick.
	/// </summary>
	void update_monster() {
		if(m_timer_skillrunning > 0) return;

		if(m_regen.bossidnr > 0) {
			if(m_regen.warsno.Count == 0 && GClient.m_mobs.Length == 0) {
				if(m_timer_mobregen > 0f) {
					m_timer_mobregen -= Time.deltaTime;
					if(m_timer_mobregen <= 0f) {
						m_timer_mobregen = 0f;
						set_gameclear();
					}
				}
			}
		} else {
			m_timer_mobregen -= Time.deltaTime;
			if(m_timer_mobregen <= 0f) {
				m_timer_mobregen = 2f;

				// create enemy
				if(m_regen.warsno.Count > 0) {
					aBattle ba = BattleData.arrays[m_regen.warsno[0]];
					if(ba.mobs.Count > 0) {
						if(ba.isturn == 0) {
							ba.isturn = 1;
							for(int ii = 0 ; ii < ba.maxno && ba.mobs.Count > 0 ; ii++) {
								int idx = ba.mobs[0];
								if(create_enemy(idx, true) != null) {
									ba.mobs.RemoveAt(0);
								}
							}
						} else {
							int idx = ba.mobs[0];
							if(create_enemy(idx) != null) {
								ba.mobs.RemoveAt(0);
							}
						}
					}
				}

				// mob check
				if(m_regen.warsno.Count > 0) {
					aBattle ba = BattleData.arrays[m_regen.warsno[0]];
					// A battle is dequeued only after all its mobs were spawned and none are
					// alive. With the queue empty and no mobs left, the wave is cleared.
					if(ba.mobs.Count == 0 && GClient.m_mobs.Length == 0) {
						m_regen.warsno.RemoveAt(0);
						m_timer_mobregen = 2f;
					}
				} else if(m_regen.warsno.Count == 0 && GClient.m_mobs.Length == 0) {
					set_gameclear();
				}
			}
		}


		// Every 2 s, the loss of all Army-tagged objects fails the game. This check also runs for
		// boss waves.
		m_timer_checkfail += Time.deltaTime;
		if(m_timer_checkfail > 2) {
			m_timer_checkfail = 0;
			if(GClient.m_armies.Length <= 0) {
				set_gamefailed();
			}
		}
	}

	/// <summary>
	/// Darkens the landscape to half, plays the caster's skill animation and freezes every other
	/// actor for the skill's runtime. Skill 12 fires a type-0 white flash after 1.5 s, and 18 a
	/// type-1 flash after 1.1 s. Skill 25 schedules a jump event at the caster's target, so the
	/// caster needs a target. Clearing m_startskillidx makes the next expiry in update_skill simply
	/// resume play.
	/// </summary>
	public override void run_skillanim(GPlayer plr, int indexskill) {
		set_landscape_color(0.5f, 0.5f, 0.5f);
		plr.set_anim(GClient.State.Skill00 + indexskill, "skill"+indexskill);

		m_timer_skillrunning = plr.m_activeskill[indexskill].runtime;
		int idx = plr.m_activeskill[indexskill].idx;
		if(idx == 12) {
			m_timer_whiteflash = 1.5f;
			m_flashtype = 0;
		} else if(idx == 18) {
			m_timer_whiteflash = 1.1f;
			m_flashtype = 1;
		} else if(idx == 25) {
			GClient client = plr.m_target.GetComponent<GClient>();
			plr.create_skillevent(GTimeEvent.EType.JumpBegin, 0.9f, new Color(1f, 1f, 1f, 1.0f), 0f, client.m_idnr);
		}

		set_actors_animpause(true);
		plr.set_anim_pause(false);
		m_startskillidx = 0;
	}

	/// <summary>
	/// Slider value is 1 - timer / cooltime, so m_timer_skill counts up from 0 after use; for
	/// example, timer 3 and cooltime 12 give 0.75, and the value is clamped at 0. When the 0.6 s
	/// ready phase ends, a skill not in cadskill plays at once, and so does a listed one when
	/// is_frontage returns true. Otherwise the listed skill is handed to the hero as m_haveto_skill
	/// (index + 1) and play resumes. Expiry with no pending index ends a skill animation.
	/// </summary>
	void update_skill() {
		GPlayer scr = (GPlayer.m_selecthero == null) ? null : GPlayer.m_selecthero.GetComponent<GPlayer>();

		for(int ii = 0 ; scr != null && ii < 3 ; ii++) {
			// touch button update
			if(scr.m_activeskill[ii].Lv > 0) {
				m_slidActiveskill[ii].sliderValue = 1f - scr.m_timer_skill[ii] / scr.m_activeskill[ii].cooltime;
				if(m_slidActiveskill[ii].sliderValue < 0f) m_slidActiveskill[ii].sliderValue = 0f;
				if(!m_slidActiveskill[ii].gameObject.activeSelf && m_slidActiveskill[ii].sliderValue > 0f) {
					m_slidActiveskill[ii].gameObject.SetActive(true);
				}
				if(scr.m_sign_skill[ii] > 0) {
					m_slidActiveskill[ii].gameObject.SetActive(false);
					m_skillclicktimer[ii] = 0.5f;
				}
			}
		}

		if(m_timer_skillrunning > 0f) {
			m_timer_skillrunning -= Time.deltaTime;
			if(m_timer_skillrunning <= 0f) {
				m_timer_skillrunning = 0f;
				int ist = 0;
				if(m_startskillidx > 0) {
					int[] cadskill = {2, 7, 9, 19, 21, 25, 27, 34};
					for(int ii = 0 ; ii < cadskill.Length ; ii++) {
						if(cadskill[ii] == m_startskillidx) {
							ist = 1;
							if(m_skillbeginner.is_frontage(m_skillbeginner.m_target, m_skillbeginner.m_range)) {
								ist = 2;
							}
							break;
						}
					}
					m_startskillidx = 0;
					if(ist == 1) {
						m_skillbeginner.m_haveto_skill = m_skillindex+1;
						m_landscape_color_white = true;
						set_actors_animpause(false);
					} else {
						run_skillanim(m_skillbeginner, m_skillindex);
						m_skillbeginner = null;
					}
				} else {
					m_landscape_color_white = true;
					set_actors_animpause(false);
				}
			}
		}
	}

	/// <summary>
	/// The event countdown pauses while no battle is queued and no mob is alive. The label is
	/// rewritten only when the whole-second value changes; for example, 125.4 s gives 125 and shows
	/// "02" ":05". The landscape brightens by 3 per second per channel, so from 0.5 it returns to
	/// white in about a sixth of a second.
	/// </summary>
	void update_timer() {
		// event timer
		if(m_timer_eventrun > 0f) {
			if(m_regen.warsno.Count > 0 || GClient.m_mobs.Length > 0) {
				int oldicount = (int)m_timer_eventrun;
				m_timer_eventrun -= Time.deltaTime;
				if(m_timer_eventrun <= 0f) {
					m_timer_eventrun = 0f;
				}
				if(oldicount != (int)m_timer_eventrun) {
					if(GameLobby.m_eventtype == 1) {
						int icount = (int)m_timer_eventrun;
						int min = (icount) / 60;
						int sec = icount - (icount/60 * 60);
						m_strEventTime[0].text = string.Format("{0:00}", min);
						m_strEventTime[1].text = string.Format(":{0:00}", sec);
					}
				}
			}
		}

		// boss timer
		if(m_timer_bossgen > 0f && m_timer_skillrunning == 0f) {
			m_timer_bossgen -= Time.deltaTime;
			if(m_timer_bossgen <= 0f) {
				m_timer_bossgen = 0f;
				create_enemy(m_regen.bossidnr, false);
			}
		}

		// ready skill
		if(m_timer_skillready > 0f) {
			m_timer_skillready -= Time.deltaTime;
			if(m_timer_skillready <= 0f) {
				m_timer_skillready = 0f;
			}
		}

		// white flash
		if(m_timer_whiteflash > 0) {
			m_timer_whiteflash -= Time.deltaTime;
			if(m_timer_whiteflash <= 0) {
				m_timer_whiteflash = 0;
				GameObject whiteflash = find_charobj("prefabs/whiteef");
				WhiteFlash scr = whiteflash.GetComponent<WhiteFlash>();
				scr.initialize((WhiteFlash.FlashType)m_flashtype);
			}
		}

		// camera shake
		if(m_camshake != null && m_camshake.updae_timer()) {
			m_camshake = null;
		}

		// game notic
		if(m_timer_notic > 0f) {
			m_timer_notic -= Time.deltaTime;
			if(m_timer_notic <= 0f) m_timer_notic = 0f;
			if(m_timer_notic > 1.0f) m_strNotic[1].alpha = m_strNotic[0].alpha = 1f;
			else m_strNotic[1].alpha = m_strNotic[0].alpha = Mathf.Lerp(0f, 1f, m_timer_notic);
		}

		if(m_landscape_color_white) {
			float add = Time.deltaTime * 3;
			m_landspace.color.r += add;
			m_landspace.color.g += add;
			m_landspace.color.b += add;
			if(m_landspace.color.r > 1f) {
				set_landscape_color(1f, 1f, 1f);
				m_landscape_color_white = false;
			}
		}
	}

	/// <summary>
	/// Two passes, first the mobs as targets with armies attacking, then the reverse. A lone
	/// attacker takes its normal attack position. Several attackers each take, in order, the
	/// nearest free slot of four around the target (±95 or ±85 on x, ±26 on y). A taken slot is
	/// removed, so no two attackers share one. Attackers beyond the fourth find no slot and keep
	/// their position.
	/// </summary>
	void update_adjust_attposition() {
		List<Vector2> arround = new List<Vector2>();

		for(int ii = 0 ; ii < 2 ; ii++) {
			GameObject[] srcs = ii == 0 ? GClient.m_mobs : GClient.m_armies;
			GameObject[] dsts = ii == 0 ? GClient.m_armies : GClient.m_mobs;

			for(int ll = 0 ; ll < m_selection.Length ; ll++) m_selection[ll] = null;

			foreach(GameObject s in srcs) {
				int icount = 0;
				foreach(GameObject d in dsts) {
					GClient sc = d.GetComponent<GClient>();
					if(sc.m_target == s) {
						m_selection[icount++] = sc;
					}
				}
				if(icount > 0) {
					if(icount == 1) {
						m_selection[0].find_normal_attposition();
					} else {
						arround.Clear();
						arround.Add(new Vector2(95, 26));
						arround.Add(new Vector2(85, -26));
						arround.Add(new Vector2(-95, 26));
						arround.Add(new Vector2(-85, -26));

						for(int dsti = 0 ; dsti < icount ; dsti++) {
							int fouind = -1;
							float fmin = 10000f;
							Vector3 pos = m_selection[dsti].transform.position;
							for(int ii2 = 0 ; ii2 < arround.Count ; ii2++) {
								float dist = define.Instance.get_distance(
										pos.x,
										pos.y,
										s.transform.position.x + arround[ii2].x,
										s.transform.position.y + arround[ii2].y);
								if(dist < fmin) {
									fouind = ii2;
									fmin = dist;
								}
							}
							if(fouind > -1) {
								m_selection[dsti].set_attposition(s.transform.position.x + arround[fouind].x,
																  s.transform.position.y + arround[fouind].y);
								m_selection[dsti] = null;
								arround.RemoveAt(fouind);
							}
						}
					}
				}
			}
		}
		arround = null;
	}

	/// <summary>
	/// A zero frame time, as during a pause with timeScale 0, skips the whole update. The tagged
	/// arrays are refreshed here every running frame, before any method that reads them.
	/// </summary>
	void Update () {
		if(Time.deltaTime == 0f) return;

		if(AlertWindow.m_alertobject == null && Input.GetKey(KeyCode.Escape)) {
			AlertWindow.create_alertviewWithType("Are you sure quit?", AlertWindow.AlertType.Alert_GameEnd);
		}

		m_buttondown = false;
		if(m_state == GameState.Run) {
			GClient.m_armies = GameObject.FindGameObjectsWithTag("Army");
			GClient.m_mobs = GameObject.FindGameObjectsWithTag("Mob");

			for(int ii = 0 ; ii < 3 ; ii++) {
				if(m_skillclicktimer[ii] > 0f) {
					m_skillclicktimer[ii] -= Time.deltaTime * 5;
					if(m_skillclicktimer[ii] <= 0f) {
						m_skillclicktimer[ii] = 0f;
					}
					float sx = Mathf.PingPong(m_skillclicktimer[ii], 0.25f);
					Vector3 scale = m_butActiveSkill[ii].transform.localScale;
					scale.x = scale.y = 1f + sx;
					m_butActiveSkill[ii].transform.localScale = scale;
				}
			}

			// The first touch, or the left mouse button, is tested against every UIImageButton
			// collider. A hit means the frame belongs to the UI and no battle touch begins or
			// moves.
			if(Input.GetMouseButton(0) || Input.touchCount > 0) {
				Vector3 coord = Input.touchCount > 0 ? (Vector3)Input.touches[0].position : Input.mousePosition;
				RaycastHit hit;
				Ray ray = m_uicamera.ScreenPointToRay(coord);
				UIImageButton[] buts = FindObjectsOfType(typeof(UIImageButton)) as UIImageButton[];
				foreach(UIImageButton but in buts) {
					if(but.collider.Raycast(ray, out hit, 100000f)) {
						m_buttondown = true;
						break;
					}
				}

				if(!m_buttondown) {
					if(!m_touchdown) {
						m_touchdown = true;
						onTouchBegin(coord);
					} else {
						onTouchMove(coord);
					}
				}
			} else {
				if(m_touchdown == true) {
					m_touchdown = false;
					onTouchEnd();
				}
			}

			update_monster();
			update_skill();
			update_timer();
			update_adjust_attposition();
		} else if(m_state == GameState.GameClear) {
			m_timer_gameclear += Time.deltaTime;
			if(m_timer_gameclear > 7f) {
				if(m_goEnding) {
					AutoFade.LoadLevel(6, 1.5f, 1.5f, Color.black);
				} else {
					AutoFade.Instance.start_loading();
					AutoFade.LoadLevel(3, 1.5f, 1.5f, Color.black);
				}
			}
		} else if(m_state == GameState.Failed) {
			m_timer_gameclear += Time.deltaTime;

			if(m_timer_gameclear > 6f) {
				AutoFade.Instance.start_loading();
				AutoFade.LoadLevel(3, 1.5f, 1.5f, Color.black);
			}
		}
	}

	/// <summary>
	/// Counts down the sound cooldowns. During a result fade the music volume drops by 1 per
	/// second, so from full volume it takes about 1 s. At zero the volume is restored and the clear
	/// or fail clip starts.
	/// </summary>
	void LateUpdate() {
		for(int ii = 0 ; ii < m_overlapsnd.Length ; ii++) {
			if(m_overlapsnd[ii] > 0f) {
				m_overlapsnd[ii] -= Time.deltaTime;
				if(m_overlapsnd[ii] <= 0f) {
					m_overlapsnd[ii] = 0f;
				}
			}
		}

		if(m_changebgmfade > 0) {
			m_bgm.volume -= Time.deltaTime;
			if(m_bgm.volume <= 0) {
				m_bgm.volume = 1f;
				m_bgm.Stop();
				m_bgm.clip = m_changebgmfade == 1 ? m_clearbgmclip : m_failbgmclip;
				m_changebgmfade = 0;
				define.Instance.PlayBGM(m_bgm);
			}
		}
	}

	void set_actors_animpause(bool pause) {
		foreach(GameObject ob in GClient.m_armies) {
			GClient scr = ob.GetComponent<GClient>();
			scr.set_anim_pause(pause);
		}
		foreach(GameObject ob in GClient.m_mobs) {
			GClient scr = ob.GetComponent<GClient>();
			scr.set_anim_pause(pause);
		}
	}

	/// <summary>
	/// Returns null when no battle is queued. The cap counts living mobs other than kind 18 and
	/// kinds 20 and above, and refuses to spawn once that count reaches the battle's maxno, unless
	/// the new kind is 18. For example, maxno 3 with kinds {5, 5, 18, 22} counts 2 and allows a
	/// spawn. Mobs enter at the left (-100) or right (1050) edge at one of three heights, and
	/// bosses at (1000, -350). m_mobs is refreshed so callers see the new enemy at once.
	/// </summary>
	public override GameObject create_enemy(int kind, bool sametime = false) {
		if(m_regen.warsno.Count == 0) return null;

		int maxcount = GClient.m_mobs.Length;
		foreach(GameObject ob in GClient.m_mobs) {
			GClient scr = ob.GetComponent<GClient>();
			if(scr.m_kind == 18 || scr.m_kind >= 20) {
				maxcount--;
			}
		}
		aBattle ba = BattleData.arrays[m_regen.warsno[0]];
		if(maxcount >= ba.maxno && kind != 18) return null;

		float[] xs = { -100, -100, 1050, 1050, -100, 1050 };
		float[] ys = { -180, -550, -180, -550, -350, -350 };
		string prefabname = string.Format("prefabs/m{0:00}", kind);
		GameObject enemy = find_charobj(prefabname);
		if(enemy != null) {
			int area = 0;
			if(sametime) area = m_appearcount++;
			else area = Random.Range(0, 6);
			if(m_appearcount > 5) m_appearcount = 0;

			if(kind >= 20) { // boss
				GBoss scr = enemy.GetComponent<GBoss>();
				scr.create_enemy(kind, m_enemycount++, 1000f, -350f, m_regen.hardness);
			} else { // mob
				GMob scr = enemy.GetComponent<GMob>();
				scr.create_enemy(kind, m_enemycount++, xs[area], ys[area], m_regen.hardness);
			}
			if(++m_enemycount >= 20000) m_enemycount = 11;
		}
		GClient.m_mobs = GameObject.FindGameObjectsWithTag("Mob");

		Debug.Log(ba.maxno + " :maxcount, create_enemy: "+kind);
		return enemy;
	}

	/// <summary>
	/// Takes an effect from the pool. With no body it is placed at the given world point; otherwise
	/// init_recycling attaches it to the body with the offsets.
	/// </summary>
	public static OnceAnimation create_body_effect(GameObject body, string path, float x, float y, float z) {
		GameObject anm = find_charobj(path);
		OnceAnimation scr = anm.GetComponent<OnceAnimation>();
		if(body == null) {
			scr.initialize(false);
			scr.set_position(new Vector3(x, y, z));
		} else {
			scr.init_recycling(body, x, y, z);
		}
		return scr;
	}

	/// <summary>
	/// Paths are expected to start with the eight characters "prefabs/", which Substring(8) strips.
	/// For example, "prefabs/m05" matches an inactive "m05(Clone)". A reused instance is parked at
	/// x 10000 and activated. When no free instance exists, a new one is loaded and added, so the
	/// pool grows on demand.
	/// </summary>
	public static GameObject find_charobj(string prefabsName) {
		if(prefabsName == null || prefabsName.Length < 2) return null;
		string name = prefabsName.Substring(8);
		foreach(GameObject ob in m_prefabs) {
			if(ob.activeSelf) continue;
			if(ob.name == name+"(Clone)") {
				define.Instance.setPosition(ob.transform, 10000, 0, 0);
				ob.SetActive(true);
				return ob;
			}
		}
		GameObject newob = Instantiate(Resources.Load(prefabsName)) as GameObject;
		if(newob != null) m_prefabs.Add(newob);
		return newob;
	}

	/// <summary>
	/// Deselects the dying hero only if it is the selected one. The drag marker is hidden only when
	/// it sits exactly on the hero's x and y.
	/// </summary>
	public override void set_die_hero(GameObject ob) {
		if(ob == GPlayer.m_selecthero) {
			Vector3 dest = m_dragfocus.transform.position;
			Vector3 my = GPlayer.m_selecthero.transform.position;
			if(dest.x == my.x && dest.y == my.y) {
				m_dragfocus.gameObject.SetActive(false);
			}
			GPlayer.m_selecthero = null;
			m_herofocus.SetActive(false);
			for(int ii = 0 ; ii < 3 ; ii++) {
				m_butActiveSkill[ii].gameObject.SetActive(false);
				m_slidActiveskill[ii].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A hero is selected only when a living army actor is under the finger and no skill press
	/// happened in the last 0.5 s. Touching the already selected hero leaves its UI untouched. Each
	/// skill button shows the skill image, and its slider stays visible while the skill is still
	/// cooling down.
	/// </summary>
	void onTouchBegin(Vector3 point) {
		if(m_buttondown) return;
		m_touchlength = 0f;
		m_touchchar = false;

		m_touchpoint.Set(point.x, point.y, point.z);
		m_touchbegin.Set(point.x, point.y, point.z);

		GameObject touchtarget = check_touch_actor("Army");
		if(touchtarget != null && m_timer_skillready == 0f) {
			m_touchchar = true;
			if(GPlayer.m_selecthero != touchtarget) {
				GPlayer.m_selecthero = touchtarget;
				Vector3 pos = GPlayer.m_selecthero.transform.position;
				define.Instance.setPosition(m_herofocus.transform, pos.x, pos.y, pos.z + 0.3f);
				m_herofocus.SetActive(true);
				play_wave(26);

				GPlayer scr = GPlayer.m_selecthero.GetComponent<GPlayer>();
				for(int ii = 0 ; ii < 3 ; ii++) {
					if(scr.m_activeskill[ii].Lv > 0) {
						m_slidActiveskill[ii].gameObject.SetActive(true);
						m_butActiveSkill[ii].gameObject.SetActive(true);
						define.Instance.set_image_NGUIImageButton(m_butActiveSkill[ii], scr.m_activeskill[ii].image, scr.m_activeskill[ii].image);
						define.Instance.set_image_NGUISlider(m_slidActiveskill[ii], scr.m_activeskill[ii].image, "skillblock");
						m_slidActiveskill[ii].gameObject.SetActive(scr.m_timer_skill[ii] >= scr.m_activeskill[ii].cooltime ? false : true);
					} else {
						m_butActiveSkill[ii].gameObject.SetActive(false);
						m_slidActiveskill[ii].gameObject.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Clamps the marker to x 30..930 and y -620..-170. The z argument is not used; the marker is
	/// always placed at z 27.
	/// </summary>
	void restriction_dragfocus(float x, float y, float z) {
		if(x < 30) x = 30;
		if(x > 930) x = 930;
		if(y > -170) y = -170;
		if(y < -620) y = -620;
		define.Instance.setPosition(m_dragfocus.transform, x, y, 27f);
	}

	/// <summary>
	/// Hit tests use the raw screen point, while ground positions use the point divided by the UI
	/// ratio. Heroes with m_atype 1 aim at allies (yellow), others at mobs (red). Empty ground maps
	/// with y - 640; for example, scaled y 300 puts the white marker at y -340.
	/// </summary>
	void onTouchMove(Vector3 point) {
		if(m_buttondown) return;
		m_touchpoint.Set(point.x, point.y, point.z);
		Vector3 delta = m_touchpoint - m_touchbegin;
		if(delta.magnitude > m_touchlength) {
			m_touchlength = delta.magnitude;
		}
		point.x /= define.ratiox;
		point.y /= define.ratioy;
		if(m_touchchar && GPlayer.m_selecthero != null) {
			if(m_touchlength > 20 || m_dragfocus.gameObject.activeSelf) {
				if(!m_dragfocus.gameObject.activeSelf) {
					m_dragfocus.gameObject.SetActive(true);
				}
				GPlayer scr = GPlayer.m_selecthero.GetComponent<GPlayer>();
				if(scr.m_atype == 1) { // attacker
					GameObject target = check_touch_actor("Army");
					if(target != null) {
						restriction_dragfocus(target.transform.position.x,
										  target.transform.position.y,
										  target.transform.position.z + 0.1f);
						m_dragfocus.SetMeshColor(Color.yellow);
						m_lineRenderer.SetColors(Color.yellow, Color.yellow);
					} else {
						float y = (point.y - 640f);
						restriction_dragfocus(point.x, y, (640-Mathf.Abs(y)) * 0.01f);
						m_dragfocus.SetMeshColor(Color.white);
						m_lineRenderer.SetColors(Color.green, Color.green);
					}
				} else {
					GameObject target = check_touch_actor("Mob");
					if(target != null) {
						restriction_dragfocus(target.transform.position.x,
											  target.transform.position.y,
											  target.transform.position.z + 0.1f);
						m_dragfocus.SetMeshColor(Color.red);
						m_lineRenderer.SetColors(Color.red, Color.red);
					} else {
						float y = (point.y - 640f);
						restriction_dragfocus(point.x, y, (640-Mathf.Abs(y))* 0.01f);
						m_dragfocus.SetMeshColor(Color.white);
						m_lineRenderer.SetColors(Color.green, Color.green);
					}
				}
			}
		}
	}

	/// <summary>
	/// Orders apply only if the drag marker was shown and the hero's m_changestate is below
	/// Retreat. Releasing over an actor retargets the hero. Releasing on ground stores the old
	/// target's id (-1 if none), cancels the target and any pending skill, then warps when passive
	/// 82 is owned and the warp timer is full, otherwise walks.
	/// </summary>
	void onTouchEnd() {
		if(m_buttondown) return;
		m_touchlength = 0f;
		if(m_touchchar && m_dragfocus.gameObject.activeSelf && GPlayer.m_selecthero != null) {
			m_timer_dragfocus = 1f;

			GPlayer scr = GPlayer.m_selecthero.GetComponent<GPlayer>();
			if(scr.m_changestate < GClient.State.Retreat) {
				play_wave(2);
				GameObject target = check_touch_actor(scr.m_atype == 1 ? "Army" : "Mob");
				if(target != null) {
					if(target != scr.m_target) {
						scr.set_target(target);
						if(scr.m_atype > 0) {
							scr.set_anim(GClient.State.Idle, "idle");
						}
					}
				} else {
					scr.m_target_backup = scr.m_target == null ? -1 : scr.m_target.GetComponent<GClient>().m_idnr;
					scr.set_targetcancel(null);
					scr.m_haveto_skill = 0;
					// warp
					if(scr.find_passiveskill(82) && scr.m_timer_warp >= GPlayer.WARPTIME) {
						scr.set_warp(m_dragfocus.transform.position);
					} else {
						scr.set_move(m_dragfocus.transform.position);
					}
				}
			}
		}
	}

	/// <summary>
	/// Any channel below 1 cancels a pending brighten, so darkening for a skill is not undone by
	/// update_timer.
	/// </summary>
	public void set_landscape_color(float r, float g, float b) {
		if(r < 1f || g < 1f || b < 1f) m_landscape_color_white = false;
		m_landspace.color.r = r;
		m_landspace.color.g = g;
		m_landspace.color.b = b;
	}

	public void didend_skillready() {
	}

	/// <summary>
	/// Needs an empty slot (idx 0) among the first 16 inventory entries, otherwise nothing is
	/// given. An event reward replaces the random roll. Otherwise a roll of 31..99 gives nothing,
	/// 0..3 gives a jewel and 4..30 an item.
	/// </summary>
	bool obtain_booty() {
		m_bootyicon.gameObject.SetActive(false);
		m_bootyitem[0].gameObject.SetActive(false);
		m_bootyitem[1].gameObject.SetActive(false);

		// obtain one
		int pos = -1;
		for(int ii = 0 ; ii < 16 ; ii++) {
			if(define._inven[ii].idx == 0) {
				pos = ii;
				break;
			}
		}
		if(pos == -1) {
			return false;
		}

		if(GameLobby.m_eventtype > 0 && GameLobby.m_reward != null) {
			aItem item = ItemData.arrays[GameLobby.m_reward.idx-1];
			int isMagic = (item.kind <= 6 ? 1 : 0);
			define._inven[pos].copy(GameLobby.m_reward);
			m_havebooty = isMagic>0 ? 3 : 4;
			m_bootyitem[isMagic>0 ? 0 : 1].spriteName = item.image;
			return true;
		}

		int per = Random.Range(0, 100);
		if(per > 30) return false;

		if(per < 4) { // reward star jewel
			// Each weight, raised by the world number, is the number of tickets for item id 121 +
			// position. Zero or negative weights add none. For example, in world 2 the first entry
			// gives 8 tickets for id 121 and the -2 entries give none.
			int[] weights = { 6, 0,0, 6,0,6,0,6,0,6,0,-1, 6, 0,-1, -1, 6, 0, -2,-2 };
			List<int> targets = new List<int>();
			for(int ic = 0 ; ic < weights.Length ; ic++) {
				weights[ic] += m_worldno;
				for(int i = 0 ; i < weights[ic] ; i++) {
					targets.Add(ic+121);
				}
			}
			aItem item = ItemData.arrays[targets[Random.Range(0, targets.Count)]-1];
			define._inven[pos] = ItemSlot.create(item.idx);
			targets = null;
			m_havebooty = 1;
			m_bootyitem[1].spriteName = item.image;
		} else { // reward item
			// Thirty percent of rolls are magic items (kind 6 or below), the rest kinds 7..11. The
			// rank is the shop rank, lowered by one 77% of the time. The upgrade argument then
			// depends on the boss id; replacement boss 28 and normal waves get a 20% chance of 3.
			List<aItem> targets = new List<aItem>();
			per = Random.Range(0, 100);
			int ismagic = (per < 30 ? 1:0);
			int rank = m_regen.shoprank;
			if(Random.Range(0, 100) < 77) rank--;
			foreach(aItem item in ItemData.arrays) {
				if(item.rank == rank) {
					if(ismagic > 0) {
						if(item.kind <= 6) targets.Add(item);
					} else {
						if(item.kind > 6 && item.kind <= 11) targets.Add(item);
					}
				}
			}
			aItem selitem = targets[Random.Range(0, targets.Count)];
			define._inven[pos] = ItemSlot.create(selitem.idx);

			if(m_regen.bossidnr >= 23 && m_regen.bossidnr <= 26) {
				GameLobby.set_magicupgrade(define._inven[pos], 1);
			} else if(m_regen.bossidnr == 27) {
				GameLobby.set_magicupgrade(define._inven[pos], 0);
			} else if(m_regen.bossidnr > 0 && m_regen.bossidnr < 27) {
				GameLobby.set_magicupgrade(define._inven[pos], 3);
			} else if(Random.Range(0, 100) < 20) {
				GameLobby.set_magicupgrade(define._inven[pos], 3);
			}

			m_havebooty = ismagic > 0 ? 3 : 4;
			m_bootyitem[ismagic>0 ? 0 : 1].spriteName = selitem.image;
			targets = null;
		}
		return true;
	}

	public RegenData get_regendata() {
		return m_regen;
	}

	/// <summary>
	/// Refused while a skill runs or the hero is retreating, dead or under m_badstatus.
	/// m_skillbeginner and the 0.5 s block on hero reselection are set before the later early
	/// returns. A visible slider means the skill is still cooling down. Skills in cadtarget need a
	/// current target, otherwise notice 594 is shown.
	/// </summary>
	void onClickActiveSkill(string type) {
		GPlayer scr = GPlayer.m_selecthero.GetComponent<GPlayer>();
		if(m_timer_skillrunning > 0f || scr.m_changestate >= GClient.State.Retreat || scr.m_chp <= 0 || scr.m_badstatus) return;

		// get command string
		m_skillbeginner = scr;
		m_startskillidx = 0;
		m_timer_skillready = 0.5f;
		int icmd = define.Instance.GetIndexFromString(type, "butActiveSkill");
		if(m_camshake != null) return;
		if(m_slidActiveskill[icmd].gameObject.activeSelf) return;
		int skillidx = scr.m_activeskill[icmd].idx;
		int[] cadtarget = { 2, 7, 9,10,11, 16,17, 19, 21, 25, 27, 31,32, 34 };
		for(int ii = 0 ; ii < cadtarget.Length ; ii++) {
			if(cadtarget[ii] == skillidx && scr.m_target == null) {
				set_notic_string(define.Instance.get_string(594));
				return;
			}
		}

		play_wave(2);
		m_skillindex = icmd;
		scr.m_timer_skill[icmd] = 0f;
		m_timer_skillrunning = scr.m_activeskill[icmd].runtime - 0.4f;

		if(m_skillclicktimer[icmd] == 0) m_skillclicktimer[icmd] = 0.5f;

		// m_timer_skillrunning ends at 0.6 s, the ready phase that update_skill counts down before
		// starting or deferring the skill.
		m_startskillidx = skillidx;
		m_timer_skillrunning = 0.6f;
		m_slidActiveskill[icmd].gameObject.SetActive(true);

		set_landscape_color(0.5f, 0.5f, 0.5f);
		set_camera_shake(0);
		play_wave(1);

		create_body_effect(GPlayer.m_selecthero, "prefabs/skillready", 0, 40, -1);
		set_actors_animpause(true);
	}

	/// <summary>
	/// timeScale 0 makes Update return at once. Input moves from the main panel to the pause panel.
	/// </summary>
	void onClickPause(bool snd = true) {
		if(m_state != GameState.Run) return;
		Time.timeScale = 0.0f;
		if(snd) play_wave(2);
		m_state = GameState.Pause;
		define.Instance.set_collider(m_panels[0].gameObject, false);
		define.Instance.set_active_collider(m_panels[1].gameObject, true);
	}

	/// <summary>
	/// Leaves the battle without any reward, idles every actor not yet at or beyond Victory and
	/// loads level 3.
	/// </summary>
	void onClickEscape() {
		play_wave(2);
		Time.timeScale = 1.0f;
		define.Instance.set_active_collider(m_panels[1].gameObject, false);

		m_state = GameState.Pause;

		foreach(GameObject ob in GClient.m_armies) {
			GClient scr = ob.GetComponent<GClient>();
			if(scr.m_state < GClient.State.Victory) {
				scr.set_anim(GClient.State.Idle, "idle");
			}
		}
		foreach(GameObject ob in GClient.m_mobs) {
			GClient scr = ob.GetComponent<GClient>();
			if(scr.m_state < GClient.State.Victory) {
				scr.set_anim(GClient.State.Idle, "idle");
			}
		}
		AutoFade.Instance.start_loading();
		AutoFade.LoadLevel(3, 1.5f, 1.5f, Color.black);
	}

	void onClickResume() {
		play_wave(2);
		define.Instance.set_collider(m_panels[0].gameObject, true);
		define.Instance.set_active_collider(m_panels[1].gameObject, false);
		m_state = GameState.Run;
		Time.timeScale = 1.0f;
	}

	void onClickTempGameClear() {
		play_wave(2);
		Time.timeScale = 1.0f;
		define.Instance.set_active_collider(m_panels[1].gameObject, false);
		set_gameclear();
	}

	/// <summary>
	/// Indexes at or beyond m_snd are ignored. Only clip 0 is limited, to one play per 0.1 s.
	/// </summary>
	public override void play_wave(int idx) {
		if(idx < m_snd.Length) {
			if(m_overlapsnd[idx] > 0f) return;

			if(idx == 0) m_overlapsnd[idx] = 0.1f;
			define.Instance.PlayWave(audio, m_snd[idx]);
		}
		return;
	}

	public override void GUIGameEndMode_Destory()
	{
	}

	public override void did_fade_end()
	{
		Debug.Log("did_fade_end : GameRuns");
	}

	void OnClickButtonUp (string type) {
	}
	/// <summary>
	/// Buttons are routed by name. Any name containing "butActiveSkill" goes to the skill handler,
	/// which extracts the button index from it.
	/// </summary>
	void OnClickButtonDown (string type) {
		if(type.Contains("butActiveSkill")) {
			onClickActiveSkill(type);
		} else if(type == "butPause") {
			onClickPause();
		} else if(type == "butEscape") {
			onClickEscape();
		} else if(type == "butResume") {
			onClickResume();
		} else if(type == "butTempGameClear") {
			onClickTempGameClear();
		}
	}
	void OnActivate(UICheckbox check) {
	}
}
