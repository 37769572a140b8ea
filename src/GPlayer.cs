using UnityEngine;
using System.Collections.Generic;

//===================================
// GPlayer
//-----------------------------------

/// <summary>
/// A hero. Its stats come from ArmyData, its equipment and its learned skills; it fights on its own,
/// takes the player's orders and fires its active skills.
/// </summary>
public class GPlayer : GClient {

	/// <summary>
	/// Seconds between two warps of passive 82.
	/// </summary>
	public const float			WARPTIME		= 10f;

	//-------------------
	public static GameObject	m_selecthero;
	/// <summary>
	/// The hero with passive 86: it takes half of every blow dealt to the other heroes.
	/// </summary>
	public static GPlayer		m_chivalry;
	/// <summary>
	/// True in the lobby: heroes are only shown there.
	/// </summary>
	public static bool			m_uimode		= false;

	//-------------------
	/// <summary>
	/// 0 melee, 1 healer (its targets are heroes), 2 ranged.
	/// </summary>
	public int					m_atype;
	/// <summary>
	/// Set by the scenes when the hero object was kept: it keeps its present look.
	/// </summary>
	public bool					m_disable_changeequip;
	public aSkill[]				m_activeskill	= new aSkill[3];
	public float[]				m_timer_skill	= new float[3];
	/// <summary>
	/// 1 for the one frame in which a skill became ready.
	/// </summary>
	public int[]				m_sign_skill	= new int[3];
	/// <summary>
	/// Index + 1 of a skill to fire when the target is reached; 0 none.
	/// </summary>
	public int					m_haveto_skill;
	public float				m_timer_warp;
	public int					m_target_backup	= -1;

	//-------------------
	private List<int>			m_passiveskill	= new List<int>();
	private List<GTimeEvent>	m_events		= new List<GTimeEvent>();
	private int					m_skillrun;

	/// <summary>
	/// slot is the index in define._players; pos its post in the battle.
	/// </summary>
	public void create_army(int slot, Vector3 pos) {
		m_idnr		= slot;
		m_kind		= define._players[slot];
		m_post		= pos;

		aArmy	_army	= ArmyData.arrays[m_kind];
		m_atype		= _army.atype;
		m_range		= _army.range;

		int		_atk	= _army.atk;
		int		_def	= _army.def;
		int		_chp	= _army.chp;
		// Percent bonuses by option type: attack, defence, hit points, attack speed, gold, catnip, move speed.
		float[]	_per	= new float[7];
		for(int _cls = 0; _cls < 4; _cls++) {
			ItemSlot	_slot	= define._playeritem[m_kind * 4 + _cls];
			if ( _slot.idx == 0 ) continue;
			aItem	_item	= ItemData.arrays[_slot.idx - 1];
			_atk	+= _item.get_atk(_slot.Lv);
			_def	+= _item.get_def(_slot.Lv);
			_chp	+= _item.chp;
			for(int _op = 0; _op < 3; _op++) {
				if ( _slot.opvalue[_op] > 0 )
					_per[_slot.optype[_op]]	+= _slot.opvalue[_op] * 0.01f;
			}
		}

		// The three active skills in slot order; learned passives of kind 3-5 raise attack, defence and hit points.
		m_passiveskill.Clear();
		int		_ia		= 0;
		for(int _idx = 0; _idx < 11; _idx++) {
			if ( _army.skill[_idx] == 0 ) continue;
			aSkill	_skill	= new aSkill();
			_skill.copy(SkillData.getskill(_army.skill[_idx]));
			_skill.Lv	= define._skillLv[m_kind * 11 + _idx];
			if ( _skill.kind <= 2 ) {
				if ( _ia < 3 ) m_activeskill[_ia++] = _skill;
			}
			else if ( _skill.Lv > 0 ) {
				m_passiveskill.Add(_skill.idx);
				if ( _skill.kind <= 5 ) _per[_skill.kind - 3] += _skill.get_point();
			}
		}

		m_atk			= Mathf.RoundToInt(_atk * (1f + _per[0]));
		m_def			= Mathf.RoundToInt(_def * (1f + _per[1]));
		m_mhp			= Mathf.RoundToInt(_chp * (1f + _per[2]));
		m_attackdelay	= 1f / (1f + _per[3]);
		m_goldbuff		+= _per[4];
		m_catnipbuff	+= _per[5];
		m_speed			= _army.speed * (1f + _per[6]);
	}

	/// <summary>
	/// Full health and fresh timers for a battle; the hero walks to its post.
	/// </summary>
	public void initialize() {
		m_chp			= m_mhp;
		m_target		= null;
		m_target_backup	= -1;
		m_haveto_skill	= 0;
		m_ordermove		= false;
		m_badstatus		= false;
		m_timer_attack	= 0;
		m_timer_warp	= 0;
		for(int _idx = 0; _idx < 3; _idx++) {
			m_timer_skill[_idx]	= 0;
			m_sign_skill[_idx]	= 0;
		}
		m_events.Clear();
		m_anim.SetMeshColor(Color.white);
		// A battle left during a freeze leaves the hero paused.
		set_anim_pause(false);
		set_anim(State.Retreat, "walk");
	}

	public bool find_passiveskill(int idx) {
		return m_passiveskill.Contains(idx);
	}

	/// <summary>
	/// life 1 stands a fallen hero up with full health.
	/// </summary>
	public void set_life(int life) {
		m_chp			= life > 0 ? m_mhp : 0;
		m_state			= State.Idle;
		m_changestate	= State.Idle;
	}

	protected override void Update() {
		for(int _idx = 0; _idx < 3; _idx++) m_sign_skill[_idx] = 0;
		base.Update();
	}

	protected override void update_state() {
		for(int _idx = m_events.Count - 1; _idx >= 0; _idx--) {
			GTimeEvent	_ev	= m_events[_idx];
			if ( _ev.update_timer(Time.deltaTime) ) {
				m_events.RemoveAt(_idx);
				run_skillevent(_ev);
			}
		}
		for(int _idx = 0; _idx < 3; _idx++) {
			if ( m_timer_skill[_idx] >= m_activeskill[_idx].cooltime ) continue;
			m_timer_skill[_idx]	+= Time.deltaTime;
			if ( m_timer_skill[_idx] >= m_activeskill[_idx].cooltime ) {
				m_timer_skill[_idx]	= m_activeskill[_idx].cooltime;
				m_sign_skill[_idx]	= 1;
			}
		}
		if ( m_timer_warp < WARPTIME ) m_timer_warp += Time.deltaTime;

		// A skill held back by GameRuns fires once the target stands in front.
		if ( m_haveto_skill > 0 && GameRuns.m_timer_skillrunning == 0 && !m_badstatus && m_state < State.Skill00 && is_frontage(m_target, m_range) ) {
			set_direction(m_target.transform.position.x - transform.position.x);
			get_game().run_skillanim(this, m_haveto_skill - 1);
			m_haveto_skill	= 0;
			return;
		}
		// A healer follows its patient.
		if ( m_atype == 1 ) find_normal_attposition();
		base.update_state();
	}

	protected override GameObject find_target() {
		if ( m_atype != 1 ) return base.find_target();
		// A healer takes the hurt hero with the least health left.
		GameObject	_found	= null;
		float		_fmin	= 1f;
		foreach(GameObject _ob in m_armies) {
			GClient	_client	= _ob.GetComponent<GClient>();
			float	_per	= (float)_client.m_chp / _client.m_mhp;
			if ( _client.m_chp > 0 && _per < _fmin ) {
				_fmin	= _per;
				_found	= _ob;
			}
		}
		return _found;
	}

	protected override void arrive_order() {
		// Back at work: it takes again the target it had before the order, if that still lives.
		m_target		= find_actor(m_atype == 1 ? m_armies : m_mobs, m_target_backup);
		m_target_backup	= -1;
		find_normal_attposition();
		set_anim(State.Idle, "idle");
	}

	protected override void attack_hit(GClient target) {
		if ( m_atype == 0 ) {
			base.attack_hit(target);
		}
		else if ( m_atype == 2 ) {
			// The arrow lands a moment later.
			GameRuns.create_body_effect(target.gameObject, "prefabs/arrow00", 0, 40, -1);
			create_skillevent(GTimeEvent.EType.Damage, 0.2f, Color.white, m_atk, target.m_idnr);
		}
		else {
			set_heal(target, m_atk);
			if ( target.m_chp >= target.m_mhp ) m_target = null;
		}
	}

	void set_heal(GClient target, int hp) {
		if ( target.m_chp <= 0 ) return;
		target.m_chp	+= hp;
		if ( target.m_chp > target.m_mhp ) target.m_chp = target.m_mhp;
		GameRuns.create_body_effect(target.gameObject, "prefabs/heal", 0, 40, -1);
	}

	public override void set_damage(GClient attacker, int dmg) {
		if ( m_chivalry != null && m_chivalry != this && m_chivalry.m_chp > 0 && m_chp > 0 ) {
			dmg	/= 2;
			m_chivalry.set_damage(attacker, dmg);
		}
		base.set_damage(attacker, dmg);
	}

	protected override void set_die() {
		m_haveto_skill	= 0;
		m_events.Clear();
		base.set_die();
		get_game().set_die_hero(gameObject);
	}

	public void set_move(Vector3 pos) {
		m_movepos		= clamp_field(pos.x, pos.y);
		m_ordermove		= true;
		set_anim(State.Move, "walk");
	}

	/// <summary>
	/// Passive 82: the hero vanishes and stands at pos at once.
	/// </summary>
	public void set_warp(Vector3 pos) {
		Vector3	_pos	= transform.position;
		GameRuns.create_body_effect(null, "prefabs/antifar", _pos.x, _pos.y + 40, _pos.z - 1);
		m_timer_warp	= 0;
		set_move(pos);
		define.Instance.setPosition(transform, m_movepos.x, m_movepos.y, _pos.z);
		GameRuns.create_body_effect(null, "prefabs/antifar", m_movepos.x, m_movepos.y + 40, _pos.z - 1);
	}

	public void create_skillevent(GTimeEvent.EType type, float delay, Color color, float value, int targetidnr) {
		m_events.Add(new GTimeEvent(type, delay, color, value, targetidnr));
	}

	void run_skillevent(GTimeEvent ev) {
		GameObject	_target	= find_actor(m_mobs, ev.m_targetidnr);
		if ( _target == null ) return;
		if ( ev.m_type == GTimeEvent.EType.JumpBegin ) {
			// The hero leaps beside its target, and the skill strikes there.
			Vector3	_tpos	= _target.transform.position;
			define.Instance.setPosition(transform, _tpos.x + (transform.position.x < _tpos.x ? -60f : 60f), _tpos.y, transform.position.z);
			m_anim.SetMeshColor(ev.m_color);
			start_skilleffect();
		}
		else {
			_target.GetComponent<GClient>().set_damage(this, (int)ev.m_value);
		}
	}

	/// <summary>
	/// GameRuns plays a skill through the skill states: the skill's effect starts with it.
	/// </summary>
	public override void set_anim(State state, string clip) {
		base.set_anim(state, clip);
		if ( state >= State.Skill00 && state <= State.Skill02 ) {
			m_skillrun	= state - State.Skill00;
			// Skill 25 strikes when its jump lands.
			if ( m_activeskill[m_skillrun].idx != 25 ) start_skilleffect();
		}
	}

	/// <summary>
	/// One effect a skill kind, on the target (or the hero when it has none, or for healing). Its
	/// StartDamage trigger calls active_skill_afterEffect.
	/// </summary>
	void start_skilleffect() {
		aSkill		_skill	= m_activeskill[m_skillrun];
		GameObject	_body	= (_skill.kind == 2 || m_target == null) ? gameObject : m_target;
		OnceAnimation	_eff	= GameRuns.create_body_effect(_body, string.Format("prefabs/skilleft{0:00}", _skill.kind), 0, 40, -1);
		_eff.set_source(this);
	}

	/// <summary>
	/// The skill lands: get_point() times attack, as damage to the target (kind 0), to every monster within
	/// 150 pixels of the target or the hero (kind 1, leaving a burning zone), or as healing of every hero (kind 2).
	/// </summary>
	public void active_skill_afterEffect() {
		aSkill	_skill	= m_activeskill[m_skillrun];
		int		_point	= Mathf.RoundToInt(m_atk * _skill.get_point());
		if ( _skill.kind == 2 ) {
			foreach(GameObject _ob in m_armies) set_heal(_ob.GetComponent<GClient>(), _point);
		}
		else if ( _skill.kind == 0 ) {
			if ( m_target != null ) m_target.GetComponent<GClient>().set_damage(this, _point);
		}
		else {
			Vector3	_center	= (m_target != null ? m_target : gameObject).transform.position;
			foreach(GameObject _ob in m_mobs) {
				if ( define.Instance.get_distance(_center, _ob.transform.position) <= 150f )
					_ob.GetComponent<GClient>().set_damage(this, _point);
			}
			GameObject	_zone	= GameRuns.find_charobj("prefabs/damagezone");
			define.Instance.setPosition(_zone.transform, _center.x, _center.y, _center.z + 1);
			_zone.GetComponent<GDamageZone>().initialize(150f, 60f, "Mob", 0.03f);
		}
	}
}
