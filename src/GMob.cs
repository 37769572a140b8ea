using UnityEngine;

//===================================
// GMob
//-----------------------------------

/// <summary>
/// A monster: MobData's row of its kind, made stronger by the wave's hardness. It walks in from where
/// GameRuns places it. Kind 17 calls in kind 18 now and then.
/// </summary>
public class GMob : GClient {

	/// <summary>
	/// Seconds between two calls for help.
	/// </summary>
	protected const float		SUMMONTIME		= 8f;

	protected float				m_timer_summon;

	public virtual void create_enemy(int kind, int idnr, float x, float y, float hardness) {
		aMob	_mob	= MobData.arrays[kind];
		m_kind			= kind;
		m_idnr			= idnr;
		m_mhp			= Mathf.RoundToInt(_mob.chp * hardness);
		m_chp			= m_mhp;
		m_atk			= Mathf.RoundToInt(_mob.atk * hardness);
		m_def			= Mathf.RoundToInt(_mob.def * hardness);
		m_speed			= _mob.speed;
		m_range			= _mob.range;
		m_target		= null;
		m_badstatus		= false;
		m_timer_attack	= 0;
		m_timer_summon	= 0;

		define.Instance.setPosition(transform, x, y, 10f);
		// Its post is the nearest point of the battlefield, which it walks to first.
		m_post			= clamp_field(x, y);
		m_anim.SetMeshColor(Color.white);
		set_anim(State.Retreat, "walk");
	}

	/// <summary>
	/// True every SUMMONTIME seconds of a running field.
	/// </summary>
	protected bool check_summon() {
		if ( GameRuns.m_timer_skillrunning > 0 ) return false;
		m_timer_summon	+= Time.deltaTime;
		if ( m_timer_summon < SUMMONTIME ) return false;
		m_timer_summon	= 0;
		return true;
	}

	protected override void update_state() {
		if ( m_kind == 17 && check_summon() ) get_game().create_enemy(18);
		base.update_state();
	}
}
