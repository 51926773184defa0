/*
 * Tweens this object's local position in a straight line to an aim over a set number of frames.
 * Each physics step moves it by a fixed per-frame speed times the frames ss_ManageFps reports as
 * passed, and the last step lands exactly on the aim. The local position taken at Start is the
 * default that MoveReturn and Reset go back to.
 */
using UnityEngine; 

public class ss_ObjectMove : MonoBehaviour {
	public const int DEFAULT_FRAME = 15; 

	/// <summary>
	/// Stays zero until Start runs, so MoveReturn or Reset before Start goes to the origin.
	/// </summary>
	private Vector3 m_default = new Vector3( 0, 0, 0 ); 
	private Vector3 m_aim = new Vector3( 0, 0, 0 ); 
	private Vector3 m_speed = new Vector3( 0, 0, 0 ); 
	private float m_frame = 0; 
	private float m_frame_aim = 0; 
	private bool m_play = false; 

	private ss_ManageFps m_fps = null;
	//=== ===
	private void Awake() { 
		m_fps = ss_uo.GetFps(); 
	} 
	private void Start() { 
		m_default = transform.localPosition; 
	} 
	private void FixedUpdate() { 
		if ( m_play ) { 
			if ( m_frame < m_frame_aim ) { 
				float fm = m_fps.GetPassedFrame(); 
				m_frame += fm; 
				// Landing on m_aim discards any rounding left by the accumulated speed steps.
				if ( m_frame >= m_frame_aim ) { 
					transform.localPosition = m_aim; 
					m_play = false; 
				} else { 
					transform.localPosition += m_speed * fm; 
				} 
			} 
		} 
	} 
	//=== ===
	public bool IsBusy () { 
		// Based on frame counts, not m_play, so a move paused by Stop still counts as busy until
		// it ends or Reset clears it.
		return m_frame < m_frame_aim; 
	} 
	//=== ===
	public void Reset () { 
		transform.localPosition = m_default; 
		m_frame = 0; 
		m_frame_aim = 0; 
	} 
	public void Move ( Vector2 aim ) { 
		Move( aim, DEFAULT_FRAME ); 
	} 
	public void Move ( Vector2 aim, int frame ) { 
		// The 2D overloads keep the default z, not the current z.
		Vector3 v3 = m_default; 
		v3.x = aim.x; 
		v3.y = aim.y; 
		Move( v3, frame ); 
	} 

	public void Move ( Vector3 aim ) { 
		Move( aim, DEFAULT_FRAME ); 
	} 
	public void Move ( Vector3 aim, int frame ) { 
		// Per-frame speed: moving x from 0 to 6 over 120 frames gives 0.05 per frame.
		m_speed.x = ( aim.x - transform.localPosition.x ) / frame; 
		m_speed.y = ( aim.y - transform.localPosition.y ) / frame; 
		m_speed.z = ( aim.z - transform.localPosition.z ) / frame; 
		// A move that is too small, or one of no frames, is done at once instead of being played out.
		if ( frame > 0 && ( aim - transform.localPosition ).sqrMagnitude >= 0.0001f ) { 
			m_frame_aim = frame; 
			m_aim = aim; 
			m_frame = 0; 
			m_play = true; 
		} else { 
			transform.localPosition = aim; 
			m_frame_aim = 0; 
			m_frame = 0; 
			m_play = false; 
		} 
	} 

	public void MoveReturn () { 
		MoveReturn( DEFAULT_FRAME ); 
	} 
	public void MoveReturn ( int frame ) { 
		Move( m_default, frame ); 
	} 

	//=== ===

	public Vector3 GetSpeed () { 
		return m_speed; 
	} 

	public void SetDefaultPos () { 
		SetDefaultPos( transform.localPosition ); 
	} 
	public void SetDefaultPos ( Vector3 pos ) { 
		m_default = pos; 
	} 
	public Vector3 GetDefaultPos () { 
		return m_default; 
	} 

	public void Stop () { 
		m_play = false; 
	} 
	public void Restart () { 
		m_play = true; 
	} 
} 
