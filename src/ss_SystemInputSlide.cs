/*
 * Reports slides while a touch is held: every REACTION_FRAME frames it measures movement from an
 * anchor and counts how many REACTION_VAL steps were covered.
 */
using UnityEngine;

public class ss_SystemInputSlide : ss_SystemInput
{
	// 反応する最小距離（正規化していない）　何pixelか
	public float REACTION_VAL = 100f;
	// 反応する最小フレーム数（ここまでのフレーム中にREACTION_VAL移動した）
	public int REACTION_FRAME = 10;

	int m_slide_count			= 0;
	Vector2 m_pos_slide			= Vector2.zero;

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

		m_slide_count = 0;

		CheckTouch();
		if(m_touch_flag == true)
		{
			if(m_touch_frame >= REACTION_FRAME)
			{
				// Zero marks no anchor yet, so the touch's first position starts it.
				if(m_pos_slide == Vector2.zero)
				{
					m_pos_slide = m_pos_first;
				}
				m_dir = CheckTouchDir(m_pos_touch - m_pos_slide, REACTION_VAL, ref m_dir_val);
				if(m_dir != TouchDir.NONE)
				{
					// 250 scaled px with REACTION_VAL 100 gives 2. The anchor then moves and the
					// frame count restarts, so the next slide waits REACTION_FRAME frames again.
					m_slide_count = (int)(m_dir_val / REACTION_VAL);
					m_pos_slide = m_pos_touch;
					m_touch_frame = 0;
				}
			}
		}
	}

	void LateUpdate()
	{
		if(DebugText)
		{
			if(IsSlide() == true)
			{
				DebugText.text = "Slide " + m_dir + " : " + m_dir_val + " : " + m_slide_count;
			}
		}
	}

	// Slide On?
	public bool IsSlide()
	{
		return (m_slide_count > 0);
	}

	// Slide Count
	public int GetSlideCount()
	{
		return m_slide_count;
	}

	// Reset
	public override void Reset()
	{
		base.Reset();

		m_slide_count = 0;
		m_pos_slide = Vector2.zero;
	}
	protected override void Clear()
	{
		base.Clear();
		m_pos_slide = Vector2.zero;
	}
}
