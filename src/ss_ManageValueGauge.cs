/*
 * Animates an integer between 0 and a maximum and reports it as a fraction to a draw delegate, as
 * a gauge. Update steps m_val toward m_aim each frame unless stopped or delayed, and FixedUpdate
 * drains the delay that SetValue starts. When the value reaches the maximum, CheckValueMax either
 * calls the max callback or, if a carry-over is pending, calls LimitOver, restarts from 0 and aims
 * at the remaining carry-over. This lets AddValueLimitOver fill the gauge several times. Clamping,
 * rates and drawing all use m_max, so Setup or SetMax comes before values move.
 */
using System;
using UnityEngine;

/// <summary>
/// ゲージ表示クラス
/// </summary>
public class ss_ManageValueGauge : ss_ManageValue {
	public delegate void FuncDrawGauge( float rate );
	private FuncDrawGauge	DrawGauge = null;

	public delegate void FuncLimitOver();
	private FuncLimitOver	LimitOver = null;

	// 移動する速度[frame]
	public int		MoveFrame = 120;
	// 何フレーム移動を遅らせるか（ディレイ中もSetValue()は構わない）
	public int		DelayFrame = 0;

	protected Action<GameObject>	m_max_callback = null;

	// ステータス
	private int		m_max		= 0;
	/// <summary>
	/// -1 means no carry-over. A value of 0 or more is carried into the next fill once the gauge
	/// reaches m_max.
	/// </summary>
	private int		m_limit_over= -1;
	private float	m_delay_frame= 0f;
	private bool	m_stop;

	public bool Stop{
		get { return m_stop; }
		set { m_stop = value; }
	}

	//-------------------------------------------------------------
	public void SetCallDrawGauge( FuncDrawGauge func ) {
		DrawGauge = func;
	}

	//-------------------------------------------------------------
	public void SetCallLimitOver( FuncLimitOver func ) {
		LimitOver = func;
	}

	//-------------------------------------------------------------
	public void SetMaxCallback( Action<GameObject> func ) {
		m_max_callback = func;
	}

	//=========================================================
	// update
	//=========================================================
	void Update() {
		if( m_stop ) {
			return;
		}

		// ディレイ
		if( m_delay_frame > 0f ) { return; }

		// 変化中
		if( m_val != m_aim ) {
			// update_speedに"/"で除算するとアップデートが各フレーム数で変わると、
			// 移動量が変わるため、このクラスでは掛け算とする
			int update_speed = ss_u.Clampi( (int)( m_speed * m_fps.GetUpdateFrame() ), 1, 10000 );
			if( m_val < m_aim ) {
				m_val = ss_u.Clampi( m_val + update_speed, 0, m_aim );
			} else {
				// The upper bound is m_max, so a value above the maximum is pulled down to it.
				m_val = ss_u.Clampi( m_val - update_speed, m_aim, m_max );
			}

			// The max check runs before drawing, so on the frame of a wrap the gauge is drawn at
			// 0.
			CheckValueMax();
			SetGauge();
		}
	}

	//-------------------------------------------------------------
	void FixedUpdate() {
		// ディレイカウンタ
		if( m_delay_frame > 0f ) {
			m_delay_frame -= m_fps.GetPassedFrame();
			if( m_delay_frame <= 0f ) {
				m_delay_frame = 0f;
			}
		}
	}

	//-------------------------------------------------------------
	void CheckValueMax() {
		if( m_val >= m_max ) {
			if( m_limit_over >= 0 ) {
				if( LimitOver != null ) {
					LimitOver();
				}
				m_val = 0;
				// Example with max 100 and carry-over 250: at 100 the gauge wraps to 0, aims at
				// 100 and keeps 150. The next wrap keeps 50. The third aims at 50 and sets the
				// carry-over to 0.
				m_aim = ss_u.Clampi( m_limit_over, 0, m_max );

				if( m_limit_over > m_max ) {
					m_limit_over -= m_max;
				} else {
					m_limit_over = 0;
				}
			} else {
				if( m_max_callback != null ) {
					m_max_callback( this.gameObject );
				}
			}
		}
	}

	//-------------------------------------------------------------
	public int GetMax() { return m_max; }
	public void SetMax( int max ) {
		m_max = max;
	}
	public int GetLimitOver() { return m_limit_over; }
	public float GetDelayFrame() { return m_delay_frame; }

	//-------------------------------------------------------------
	public void Setup( int max, int val ) {
		m_max = max;
		m_val = ss_u.Clampi( val, 0, m_max );
		m_aim = m_val;
		// The carry-over starts at 0 rather than -1. Until a SetValue changes it, reaching m_max
		// wraps to 0 instead of calling the max callback.
		m_limit_over = 0;
		SetGauge();
	}

	//-------------------------------------------------------------
	public override void SetValue( int val ) {
		// The step is the distance divided by MoveFrame, at least 1. From 0 to 600 with MoveFrame
		// 120, the step is 5 per frame. A distance of 50 gives 0, which is raised to 1.
		int diff = Mathf.Abs( m_val - ss_u.Clampi( val, 0, m_max ) );
		SetValue( val, ss_u.Clampi( diff / MoveFrame, 1, diff ) );
	}

	//-------------------------------------------------------------
	public override void SetValue( int val, int speed ) {
		SetValue( val, speed, false );
	}
	public void SetValue(int val, int speed, bool is_limit_over) {
		int aim = ss_u.Clampi(val, 0, m_max);
		// A carry-over is kept only when asked for and val reaches m_max. For example, max 100 and
		// val 250 give aim 100 and carry-over 150. Otherwise it is -1.
		int limit_over = ( is_limit_over && val >= m_max ) ? val - m_max : -1;

		// Setting the same aim and carry-over again does nothing, keeping the current speed and delay.
		if( m_aim != aim || m_limit_over != limit_over ) {
			m_aim = aim;
			m_limit_over = limit_over;
			SetSpeed(speed);
			// Speed 0 jumps and draws at once, with the delay cleared. Any other speed starts
			// moving only after DelayFrame frames.
			if (speed == 0) {
				m_val = m_aim;
				SetGauge();
				m_delay_frame = 0;
			} else {
				m_delay_frame = DelayFrame;
			}
		}
	}

	//-------------------------------------------------------------
	public void AddValueLimitOver( int val ) {
		// The difference is taken between the aim and the amount added, not the new aim. The step
		// is capped at max / MoveFrame. A carry-over still pending is added to the new total.
		int diff = Mathf.Abs( m_aim - val );
		// Example with max 100, MoveFrame 120, aim 40, no carry-over and 200 added: the target is
		// 240, so aim 100 with carry-over 140. The diff of 160 gives 160/120 = 1, and the cap is
		// Clampi(0, 1, 100) = 1, so the gauge moves 1 per frame.
		SetValue(
			m_aim+Mathf.Max( m_limit_over, 0 )+val,
			ss_u.Clampi( diff / MoveFrame, 1, ss_u.Clampi( m_max / MoveFrame, 1, m_max ) ),
			true );
	}
	
	//-----------------------------------------------------------
	//
	// 割合を指定する
	//
	//-----------------------------------------------------------
	public void SetRate( float rate ) {
		// The product is truncated toward zero: max 100 and rate 0.555 give 55.
		SetValue( (int)( m_max * rate ) );
	}
	public void SetRate( float rate, int speed ) {
		SetValue( (int)( m_max * rate ), speed );
	}
	public void SetRate( float rate, int speed, bool is_limit_over ) {
		SetValue( (int)( m_max * rate ), speed, is_limit_over );
	}
	public float GetRate() {
		// This is float division by m_max, so it returns the same fraction that SetGauge draws.
		return (float)m_val / m_max;
	}

	//-------------------------------------------------------------
	void SetGauge() {
		if( DrawGauge != null ) {
			DrawGauge( (float)m_val / m_max );
		}
	}
}
