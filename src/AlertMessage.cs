using UnityEngine;

//===================================
// AlertMessage
//-----------------------------------

public class AlertMessage : MonoBehaviour {
	
	//--------------------
	static public GameObject	m_alertobject;
	/// <summary>
	/// Static: one message shows at a time, and each new message starts it again.
	/// </summary>
	static float				m_timer_alert;

	//--------------------
	void Start () {
	
	}
	
	void OnEnable() {
	}
	
	void OnDisable() {
	}
	
	void Update () {
		m_timer_alert += Time.deltaTime;
		// The alert closes itself after 2.5 seconds of summed frame time.
		if( m_timer_alert > 2.5f ) {
			m_timer_alert = 0;
			exit_alertmessage ();
		}
	}

	/// <summary>
	/// A new message takes the place of the one showing, so GameObject.Find finds the new label.
	/// </summary>
	static public void create_alertmessage(string msg) {
		string iTag		= "prefabs/alertmessage";

		exit_alertmessage();
		m_timer_alert	= 0;
		m_alertobject	= Instantiate(Resources.Load(iTag)) as GameObject;
		m_alertobject.transform.localScale = new Vector3(define.ratiox, define.ratioy, 1);

		//-- Label Message
		GameObject	lbMessage	= GameObject.Find("strCommentMessage");
		if ( lbMessage != null )
		{
			UISysFontLabel		szMessage	= lbMessage.GetComponent<UISysFontLabel>();
			if ( szMessage != null )
			{
				szMessage.Text = msg;
			}
		}

		GameObject	panAlert	= GameObject.Find("Panel - AlertMessage");
		if ( panAlert != null )
		{
			UIPanel		panel	= panAlert.GetComponent<UIPanel>();
			if ( panel != null )
			{
				panel.transform.localScale = new Vector3(define.ratiox, define.ratioy, 1);
			}
		}
	}
	
	static public void exit_alertmessage() {
		if ( m_alertobject != null )
		{
			DestroyImmediate(m_alertobject);
			m_alertobject = null;
		}
	}
}
