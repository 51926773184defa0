/*
 * Moves Target's local position to a goal over a given number of frames, slowing toward the end.
 * Play splits the move into ANGLE_MAX equal steps. FixedUpdate walks through them using the frame
 * manager's passed frames, weighting each step's velocity by the cosine of the step index in
 * degrees, and snaps to the goal after the last step. Stop pauses and Restart resumes while steps
 * remain.
 */
using UnityEngine;

/// <summary>
/// 座標を指定した分だけ移動。アタッチされたオブジェクトのローカルに対して移動
/// 移動量を減衰する（徐々に止まる）
/// </summary>
public class ss_MoveAttenuation : MonoBehaviour {
	/// <summary>
	/// TOTAL_COS90 is the sum of cos 0° to cos 89°, the weights of the ANGLE_MAX steps.
	/// </summary>
	const float	TOTAL_COS90 = 57.79434f;
	const int	ANGLE_MAX = 90;

	// 移動するオブジェクト
	public Transform	Target = null;
	
	/// <summary>
	/// Equal to ANGLE_MAX / TOTAL_COS90 (90 / 57.79434 ≈ 1.557246). The cosine-weighted steps then
	/// add up to exactly the distance divided by frame, times frame.
	/// </summary>
	private float SPEED_RATE = 1.557246f;
	
	private Vector3	m_aim = new Vector3( 0f, 0f, 0f );
	private Vector3	m_speed = new Vector3( 0f, 0f, 0f );
	private float	m_frame = 0f;
	private float	m_step = 0f;
	private int	m_angle = 0;
	private bool	m_play = false;

	private ss_ManageFps m_fps = null;

	//-------------------------------------------------------------
	void Awake() {
		m_fps = ss_uo.GetFps();
	}

	//-------------------------------------------------------------
	void Start () {
		if( Target == null ) {
			Target = transform;
		}
	}

	//-------------------------------------------------------------
	void FixedUpdate () {
		if( !m_play ) { return; }

		float psd = m_fps.GetPassedFrame();
		if( psd > 0f ) {
			Vector3 pos = Target.localPosition;
			while( psd > 0f ) {
				// A tick longer than the rest of the current step is split, so each part uses its
				// own step's cosine. With frame 90, each step lasts 1 frame.
				float pass = ss_u.Clamp( psd, 0f, m_frame );
				{
					float	rate       = Mathf.Cos( Mathf.Deg2Rad * m_angle );
					pos += m_speed * rate * pass;
				}
				m_frame -= pass;
				if( m_frame <= 0f ) {
					m_angle++;
					if( m_angle >= ANGLE_MAX ) {
						// Snapping to m_aim removes any drift left by the float sums.
						pos = m_aim;
						Stop();
						break;
					}
					m_frame = m_step;
				}
				psd -= pass;
			}
			Target.localPosition = pos;
		}
	}

	//-------------------------------------------------------------
	void LateUpdate () {
	}
	
	//-------------------------------------------------------------
	public bool IsPlay() { return m_play; }
	public float GetFrame() { return m_step * m_angle + m_frame; }
	/// <summary>
	/// Frames left are the whole remaining steps plus the rest of the current one.
	/// </summary>
	public float GetFrameRest() { return m_step * ( ANGLE_MAX - m_angle - 1 ) + m_frame; }
	public void Play( Vector2 aim, int frame ) {
		// The 2D form keeps the current z of Target.
		Play( new Vector3( aim.x, aim.y, Target.localPosition.z ), frame );
	}
	public void Play( Vector3 aim, int frame ) {
		Vector3 cur = Target.localPosition;

		Vector3 spd = ( aim - cur ) / frame;
		m_speed = spd * SPEED_RATE;
		m_aim = aim;
		// With frame 60, each of the 90 steps lasts 60/90 of a frame.
		m_step = (float)frame / ANGLE_MAX;
		m_frame = m_step;
		m_angle = 0;
		m_play = true;
	}
	public void Stop() {
		m_play = false;
	}
	public void Restart() {
		if( m_angle < ANGLE_MAX ) {
			m_play = true;
		}
	}
}
