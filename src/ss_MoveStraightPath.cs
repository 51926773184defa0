/*
 * Moves the object through the points of m_path in turn using the ss_ObjectMove on the same
 * object. Each leg takes m_move_frame frames and is followed by a pause of m_interval_farme
 * frames. FixedUpdate waits until the mover is idle and the leg's time has elapsed, then starts
 * the next point: it wraps when m_loop is set and stops after the last point otherwise. Stop
 * records the elapsed wait so Restart resumes the schedule where it left off.
 */
using System.Collections.Generic; 
using UnityEngine; 

public class ss_MoveStraightPath : MonoBehaviour {
	//=== ===
	public List<Vector3> m_path = new List<Vector3>(); 
	public int m_move_frame = 120; 
	public int m_interval_farme = 30; 
	public bool m_loop = true; 
	public bool m_play_default = true; 
	
	private ss_ObjectMove m_move = null;
	private int m_path_num = 0;
	private float m_move_wait_sec = 0; 
	private float m_move_wait_time = 0; 
	private float m_move_stop_sec = 0; 
	private bool m_play = false; 
	 
	//=== ===
	private void Awake() { 
		m_move = gameObject.GetComponent<ss_ObjectMove>(); 
	} 
	private void Start() { 
		if ( m_play_default ) Play(); 
	} 
	private void FixedUpdate() { 
		if ( !m_play ) return; 
		if ( m_move.IsBusy() ) return; 
		float dif = Time.realtimeSinceStartup - m_move_wait_time; 
		if ( dif >= m_move_wait_sec ) { 
			if ( !m_loop ) {
				if ( m_path_num + 1 >= m_path.Count ) { 
					m_move_wait_sec = 0; 
					Stop(); 
					return;
				}
			}
			// The overshoot is passed negated so it shortens the next wait and the schedule keeps
			// pace with real time.
			StartPath( ss_u.Repeat( m_path_num + 1, 0, m_path.Count - 1 ), -(dif - m_move_wait_sec) ); 
		} 
	} 

	public void Play () { 
		StartPath( 0, 0 ); 
		m_play = true; 
	} 
	public void Stop () { 
		m_play = false; 
		m_move.Stop(); 
		if ( m_move_wait_sec > 0 ) { 
			m_move_stop_sec = Time.realtimeSinceStartup - m_move_wait_time; 
		} else { 
			m_move_stop_sec = 0; 
		} 
	} 
	public void Restart () { 
		// Restart does nothing unless Stop recorded elapsed wait time.
		if ( m_move_stop_sec > 0 ) { 
			m_move_wait_time = Time.realtimeSinceStartup - m_move_stop_sec; 
			m_move_stop_sec = 0; 
			m_play = true; 
			m_move.Restart(); 
		} 
	} 
	private void StartPath ( int path, float sec_rev ) { 
		// An index outside the list starts nothing, so an empty path never moves.
		if ( path < m_path.Count ) { 
			m_move.Move( m_path[path], m_move_frame ); 
			m_path_num = path; 
			m_move_wait_time = Time.realtimeSinceStartup; 
			// Seconds at 60 frames per second: 120 plus 30 frames gives 2.5 s, minus any
			// overshoot.
			m_move_wait_sec = m_move_frame / 60.0f + m_interval_farme / 60.0f + sec_rev; 
		} 
	} 
	public bool IsBusy () { 
		return m_play || m_move.IsBusy(); 
	} 
	public bool IsPlay () { 
		return m_play; 
	} 
} 
