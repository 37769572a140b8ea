/*
 * Shakes two 2D cameras together by adding a short table of offsets to their starting positions,
 * then puts them back. initialize records both positions and starts the sequence, and the owner
 * must call updae_timer every frame until it returns true.
 */
using UnityEngine;
using EasyMotion2D;

//===================================
// CameraShake
//-----------------------------------

public class CameraShake {
	int			m_type					= 0;
	Camera2D[]	m_camera				= new Camera2D[2];
	int			m_camshake				= 0;
	float		m_timer_shake			= 0f;
	Vector3[]	m_camposition			= new Vector3[2];
	/// <summary>
	/// Type 0 offsets: eight steps, each added to both x and y. Type 1 uses the three below, with x
	/// moved by half.
	/// </summary>
	float[]		fshake0					= new float[]{ -4,  4, -3, 3, -3, 3, -3, 3 };
	float[]		fshake1					= new float[]{ -4, -1,  2 };

	void Start () {
	}

	public bool updae_timer() {
		Vector3		_camposition0	= m_camposition[0];
		Vector3		_camposition1	= m_camposition[1];
		
		if ( m_type == 0 ) {
			if( m_camshake > 0 ) {
				_camposition0.y	+= fshake0[m_camshake-1];
				_camposition1.y	+= fshake0[m_camshake-1];
				_camposition0.x	+= fshake0[m_camshake-1];
				_camposition1.x	+= fshake0[m_camshake-1];
				
				m_timer_shake	+= Time.deltaTime;
				// A step ends once more than 0.04 s has gathered; the leftover time is dropped, so
				// step length depends on frame rate.
				if( m_timer_shake > 0.04f ) {
					m_timer_shake	= 0;
					if( ++m_camshake > 8 )
						m_camshake	= 0;
				}
			}
		} else if ( m_type == 1 ) {
			if( m_camshake > 0 ) {
				_camposition0.y	+= fshake1[m_camshake-1];
				_camposition1.y	+= fshake1[m_camshake-1];
				_camposition0.x	+= fshake1[m_camshake-1] / 2;
				_camposition1.x	+= fshake1[m_camshake-1] / 2;
				
				m_timer_shake	+= Time.deltaTime;
				if( m_timer_shake > 0.04f ) {
					m_timer_shake	= 0;
					if( ++m_camshake > 3 )
						m_camshake	= 0;
				}
			}
		}
		
		// Once the sequence is done, the exact recorded positions are restored.
		if ( m_camshake <= 0 ) {
			_camposition0	= m_camposition[0];
			_camposition1	= m_camposition[1];
		}

		m_camera[0].transform.position	= _camposition0;
		m_camera[1].transform.position	= _camposition1;
		
		return m_camshake <= 0;
	}

	public void initialize(Camera2D cam1, Camera2D cam2, int type) {
		m_camera[0]			= cam1;
		m_camera[1]			= cam2;
		m_type				= type;
		m_camposition[0]	= m_camera[0].transform.position;
		m_camposition[1]	= m_camera[1].transform.position;

		m_camshake	= 1;
	}
}
