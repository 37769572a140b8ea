using UnityEngine;

//===================================
// WhiteFlash
//-----------------------------------

/// <summary>
/// A white sprite over the whole screen that fades out, then goes inactive (find_charobj reuses it).
/// </summary>
public class WhiteFlash : MonoBehaviour {

	/// <summary>
	/// Slow fades in 1 s, Quick in 0.4 s.
	/// </summary>
	public enum FlashType {
		Slow = 0,
		Quick
	}

	//-------------------
	private EasyMotion2D.SpriteRenderer	m_sprite;
	private float		m_timer;
	private float		m_fadetime;

	void Awake() {
		m_sprite	= GetComponent<EasyMotion2D.SpriteRenderer>();
	}

	public void initialize(FlashType type) {
		m_fadetime		= type == FlashType.Slow ? 1f : 0.4f;
		m_timer			= m_fadetime;
		m_sprite.color.a	= 1f;
		define.Instance.setPosition(transform, 480f, -320f, -5f);
	}

	void Update() {
		if ( Time.deltaTime == 0 ) return;
		m_timer		-= Time.deltaTime;
		if ( m_timer <= 0 ) {
			m_sprite.color.a	= 0;
			gameObject.SetActive(false);
			return;
		}
		m_sprite.color.a	= m_timer / m_fadetime;
	}
}
