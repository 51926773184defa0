/*
 * Drives the ss_ObjectMove on the same object between its default position and m_aim_pos, with a
 * wait between legs, starting from Start, StartMove or a collision. FixedUpdate acts only when the
 * mover is idle and the wait measured from m_move_wait_time has passed. It then starts the outward
 * leg, or the return leg unless m_no_return is set. It repeats only while m_loop is set, and a
 * positive m_move_restart_count caps the number of legs started. LateUpdate carries a touching
 * object along by the mover's speed.
 */
using UnityEngine; 

public class ss_MoveStraight : MonoBehaviour {
	//=== ===
	public Vector3 m_aim_pos = new Vector3(0, 0, 0); 
	public int m_move_frame = 120; 
	public int m_move_restart_count = 0; 
	public float m_return_wait = 3;
	public bool m_play_start = true; 
	public bool m_loop = false; 
	public bool m_no_return = false; 
	public bool m_collision_use = true; 
	 
	private ss_ObjectMove m_move = null; 
	private GameObject m_target = null; 
	private float m_move_wait_sec = 0; 
	private float m_move_wait_time = 0; 
	private int m_move_count = 0; 
	private bool m_move_enter = false; 
	private bool m_play = false; 
	//=== ===
	private void Awake() { 
		m_move = gameObject.GetComponent<ss_ObjectMove>(); 
	} 
	private void Start() { 
		if ( m_play_start ) StartMove(); 
	} 
	private void Update() { 
	} 
	private void FixedUpdate() { 
		if ( !m_play ) return; 
		// A nonzero m_move_wait_time means a wait is armed; StartMove and a collision set it to
		// the current real time.
		if ( m_move_wait_time != 0 ) { 
			if ( m_move.IsBusy() ) return; 
			// Real time since startup is not scaled by Time.timeScale, so these waits ignore slow
			// motion or pause.
			float dif = Time.realtimeSinceStartup - m_move_wait_time; 
			if ( dif >= m_move_wait_sec ) { 
				if ( m_move_restart_count > 0 ) { 
					if ( m_move_count > 0 ) { 
						m_move_count --; 
					} else { 
						m_play = false; 
						return; 
					} 
				} 
				bool wait_update = false; 
				if ( m_move_enter ) {
					// With both flags set, the object snaps back to its default position and heads
					// out again; with m_no_return alone, wait_update stays false and play ends at
					// the aim.
					if ( m_no_return && m_loop ) { 
						m_move.Reset(); 
						m_move.Move( m_aim_pos, m_move_frame ); 
					} else if ( !m_no_return ) { 
						m_move.MoveReturn( m_move_frame ); 
						m_move_enter = false; 
					} 
					wait_update = m_loop;
				} else { 
					m_move.Move( m_aim_pos, m_move_frame ); 
					m_move_enter = true;
					wait_update = true; 
				} 
				if ( wait_update ) { 
					// Carries the overshoot into the next wait: a 3 s wait noticed at 3.02 s sets
					// the new base to now minus 0.02, so timing does not drift.
					m_move_wait_time = Time.realtimeSinceStartup - (dif - m_move_wait_sec); 
					// Assumes 60 frames per second: a leg of 120 frames plus m_return_wait 3 gives
					// a 5 s wait before the next leg.
					m_move_wait_sec = m_return_wait + m_move_frame / 60.0f; 
				} else { 
					m_play = false; 
				} 
			} 
		} 
	} 
	private void LateUpdate () { 
		if ( !m_play ) return; 
		// Adds the mover's speed vector to the touching object each frame while a leg runs, so the
		// object rides along.
		if ( m_target && m_move.IsBusy() ) { 
			m_target.transform.localPosition += m_move.GetSpeed(); 
		} 
	} 
	private void OnCollisionEnter ( Collision info ) { 
		if ( !m_collision_use ) return; 
		// Resting at the start, a collision arms a one-second wait before the outward leg; once
		// out, it only records the touching object.
		if ( !m_move_enter ) {
			if ( !m_move.IsBusy() ) {
				m_move_wait_sec = 1; 
				m_move_wait_time = Time.realtimeSinceStartup; 
				m_play = true; 

				m_target = info.gameObject; 
			}
		} else { 
			m_target = info.gameObject; 
		} 
	} 
	private void OnCollisionExit ( Collision info ) { 
		if ( !m_collision_use ) return; 
		m_target = null; 
	} 

	public void StartMove () { 
		StartMove( false ); 
	} 
	/// <summary>
	/// Zero wait lets the first leg start on the next FixedUpdate once the mover is idle; pos_reset
	/// also marks the next leg as outward.
	/// </summary>
	public void StartMove ( bool pos_reset ) { 
		if ( pos_reset ) { 
			ResetPos(); 
			m_move_enter = false; 
		} 
		m_play = true; 
		m_move_wait_sec = 0; 
		m_move_wait_time = Time.realtimeSinceStartup; 
		m_move_count = m_move_restart_count; 
	} 
	public bool IsMoving () { 
		if ( m_move ) return m_move.IsBusy(); 
		return false; 
	} 
	public bool IsPlay () { 
		return m_play; 
	} 
	public bool IsBusy () { 
		return IsMoving() || IsPlay(); 
	} 
	public bool IsMoveReturn () { 
		// True while busy and the last leg started was a return, or no leg has started.
		if ( IsBusy() ) return !m_move_enter; 
		return false; 
	} 

	public void ResetPos () { 
		m_move.Reset(); 
	} 
	public void Stop () { 
		m_play = false; 
		m_move.Stop(); 
	} 
	public void Restart () { 
		m_play = true; 
		m_move.Restart(); 
	} 
} 
