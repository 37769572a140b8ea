using UnityEngine;
using SmoothMoves;

//===================================
// GBoss
//-----------------------------------

/// <summary>
/// A boss (kinds 20-28). It calls in the monsters of the wave's battle in turn, its blows stun, its
/// health shows on the GProgressBar of its child, and its death ends the wave.
/// </summary>
public class GBoss : GMob {

	private GProgressBar		m_hpbar;

	protected override void Awake() {
		base.Awake();
		m_hpbar		= GetComponentInChildren<GProgressBar>();
		// The bar's clip is scrubbed to the health left, not played.
		m_hpbar.GetComponent<BoneAnimation>()["progress"].speed	= 0;
	}

	public override void create_enemy(int kind, int idnr, float x, float y, float hardness) {
		base.create_enemy(kind, idnr, x, y, hardness);
		m_hpbar.Progress	= 1f;
	}

	protected override void update_state() {
		if ( check_summon() ) {
			GameBasic	_game	= get_game();
			_game.create_enemy(_game.get_mobindex());
		}
		base.update_state();
	}

	protected override void attack_hit(GClient target) {
		base.attack_hit(target);
		target.set_badstatus(0.5f);
	}

	public override void set_damage(GClient attacker, int dmg) {
		base.set_damage(attacker, dmg);
		m_hpbar.Progress	= (float)m_chp / m_mhp;
	}

	protected override void set_die() {
		base.set_die();
		get_game().set_mobregen_clear();
	}

	/// <summary>
	/// The progress bar shows its health instead.
	/// </summary>
	protected override void OnGUI() {
	}
}
