/*
 * Classifies each release by how many frames the touch lasted, as a tap, double tap or long tap;
 * each flag holds until the next unpaused Update.
 */
using UnityEngine;

public class ss_SystemInputTap : ss_SystemInput
{
	public int REACTION_FRAME     = 4;
	public int TAP_FRAME          = 20;
	public int DOUBLE_TAP_FRAME   = 20;
	public int LONG_TAP_FRAME     = 30;

	int m_tap_frame				= 0;
	bool m_tap					= false;
	bool m_tap_double			= false;
	bool m_tap_long				= false;

	void Start()
	{
		Startup();

		if(DebugText)
		{
			DebugText.text = "";
		}
	}

	void Update()
	{
		if(CheckPause() == true)
		{
			return;
		}

		m_tap        = false;
		m_tap_double = false;
		m_tap_long	 = false;

		CheckTouch();
		if(m_release_flag == true)
		{
			// Touches shorter than REACTION_FRAME are ignored. With the defaults, 4-20 frames is a
			// tap, 30 or more is a long tap, and 21-29 frames gives nothing.
			if(m_touch_frame >= REACTION_FRAME)
			{
				// A qualifying release while the double-tap window is open counts as double,
				// whatever its length, and closes the window.
				if(m_tap_frame > 0)
				{
					m_tap_double = true;	// ダブル前提で連打判定にはいった
					m_tap_frame  = 0;		// 抜けた瞬間に戻す
				}
				else if(m_touch_frame <= TAP_FRAME)
				{
					m_tap        = true;	// Tap
					m_tap_frame  = DOUBLE_TAP_FRAME;	// ダブル前提で連打判定に入る
				}
				else if(m_touch_frame >= LONG_TAP_FRAME)
				{
					m_tap_long   = true;	// Long Tap
				}
			}
		}
		// The window opened by a tap is decremented in the same Update, so 20 leaves 19 more
		// updates for the second release.
		if(m_tap_frame > 0)
		{
			m_tap_frame--;		// 前提を崩してカウントダウン
		}
	}

	void LateUpdate()
	{
		if(DebugText)
		{
			if(m_tap_double == true)
			{
				DebugText.text = "Double Tap " + m_pos_release.ToString();
			}
			else if(m_tap == true)
			{
				DebugText.text = "Tap " + m_pos_release.ToString();
			}
			else if(m_tap_long == true)
			{
				DebugText.text = "Long Tap " + m_pos_release.ToString();
			}
		}
	}

	public bool IsTap()
	{
		return m_tap;
	}
	public bool IsDoubleTap()
	{
		return m_tap_double;
	}
	public bool IsLongTap()
	{
		return m_tap_long;
	}

	// Reset
	public override void Reset()
	{
		base.Reset();
		m_tap_frame = 0;
		m_tap		= false;
		m_tap_double= false;
		m_tap_long 	= false;
	}
}
