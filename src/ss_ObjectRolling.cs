/*
 * Spins the object by m_rotate degrees per frame, scaled by the frames ss_ManageFps reports as
 * passed. It spins without end, or for m_play_frame frames when that is positive. It also keeps
 * m_rough_degree, one 0 to 360 angle on the first axis whose step this frame is nonzero. Callers
 * read it through GetRoughDegree and CheckRoughDegreeArrive.
 */
using UnityEngine; 

public class ss_ObjectRolling : MonoBehaviour {
	//=== ===
	public Vector3 m_rotate = Vector3.zero; 
	public bool m_play_default = true; 
	public float m_play_frame = 0; 

	private ss_ManageFps m_fps = null;
	private bool m_play = false; 
	private float m_rough_degree = 0; 

	private float m_default_frame = 0; 
	//=== ===
	private void Awake() { 
		m_fps = ss_uo.GetFps(); 
		// Kept so Play() and Restart can reuse the inspector frame count after m_play_frame is
		// counted down.
		m_default_frame = m_play_frame; 
	} 
	private void Start() { 
		Vector3 euler = transform.localRotation.eulerAngles; 
		// Seeds the angle from the first axis whose Euler value in hundredths is not a multiple of
		// 90: x 30 gives 3000 % 90 = 30, so it starts at -30, wrapped to 330.
		if ( (int)( euler.x * 100 ) % 90 != 0  ) {
			m_rough_degree = -euler.x; 
		} else if ( (int)( euler.y * 100 ) % 90 != 0 ) {
			m_rough_degree = -euler.y; 
		} else if ( (int)( euler.z * 100 ) % 90 != 0 ) {
			m_rough_degree = -euler.z; 
		} 
		FixableRoughDegree(); 
		if ( m_play_default ) Play( m_default_frame ); 
	} 
	private void FixedUpdate() { 
		if ( !m_play ) return; 
		// A zero rotation vector stops play at once.
		if ( m_rotate.sqrMagnitude == 0 ) {
			Stop(); 
			return; 
		} 

		float df = m_fps.GetPassedFrame(); 
		bool stop_flag = false; 

		if ( m_play_frame > 0 ) {
			// Limits the last step to the frames left: with 2 frames passed and 0.5 left, only 0.5
			// frames' worth is turned.
			df = ss_u.Clamp( df, 0, m_play_frame ); 
			m_play_frame -= df; 
			if ( m_play_frame <= 0 ) { 
				stop_flag = true; 
			} 
		} 
		Vector3 rot = m_rotate * df; 
		transform.Rotate( rot ); 

		if (rot.x != 0) {
			m_rough_degree += rot.x; 
		} else if (rot.y != 0) {
			m_rough_degree += rot.y; 
		} else if (rot.z != 0) {
			m_rough_degree += rot.z; 
		} 
		FixableRoughDegree(); 

		if ( stop_flag ) Stop(); 
	} 
	public bool IsPlay () { 
		return m_play; 
	} 

	public void Play () { 
		Play( m_default_frame ); 
	} 
	public void Play ( float play_frame ) { 
		m_play = true; 
		m_play_frame = play_frame; 
	} 
	public void Stop () { 
		m_play = false; 
	} 
	public void Restart () { 
		// Resumes only if frames remain or the default is unlimited (0).
		if ( m_play_frame > 0 || m_default_frame == 0 ) { 
			m_play = true; 
		} 
	} 
	public float GetRoughDegree () { 
		return m_rough_degree; 
	} 
	public bool CheckRoughDegreeArrive ( float angle, float speed ) { 
		angle = FixableDegree( angle ); 
		// A positive speed means a rising angle, so arrival is reaching or passing the angle;
		// otherwise falling to or below it.
		if ( speed > 0 ) return m_rough_degree >= angle; 
		return m_rough_degree <= angle; 
	} 

	public void ClearRotate () { 
		transform.localEulerAngles = Vector3.zero; 
		m_rough_degree = 0; 
	} 

	void FixableRoughDegree () { 
		m_rough_degree = FixableDegree( m_rough_degree ); 
	} 
	public static float FixableDegree ( float deg ) { 
		// Wraps by one turn only, so inputs are expected within -360 to 720.
		if ( deg >= 360 ) { 
			deg -= 360; 
		} else if ( deg < 0 ) { 
			deg += 360; 
		} 
		return deg; 
	} 
} 
