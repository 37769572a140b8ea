/*
 * Area damage effect. Once initialize starts its animation, it damages every army or mob inside a
 * rectangle around it each second. It hides itself after the animation sends its EndAnimation
 * trigger.
 */
using UnityEngine;
using SmoothMoves;

//===================================
// GDamageZone
//-----------------------------------

public class GDamageZone : MonoBehaviour {
	//-------------------
	private BoneAnimation	m_anim;
	
	//-------------------
    private int				m_life		= 1;
	private Vector2			m_radius	= new Vector2(0, 0);
	private string			m_target_tag;
	private float			m_damagePerSec;
	private float			m_timer_damage;
	
	void Start () {
		m_anim	= GetComponent<BoneAnimation>();
		m_anim.RegisterUserTriggerDelegate(userTriggerEvent);
	}
	
	public void initialize(float radiusx, float radiusy, string targetTag, float damagePersec) {
		m_life				= 0;
		m_radius.Set(radiusx, radiusy);
		m_target_tag		= targetTag;
		m_damagePerSec		= damagePersec;
		if ( m_anim != null )
		{
			m_anim.Stop();
			m_anim.Play(0);
			m_anim.updateColors		= true;
		}
	}

	void Update () {
		// With time stopped, the damage timer and the hide check both wait.
		if ( Time.deltaTime == 0 ) return;
		
		m_timer_damage	+= Time.deltaTime;
		if( m_timer_damage >= 1f ) {
			m_timer_damage	= 0;
			
			GameObject[]	_targets	= (m_target_tag == "Army") ? GClient.m_armies : GClient.m_mobs;
			foreach(GameObject _obj in _targets)
			{
				float	_dist_x	= Mathf.Abs (this.gameObject.transform.position.x - _obj.transform.position.x);
				float	_dist_y	= Mathf.Abs (this.gameObject.transform.position.y - _obj.transform.position.y);

				// Both axis distances must be under the radii, so the area is a rectangle.
				if ( _dist_x < m_radius.x && _dist_y < m_radius.y )
				{
					GClient		_client	= _obj.GetComponent<GClient>();
					// Example: m_def 5, m_mhp 200 and rate 0.02 give 5 + 4 = 9, which is raised to
					// the floor of 10.
					int			_d_hp = _client.m_def + Mathf.RoundToInt(_client.m_mhp * m_damagePerSec);
					if ( _d_hp < 10 ) _d_hp = 10;
					
					_client.set_damage(null, _d_hp);
				}
			}
		}
		
		// Hiding comes after the damage pass, so the last frame can still hit.
		if ( m_life < 0 )
		{
			gameObject.SetActive(false);
		}
	}
	
	void EndAnimation() {
		m_life	= -1;
	}
	
	public void userTriggerEvent(UserTriggerEvent evt)
	{
		if ( evt.tag == "EndAnimation" )
		{
			EndAnimation();
		}
	}
}
