/*
 * Turns UI button presses into messages to the object tagged GameState, sending the button's name
 * on press down and on click and forwarding checkbox changes. The button sprite's scale and
 * position are captured in Awake and put back on each event, undoing any press or hover effect. In
 * Start, checkbox buttons get their state from the music, sound and vibrate settings. All handlers
 * except hover and release ignore input during a fade.
 */
using UnityEngine;

//===================================
// GameButtonClick
//-----------------------------------

public class GameButtonClick : MonoBehaviour {

	//-------------------
	private GameObject		m_sender;
	private bool			m_isdown		= false;
	private UICheckbox		m_checked;

	private float			m_scx;
	private float			m_scy;
	private float			m_pox;
	private	float			m_poy;

	public	bool			m_ischeckbutton	= false;

	void Awake() {
		UISprite	_button		= GetComponent<UIImageButton>().target;
		if ( _button != null )
		{
			m_scx = _button.transform.localScale.x;
			m_scy = _button.transform.localScale.y;
			m_pox = _button.transform.localPosition.x;
			m_poy = _button.transform.localPosition.y;
		}
	}

	void Start () {
		m_sender				= GameObject.FindWithTag("GameState");

		if ( m_ischeckbutton )
		{
			m_checked			= GetComponent<UICheckbox>();
			if ( base.name.CompareTo("butMusic") == 0 )
			{
				m_checked.isChecked		= define._enablemusic;
			}
			else if ( base.name.CompareTo("butSound") == 0 )
			{
				m_checked.isChecked		= define._enablesound;
			}
			else if ( base.name.CompareTo("butVibrate") == 0 )
			{
				m_checked.isChecked		= (define._viarate > 0) ? true : false;
			}
		}
		
		set_scale_toOrigin ();
	}
	void OnEnable() {
		set_scale_toOrigin ();
	}

	void OnDisable() {
		set_scale_toOrigin ();
	}

	void Update () {
		// With no touches left, the down flag is cleared, so the next press sends
		// OnClickButtonDown again even if no click arrived.
		if ( Input.touchCount == 0 )
		{
			//-- forcely unselect button..
			m_isdown	= false;
		}
	}

	public void set_scale_toOrigin() {
		UISprite	sprite	= GetComponentInChildren<UISprite>();
		// Zero values mean Awake found no target sprite, so nothing is restored.
		if ( sprite != null && m_scx > 0 && m_scy > 0 )
		{
			sprite.transform.localScale = new Vector3(m_scx, m_scy, 1);
			Vector3		pos = sprite.transform.localPosition;
			pos.x	= m_pox;
			pos.y	= m_poy;
			sprite.transform.localPosition		= pos;
		}
	}

	void OnClick() {
		if ( AutoFade.Instance.m_Fading ) return;

		set_scale_toOrigin ();
		
		m_isdown				= false;
		if ( m_sender != null )
			m_sender.SendMessage("OnClickButtonUp", base.name, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnPress () {
		if ( AutoFade.Instance.m_Fading ) return;
		
		set_scale_toOrigin ();

		// Down is sent once per press; OnClick or the touch check in Update arms it again.
		if ( !m_isdown ) {
			m_isdown				= true;
			if ( m_sender != null )
				m_sender.SendMessage("OnClickButtonDown", base.name, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnRelease() {
		Debug.Log ("OnRelease: " + base.name);
	}

	void OnHover(bool isOver) {
		set_scale_toOrigin ();
	}
	
	void OnActivate() {
		if ( AutoFade.Instance.m_Fading ) return;
		
		set_scale_toOrigin ();

		if ( m_checked != null )
		{
			if ( m_sender != null )
				m_sender.SendMessage("OnActivate", m_checked, SendMessageOptions.DontRequireReceiver);
		}
	}
}
