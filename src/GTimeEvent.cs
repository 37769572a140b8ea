using UnityEngine;

//===================================
// GTimeEvent
//-----------------------------------

/// <summary>
/// An event that a hero's skill or attack schedules on the hero: after the delay it acts on the monster
/// with the target id. JumpBegin leaps beside it in the colour given; Damage deals value to it.
/// </summary>
public class GTimeEvent {

	public enum EType {
		JumpBegin = 0,
		Damage
	}

	//-------------------
	public EType		m_type;
	public float		m_timer;
	public Color		m_color;
	public float		m_value;
	public int			m_targetidnr;

	public GTimeEvent(EType type, float delay, Color color, float value, int targetidnr) {
		m_type			= type;
		m_timer			= delay;
		m_color			= color;
		m_value			= value;
		m_targetidnr	= targetidnr;
	}

	/// <summary>
	/// True once the delay has run out.
	/// </summary>
	public bool update_timer(float delta) {
		m_timer		-= delta;
		return m_timer <= 0;
	}
}
