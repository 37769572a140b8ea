using UnityEngine;
using SmoothMoves;

//===================================
// GClient
//-----------------------------------

/// <summary>
/// Base of every actor on the battlefield: the heroes (tag Army) and the monsters (tag Mob). An actor
/// takes the nearest living enemy, walks to its attack place and strikes it at intervals; it falls at
/// 0 hit points and goes inactive, so that the pools of GameRuns reuse it.
/// </summary>
public class GClient : MonoBehaviour {

	/// <summary>
	/// Orders are taken below Retreat, and the states below Victory go idle when the game stops.
	/// </summary>
	public enum State {
		Idle = 0,
		Move,
		Attack,
		Skill00,
		Skill01,
		Skill02,
		Retreat,
		Victory,
		Die
	}

	//-------------------
	public static GameObject[]	m_armies;
	public static GameObject[]	m_mobs;
	/// <summary>
	/// Multipliers of the gold and catnip awards. 1 is no bonus.
	/// </summary>
	public static float			m_goldbuff		= 1f;
	public static float			m_catnipbuff	= 1f;

	//-------------------
	public BoneAnimation		m_anim;
	public int					m_idnr;
	public int					m_kind;
	public int					m_chp;
	public int					m_mhp;
	public int					m_atk;
	public int					m_def;
	public float				m_range;
	public float				m_speed;
	public GameObject			m_target;
	/// <summary>
	/// m_state is the state whose clip plays. m_changestate is the state last ordered: while the field
	/// is frozen the change waits, and it is played when the freeze ends.
	/// </summary>
	public State				m_state			= State.Idle;
	public State				m_changestate	= State.Idle;
	/// <summary>
	/// Frozen or stunned: it stands still and a hero fires no skill.
	/// </summary>
	public bool					m_badstatus		= false;

	//-------------------
	protected float				m_attackdelay	= 1.2f;
	protected float				m_timer_attack;
	protected float				m_timer_badstatus;
	protected Vector3			m_post;
	protected Vector3			m_attpos;
	protected Vector3			m_movepos;
	protected bool				m_ordermove		= false;
	protected bool				m_pause			= false;
	private string				m_clip			= "idle";
	private string				m_changeclip	= "idle";

	protected virtual void Awake() {
		m_anim	= GetComponent<BoneAnimation>();
		m_anim.RegisterUserTriggerDelegate(userTriggerEvent);
	}

	protected GameBasic get_game() {
		return GameObject.FindWithTag("GameState").GetComponent<GameBasic>();
	}

	protected virtual void Update() {
		if ( GPlayer.m_uimode || Time.deltaTime == 0 || m_pause ) return;

		if ( m_state == State.Die ) {
			if ( !m_anim.IsPlaying("die") )
				gameObject.SetActive(false);
			return;
		}
		// GameRuns fills the lists in its first Update.
		if ( GameRuns.m_state != GameRuns.GameState.Run || m_armies == null ) return;

		update_state();
	}

	protected virtual void update_state() {
		if ( m_state >= State.Skill00 && m_state <= State.Skill02 ) {
			if ( !m_anim.IsPlaying(m_clip) )
				set_anim(State.Idle, "idle");
			return;
		}
		// A running skill freezes the field.
		if ( GameRuns.m_timer_skillrunning > 0 ) return;

		m_timer_attack	+= Time.deltaTime;
		if ( m_badstatus ) {
			m_timer_badstatus	-= Time.deltaTime;
			if ( m_timer_badstatus > 0 ) return;
			m_badstatus		= false;
		}
		// A blow is dealt at the Attack trigger of the attack clip, so the clip plays out.
		if ( m_state == State.Attack && m_anim.IsPlaying("attack") ) return;

		if ( m_ordermove ) {
			if ( move_to(m_movepos) ) {
				m_ordermove		= false;
				arrive_order();
			}
			else
				set_anim(State.Move, "walk");
			return;
		}
		// Walking in to its post, it takes no target and no order.
		if ( m_state == State.Retreat ) {
			if ( move_to(m_post) )
				set_anim(State.Idle, "idle");
			return;
		}

		if ( m_target == null ) {
			GameObject	_target	= find_target();
			if ( _target == null ) {
				set_anim(State.Idle, "idle");
				return;
			}
			set_target(_target);
		}

		if ( is_frontage(m_target, m_range) ) {
			set_direction(m_target.transform.position.x - transform.position.x);
			if ( m_timer_attack >= m_attackdelay ) {
				m_timer_attack	= 0;
				set_anim(State.Attack, "attack");
			}
			else
				set_anim(State.Idle, "idle");
		}
		else if ( move_to(m_attpos) )
			set_anim(State.Idle, "idle");
		else
			set_anim(State.Move, "walk");
	}

	/// <summary>
	/// An ordered move has reached its point.
	/// </summary>
	protected virtual void arrive_order() {
		set_anim(State.Idle, "idle");
	}

	protected virtual GameObject find_target() {
		return find_nearest(tag == "Army" ? m_mobs : m_armies);
	}

	protected GameObject find_nearest(GameObject[] list) {
		GameObject	_found	= null;
		float		_fmin	= 100000f;
		foreach(GameObject _ob in list) {
			if ( _ob.GetComponent<GClient>().m_chp <= 0 ) continue;
			float	_dist	= define.Instance.get_distance(gameObject, _ob);
			if ( _dist < _fmin ) {
				_fmin	= _dist;
				_found	= _ob;
			}
		}
		return _found;
	}

	/// <summary>
	/// The living actor of the list with that id, or null.
	/// </summary>
	public static GameObject find_actor(GameObject[] list, int idnr) {
		foreach(GameObject _ob in list) {
			GClient	_client	= _ob.GetComponent<GClient>();
			if ( _client.m_idnr == idnr && _client.m_chp > 0 ) return _ob;
		}
		return null;
	}

	/// <summary>
	/// Steps toward dest at m_speed. True once it stands there.
	/// </summary>
	protected bool move_to(Vector3 dest) {
		Vector3	_pos	= transform.position;
		float	_dist	= define.Instance.get_distance(_pos, dest);
		float	_step	= m_speed * Time.deltaTime;
		if ( _dist <= _step ) {
			define.Instance.setPosition(transform, dest.x, dest.y, _pos.z);
			return true;
		}
		set_direction(dest.x - _pos.x);
		define.Instance.setPosition(transform, _pos.x + (dest.x - _pos.x) * _step / _dist, _pos.y + (dest.y - _pos.y) * _step / _dist, _pos.z);
		return false;
	}

	/// <summary>
	/// A negative x scale faces right, as GameRuns places the heroes.
	/// </summary>
	protected void set_direction(float dx) {
		Vector3	_scale	= transform.localScale;
		if ( dx != 0 && (dx > 0) == (_scale.x > 0) ) {
			_scale.x	= -_scale.x;
			transform.localScale	= _scale;
		}
	}

	/// <summary>
	/// In front: within range across, and within 40 pixels up or down.
	/// </summary>
	public bool is_frontage(GameObject target, float range) {
		if ( target == null ) return false;
		Vector3	_d	= target.transform.position - transform.position;
		return Mathf.Abs(_d.x) <= range && Mathf.Abs(_d.y) <= 40f;
	}

	public void set_target(GameObject target) {
		m_ordermove		= false;
		m_target		= target;
		find_normal_attposition();
	}

	/// <summary>
	/// Drops the target when it is ob, or whatever it is when ob is null.
	/// </summary>
	public void set_targetcancel(GameObject ob) {
		if ( ob == null || m_target == ob )
			m_target	= null;
	}

	/// <summary>
	/// The place beside the target on this side: a melee actor stands just inside its reach, a ranged one
	/// keeps its distance while in range.
	/// </summary>
	public void find_normal_attposition() {
		if ( m_target == null ) return;
		Vector3	_pos	= transform.position;
		Vector3	_tpos	= m_target.transform.position;
		float	_gap	= Mathf.Abs(_pos.x - _tpos.x);
		if ( _gap > m_range - 10f ) _gap = m_range - 10f;
		if ( _gap < 60f ) _gap = 60f;
		set_attposition(_tpos.x + (_pos.x < _tpos.x ? -_gap : _gap), _tpos.y);
	}

	public void set_attposition(float x, float y) {
		m_attpos	= clamp_field(x, y);
	}

	protected Vector3 clamp_field(float x, float y) {
		Rect	_field	= GameRuns.m_battlefield;
		return new Vector3(Mathf.Clamp(x, _field.xMin, _field.xMax), Mathf.Clamp(y, _field.yMin, _field.yMax), 0);
	}

	public void set_badstatus(float time) {
		m_badstatus			= true;
		m_timer_badstatus	= time;
	}

	public virtual void set_damage(GClient attacker, int dmg) {
		if ( m_chp <= 0 ) return;
		// Defence takes its points off every blow, but a blow takes at least 1.
		int		_hp	= dmg - m_def;
		if ( _hp < 1 ) _hp = 1;
		m_chp	-= _hp;
		if ( m_chp <= 0 ) {
			m_chp	= 0;
			set_die();
		}
	}

	protected virtual void set_die() {
		m_target		= null;
		m_ordermove		= false;
		m_badstatus		= false;
		set_anim(State.Die, "die");
		foreach(GameObject _ob in m_armies) _ob.GetComponent<GClient>().set_targetcancel(gameObject);
		foreach(GameObject _ob in m_mobs) _ob.GetComponent<GClient>().set_targetcancel(gameObject);
	}

	/// <summary>
	/// The Attack trigger of the attack clip deals the blow.
	/// </summary>
	public void userTriggerEvent(UserTriggerEvent evt) {
		if ( evt.tag == "Attack" && m_target != null ) {
			GClient	_client	= m_target.GetComponent<GClient>();
			if ( _client.m_chp > 0 )
				attack_hit(_client);
		}
	}

	protected virtual void attack_hit(GClient target) {
		target.set_damage(this, m_atk);
		GameRuns.create_body_effect(target.gameObject, string.Format("prefabs/attackeft{0:00}", m_kind % 5), 0, 40, -1);
	}

	/// <summary>
	/// A clip plays once; the same state and clip still playing is left alone.
	/// </summary>
	public virtual void set_anim(State state, string clip) {
		m_changestate	= state;
		m_changeclip	= clip;
		if ( !m_pause )
			play_changestate();
	}

	void play_changestate() {
		if ( m_state == m_changestate && m_clip == m_changeclip && m_anim.IsPlaying(m_clip) ) return;
		m_state		= m_changestate;
		m_clip		= m_changeclip;
		m_anim.Play(m_clip);
	}

	public void set_anim_pause(bool pause) {
		m_pause		= pause;
		m_anim[m_clip].speed	= pause ? 0f : 1f;
		if ( !pause )
			play_changestate();
	}

	void set_victory() {
		if ( m_chp <= 0 ) return;
		m_target		= null;
		m_ordermove		= false;
		set_anim(State.Victory, "victory");
	}

	/// <summary>
	/// A health bar over the actor: the upper half of the texture is the frame, the lower half the fill.
	/// </summary>
	protected virtual void OnGUI() {
		if ( GPlayer.m_uimode || GameRuns.m_texhp == null || m_chp <= 0 ) return;

		GameRuns	_game	= GameObject.FindWithTag("GameState").GetComponent<GameRuns>();
		Vector3		_pos	= _game.GetScreenPosition(transform.position);
		Texture2D	_tex	= GameRuns.m_texhp;
		float		_per	= (float)m_chp / m_mhp;
		float		_y		= Screen.height - _pos.y - 70f;
		define.Instance.DrawTextureWithTexCoords(_tex, _pos.x - 25f, _y, 50f, 6f, 0, 0, _tex.width, _tex.height / 2);
		define.Instance.DrawTextureWithTexCoords(_tex, _pos.x - 25f, _y, 50f * _per, 6f, 0, _tex.height / 2, _tex.width * _per, _tex.height / 2);
	}
}
