/*
 * Detects a flick when a touch ends. It keeps the last REACTION_FRAME positions of the touch and,
 * on the release frame, checks their total movement against REACTION_VAL; IsFlick stays true until
 * the next unpaused Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class ss_SystemInputFlick : ss_SystemInput
{
	// 反応する最小距離（正規化していない）　何pixelか
	public float REACTION_VAL = 100f;
	// 反応する最小フレーム数（ここまでのフレーム中にREACTION_VAL移動した）
	public int REACTION_FRAME = 8;

	List<Vector2> m_list_pos = new List<Vector2>();
	Vector2 m_flick_vec = Vector2.zero;
	bool m_flick = false;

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

		m_flick = false;

		CheckTouch();
		UpdateTouchPos();
		// The list still holds the window at this point; the next CheckTouch clears it through
		// Clear.
		if(m_release_flag == true)
		{
			if(Input.touchCount > 0)
			{
				Vector2 vec = GetTouchVec();
				m_dir = CheckTouchDir(vec, REACTION_VAL, ref m_dir_val);
				if(m_dir != TouchDir.NONE)
				{
					m_flick_vec = vec;
					m_flick = true;
				}
			}
			else
			{
				Vector2 vec = GetTouchVec();
				m_dir = CheckTouchDir(vec, REACTION_VAL, ref m_dir_val);
				if(m_dir != TouchDir.NONE)
				{
					m_flick_vec = vec;
					m_flick = true;
				}
			}
		}
	}

	void LateUpdate()
	{
		if(m_flick == true)
		{
			if(DebugText)
			{
				DebugText.text = "Flick " + m_dir + "  " + m_list_pos.Count + " : " + m_dir_val;
			}
		}
	}

	// Get
	public bool IsFlick()
	{
		return m_flick;
	}
	public Vector2 GetFlickVec()
	{
		return m_flick_vec;
	}

	// Reset
	public override void Reset()
	{
		base.Reset();

		m_list_pos.Clear();
		m_flick = false;
	}
	protected override void Clear()
	{
		base.Clear();
		m_list_pos.Clear();
	}

	// Update Pos
	void UpdateTouchPos()
	{
		// The newest position goes in at index 0 and the oldest drops off, so the list holds at
		// most REACTION_FRAME entries.
		if(m_touch_flag == true)
		{
			if(m_list_pos.Count >= REACTION_FRAME)
			{
				m_list_pos.RemoveAt(m_list_pos.Count-1);
			}
			m_list_pos.Insert(0, m_pos_touch);
		}
	}

	// Get TouchVec
	Vector2 GetTouchVec()
	{
		// Consecutive differences telescope to newest minus oldest: x moving from 100 to 260 gives
		// (160, 0), a RIGHT flick at rate 1. Fewer than two samples give zero and so no flick.
		if(m_list_pos.Count <= 1)
		{
			return Vector2.zero;
		}
		Vector2 vec = Vector2.zero;
		for(int ii = 0; ii < m_list_pos.Count - 1; ii++)
		{
			vec += (m_list_pos[ii] - m_list_pos[ii+1]);
		}
		return vec;
	}
}
