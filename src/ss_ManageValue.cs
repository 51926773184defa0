/*
 * Moves the integer m_val toward the target m_aim by one step per UpdateValue call, so a caller
 * can animate a number by calling it once per frame until IsBusy turns false. SetValue picks the
 * target and the step. When a frame manager was obtained in Awake, the step is scaled by its
 * GetUpdateFrame.
 */
using UnityEngine;

public class ss_ManageValue : MonoBehaviour {
	// デフォルトカウント
	public int		DefaultCountFrame = 60;

	protected int	m_val	= 0;
	protected int	m_aim	= 0;
	protected int	m_speed	= 0;
	
	protected ss_ManageFps		m_fps = null;

	//-------------------------------------------------------------
	void Awake() {
		m_fps = ss_uo.GetFps();
	}

	//-------------------------------------------------------------
	public bool UpdateValue() {
		if( m_val != m_aim ) {
			int update_speed = m_speed;
			if( m_fps ) {
				// The step is m_speed times GetUpdateFrame, passed through Clampi with bounds 1
				// and 10000, so a moving value advances by at least 1 per call.
				update_speed = ss_u.Clampi( (int)( m_speed * m_fps.GetUpdateFrame() ), 1, 10000 );
			}

			if( m_val < m_aim ) {
				// The upper bound m_aim makes a large step land exactly on the target instead of
				// overshooting it.
				m_val = ss_u.Clampi( m_val + update_speed, 0, m_aim );
			} else {
				// The lower bound m_aim stops a falling value at the target rather than passing
				// below it.
				m_val = ss_u.Clampi( m_val - update_speed, m_aim, m_val );
			}
			return true;
		}
		return false;
	}
	
	//-------------------------------------------------------------
	public bool IsBusy() {
		return ( m_val != m_aim );
	}

	//-------------------------------------------------------------
	public virtual void SetValue( int val ) {
		SetValue( val, 0 );
	}

	//-------------------------------------------------------------
	public virtual void SetValue( int val, int speed ) {
		if( speed >= 0 ) {
			if( speed == 0 ) {
				// Speed 0 picks a step that finishes in about DefaultCountFrame calls. From 0 to
				// 600 with 60, the step is 10 per call. With integer division, gaps under 60 give
				// 0, which is raised to 1.
				speed = Mathf.Max( ss_u.Abs( (val - m_val) / DefaultCountFrame ), 1 );
			}
			m_aim = val;
		} else {
			// A negative speed jumps straight to val with no animation, but m_speed still stores
			// the negative value.
			m_val = val;
			m_aim = val;
		}
		m_speed = speed;
	}
	
	//-------------------------------------------------------------
	public int GetValue() { return m_val; }
	public int GetAim() { return m_aim; }
	
	//-------------------------------------------------------------
	public virtual void SetSpeed( int speed ) {
		m_speed = speed;
	}

	//-------------------------------------------------------------
	public int GetSpeed() { return m_speed; }
}
