/*
 * Plays a one-shot bone animation effect and removes it once the animation has ended and any
 * lifetime has run out. Effects made with destroy on are destroyed. Recycled ones are only
 * deactivated and, while alive, follow a body or stay at a fixed spot. Animation user triggers
 * drive game events: ending, skill after-effects, camera shake, game-clear steps and sounds. A
 * linked source is checked ten times a second, and when it is gone or dead the lifetime is cut so
 * the effect ends with its animation.
 */
using UnityEngine;
using SmoothMoves;

//===================================
// OnceAnimation
//-----------------------------------

public class OnceAnimation : MonoBehaviour {
	
	//-------------------
	private BoneAnimation	m_anim;
	
	//-------------------
    private int				m_life			= 1;
    private GameObject    	m_body;
	private Vector3			m_position		= new Vector3(0, 0, 0);
	private GClient			m_source;
	private float			m_timer_life;
	private float			m_timer_source;
	private bool			m_isDestory		= true;
	
	void Start () {
		m_anim	= GetComponent<BoneAnimation>();
		m_anim.RegisterUserTriggerDelegate(userTriggerEvent);
	}
	
	void OnDestroy() {
	}
	
	/// <summary>
	/// Clears lifetime and source, so set_lifetime and set_source must be called after it.
	/// </summary>
	public void initialize(bool isDestory) {
		m_isDestory			= isDestory;
		m_life				= 0;
		m_timer_life		= 0;
		m_source			= null;
		if ( m_anim != null )
		{
			m_anim.Stop();
			m_anim.Play(0);
			m_anim.updateColors		= true;
		}
	}
	
	public void set_position(Vector3 pos) {
        m_position.x		= pos.x;
        m_position.y		= pos.y;
        m_position.z		= pos.z;
	}

	public void set_source(GClient source) {
		m_source			= source;
	}

	public void init_recycling(GameObject body, float x, float y, float z) {
		initialize (false);
        m_body				= body;
		set_position(new Vector3(x, y, z));
	}
	
	public void set_lifetime(float lifetime) {
		m_timer_life		= lifetime;
	}

	void Update () {
		if ( Time.deltaTime == 0 ) return;

		bool	_bFx		= true;
		if ( GameRuns.m_timer_skillrunning > 0 ) {
			// While a skill runs, effects named icefreeze or pusionef keep their remaining
			// lifetime.
			if ( base.name.Contains("icefreeze") || base.name.Contains ("pusionef") )
				_bFx		= false;
		}
		
		if ( m_timer_life > 0 && _bFx ) {
			m_timer_life	-= Time.deltaTime;
			// Clamped to exactly 0 so the == 0 test below can match.
			if ( m_timer_life <= 0 )
				m_timer_life	= 0;
		}

		if ( m_source != null ) {
			m_timer_source	+= Time.deltaTime;
			if ( m_timer_source >= 0.1f ) {
				m_timer_source	= 0;
				bool	_bHaveSource	= false;
				GameObject[]	_tagObjs	= GameObject.FindGameObjectsWithTag(m_source.tag);
				foreach(GameObject _src in _tagObjs) {
					GClient		_client	= _src.GetComponent<GClient>();
					// The source counts only if an object with its tag and id still has hit
					// points.
					if ( _client.m_idnr == m_source.m_idnr && _client.m_chp > 0 )
					{
						_bHaveSource	= true;
						break;
					}
				}
				
				if ( !_bHaveSource ) {
					m_timer_life	= 0;
					m_source		= null;
				}
			}
		}

		if ( m_life < 0 ) {
			if ( m_timer_life == 0 ) {
				if ( m_isDestory )
					DestroyImmediate(this.gameObject);
				else
					gameObject.SetActive(false);
			}
		}
		else {
			if ( !m_isDestory ) {
				// A body makes m_position an offset from it; without one, m_position is an
				// absolute position.
				if ( m_body != null ) {
					Vector3		_loc	= m_body.transform.position;
					define.Instance.setPosition(this.transform, _loc.x + m_position.x, _loc.y + m_position.y, _loc.z + m_position.z);
					return;
				}

				define.Instance.setPosition(this.transform, m_position.x, m_position.y, m_position.z);
			}
		}
	}
	
	void EndAnimation() {
		m_life  = -1;
		// Effects named skillready tell GameRuns when they finish.
		if ( base.name.Contains("skillready") )
		{
			GameObject	_gruns	= GameObject.Find ("GameRuns");
			if ( _gruns != null )
			{
				GameRuns	_gameruns	= _gruns.GetComponent<GameRuns>();
				_gameruns.didend_skillready ();
			}
		}
	}

	public void PlaySound(string iTag) {
		int			_wI	= define.Instance.GetIndexFromString(iTag, "PlaySound_");
		GameObject	_gs	= GameObject.FindWithTag("GameState");
		_gs.SendMessage("play_wave", _wI);
	}
	
	//this is the target that Unity sends its user trigger message to.
	public void userTriggerEvent(UserTriggerEvent evt)
	{
		if ( evt.tag == "EndAnimation" )
		{
			EndAnimation();
		}
		else if( evt.tag == "StartDamage" )
		{
			// Only army sources get the after-effect call at StartDamage.
			if ( m_source != null && m_source.tag == "Army" )
			{
				GPlayer	_player = m_source.GetComponent<GPlayer>();
				_player.active_skill_afterEffect();
			}
		}
		else if( evt.tag.Contains("CamShake") ) {
			// Triggers are matched by substring, and the number comes from GetIndexFromString with
			// the given prefix.
			int			_wI	= define.Instance.GetIndexFromString(evt.tag, "CamShake");
			GameObject	_gs	= GameObject.FindWithTag("GameState");
			_gs.SendMessage("set_camera_shake", _wI);
		}
		else if( evt.tag.Contains("GameClear_Step") ) {
			GameObject	_gs	= GameObject.FindWithTag("GameState");
			_gs.SendMessage("step_gameclear", define.Instance.GetIndexFromString(evt.tag, "GameClear_Step"), SendMessageOptions.DontRequireReceiver);
		}
		else if( evt.tag.Contains("PlaySound") ) {
			PlaySound(evt.tag);
		}
	}
}
