/*
 * Shows a yes/no alert window from a prefab and turns the player's answer into an action chosen by
 * the alert type. A static create call records the type, destroys any window already open,
 * instantiates the prefab, writes the message into its label and scales it by the screen ratios.
 * The same component sits on each button of the prefab, and a click is routed by the button's name
 * to the YES or NO handler. That handler reads the shared static type and messages the object
 * tagged GameState. The open window and the type are static, so only one alert exists at a time
 * and a later call replaces both.
 */
using UnityEngine;

//===================================
// AlertWindow
//-----------------------------------

public class AlertWindow	: MonoBehaviour {

	public enum	AlertType : int
	{
		Alert_Review	= 0
	,	Alert_GameEnd
	,	Alert_Notic
	,	Alert_Notic_Msg
	}
	
	//--------------------
	static public GameObject	m_alertobject;
	/// <summary>
	/// Static and read by the button handlers only when clicked, so it must be set before the
	/// window opens, as create_alertviewWithType does.
	/// </summary>
	static public AlertType		m_alertype		= AlertType.Alert_Review;
	static public int			m_source		= 0;
	static public string		m_strsource;

	/// <summary>
	/// Scale and position of the button's target sprite captured in Start; they stay zero until
	/// then, which set_scale_toOrigin treats as not yet captured.
	/// </summary>
	private float				m_scx;
	private float				m_scy;
	private float				m_pox;
	private	float				m_poy;

	//--------------------
	void Start () {
	
		UISprite	_button		= GetComponent<UIImageButton>().target;
		if ( _button != null )
		{
			m_scx = _button.transform.localScale.x;
			m_scy = _button.transform.localScale.y;
			m_pox = _button.transform.localPosition.x;
			m_poy = _button.transform.localPosition.y;
		}

		set_scale_toOrigin ();
	}
	
	void OnEnable() {
		set_scale_toOrigin ();
	}
	
	void OnDisable() {
		set_scale_toOrigin ();
	}

	void set_alerttype(AlertType type) {
		m_alertype	= type;
	}

	public void set_scale_toOrigin() {
		UISprite	sprite	= GetComponentInChildren<UISprite>();
		if ( sprite != null && m_scx > 0 && m_scy > 0 )
		{
			sprite.transform.localScale = new Vector3(m_scx, m_scy, 1);
			Vector3		pos = sprite.transform.localPosition;
			pos.x	= m_pox;
			pos.y	= m_poy;
			sprite.transform.localPosition		= pos;
		}
	}

	void Update () {

	}

	//---------------------
	// Alert System
	static public void create_alertviewWithType(string msg, AlertType type) {
		m_alertype	= type;
		create_alertview (msg);
	}
	
	static void create_alertview(string msg) {
		string iTag		= "prefabs/alertwindow";

		// The old window goes first, with DestroyImmediate, so the name lookups below find only
		// the new prefab's label and panel.
		exit_alertwindow();
		m_alertobject	= Instantiate(Resources.Load(iTag)) as GameObject;
		m_alertobject.transform.localScale = new Vector3(define.ratiox, define.ratioy, 1);

		//-- Label Message
		GameObject	lbMessage	= GameObject.Find("strComment");
		if ( lbMessage != null )
		{
			UISysFontLabel		szMessage	= lbMessage.GetComponent<UISysFontLabel>();
			if ( szMessage != null )
			{
				szMessage.Text = msg;
			}
		}

		GameObject	panAlert	= GameObject.Find("Panel - AlertWindow");
		if ( panAlert != null )
		{
			UIPanel		panel	= panAlert.GetComponent<UIPanel>();
			if ( panel != null )
			{
				panel.transform.localScale = new Vector3(define.ratiox, define.ratioy, 1);
			}
		}
	}
	
	static public void exit_alertwindow() {
		if ( m_alertobject != null )
		{
			DestroyImmediate(m_alertobject);
			m_alertobject = null;
		}
	}

	/// <summary>
	/// No branch matches Alert_Notic_Msg, so YES leaves that window open, while NO still closes it.
	/// </summary>
	void onClickYES() {
		if ( m_alertype == AlertType.Alert_Review )
		{
			if ( define.tstore )
			{
				define.Instance.ConnectReviewPage_TStore ("YOUR_TSTORE_APP_ID");
			}
			else
			{
				define.Instance.ConnectReviewPage_Android ("YOUR_ANDROID_PACKAGE_ID");
			}
			// GameState gets 0 for a YES on the review prompt and 1 for a NO.
			GameObject	_gamestate	= GameObject.FindWithTag("GameState");
			if ( _gamestate != null )
				_gamestate.SendMessage("go_reviewwindow", 0, SendMessageOptions.DontRequireReceiver);
			exit_alertwindow();
		}
		else if(m_alertype == AlertType.Alert_GameEnd)
		{
			Time.timeScale = 0;
			
			exit_alertwindow();
			Application.Quit ();
		}
		else if(m_alertype == AlertType.Alert_Notic)
		{
			GameObject	_gs	= GameObject.FindWithTag("GameState");
			if ( _gs != null )
				_gs.SendMessage("select_alertwindow", true, SendMessageOptions.DontRequireReceiver);
			
			exit_alertwindow();
		}
	}
	
	void onClickNO() {
		if ( m_alertype == AlertType.Alert_Review )
		{
			GameObject	_gamestate	= GameObject.FindWithTag("GameState");
			if ( _gamestate != null )
				_gamestate.SendMessage("go_reviewwindow", 1, SendMessageOptions.DontRequireReceiver);
		}
		else if(m_alertype == AlertType.Alert_Notic)
		{
			GameObject	_gs	= GameObject.FindWithTag("GameState");
			if ( _gs != null )
				_gs.SendMessage("select_alertwindow", false, SendMessageOptions.DontRequireReceiver);
		}
		exit_alertwindow();
	}
	
	void OnClick() {
		// Clicks are ignored while a screen fade runs.
		if ( AutoFade.Instance.m_Fading ) return;
		
		//-- get send message
		if ( base.name.CompareTo("butAlertYES") == 0 )
		{
			onClickYES ();
		}
		else if( base.name.CompareTo("butAlertNO") == 0 )
		{
			onClickNO ();
		}
	}
	
	void OnPress () {
		if ( AutoFade.Instance.m_Fading ) return;
		
	}

	void OnHover(bool isOver) {
		set_scale_toOrigin ();
	}

	void OnActivate() {
		if ( AutoFade.Instance.m_Fading ) return;
		
	}
}
