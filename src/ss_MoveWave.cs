/*
 * Moves the object along a sine wave. Each physics step advances a phase angle by the frames
 * passed times MoveSpeed, sets y to the starting y plus the sine of the phase times WaveSize.y,
 * and advances x so that 180 degrees of phase covers WaveSize.x. Play, Stop and Restart only
 * switch the step on or off.
 */
using UnityEngine; 

public class ss_MoveWave : MonoBehaviour {
	public float MoveSpeed = 1.0f; 
	public Vector2 WaveSize = new Vector2( 4, 2 ); 
	public bool PlayStart = false;
	private Vector3 m_first_pos = Vector3.zero;
	private float m_wave_degree = 0; 
	private bool m_play = false; 

	private ss_ManageFps m_fps = null;
	//=== ===
	private void Awake() { 
		m_fps = ss_uo.GetFps(); 
	} 
	private void Start() { 
		m_first_pos = transform.localPosition; 
		if ( PlayStart ) Play(); 
	} 
	private void FixedUpdate() { 
		if ( !m_play ) return; 
		UpdateMove(); 
	} 
	public void Play () { 
		Play( false ); 
	} 
	public void Play ( bool reset ) { 
		if ( reset ) m_wave_degree = 0; 
		m_play = true; 
	} 
	public void Stop () { 
		m_play = false; 
	} 
	public void Restart () { 
		m_play = true; 
	} 
	public bool IsPlay () { 
		return m_play; 
	} 
	private void UpdateMove () { 
		Vector3 acc = transform.localPosition; 
		float df = m_fps.GetPassedFrame(); 
		var deg = m_wave_degree + df * MoveSpeed; 
		// Wraps once, keeping the phase in 0 to 360 while a single step adds less than 360.
		if ( deg >= 360 ) deg -= 360; 

		acc.y = m_first_pos.y + Mathf.Sin( deg * Mathf.Deg2Rad ) * WaveSize.y; 
		// WaveSize.x 4 with 2 degrees this step gives 4/180*2, about 0.044 units along x.
		acc.x = acc.x + WaveSize.x / 180 * ( df * MoveSpeed ); 

		transform.localPosition = acc; 
		m_wave_degree = deg; 
	} 
} 
