/*
 * Reports pinches from the spacing of the first two touches or, with MouseRightDragEnable, from
 * the right mouse button. UpdatePinch keeps a baseline and flags a pinch once the value moves
 * REACTION_DISTANCE away from it.
 */
using UnityEngine;

public class ss_SystemInputPinch : ss_SystemInput
{
	public bool MouseRightDragEnable	= true;
	public float REACTION_DISTANCE		= 300f;

	float m_distance					= 0f;
	float m_pinch_val					= 0f;
	bool m_pinch_in  					= false;
	bool m_pinch_out 					= false;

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

		m_pinch_in  = false;
		m_pinch_out = false;
		CheckTouch();
		UpdatePinch();
	}

	void LateUpdate()
	{
		if(DebugText)
		{
			if(m_pinch_in == true)
			{
				DebugText.text = "Pinch IN : " + m_pinch_val;
			}
			else if(m_pinch_out == true)
			{
				DebugText.text = "Pinch OUT : " + m_pinch_val;
			}
		}
	}

	// IsPinchIn
	public bool IsPinchIn()
	{
		return m_pinch_in;
	}
	// IsPinchOut
	public bool IsPinchOut()
	{
		return m_pinch_out;
	}
	// GetPinchValue
	public float GetPinchValue()
	{
		return m_pinch_val;
	}

	// Reset
	public override void Reset()
	{
		base.Reset();
		m_distance = 0f;
		m_pinch_in  = false;
		m_pinch_out = false;
	}

	// private
	void UpdatePinch()
	{
		float val = 0f;
		if(Input.touchCount >= 2)
		{
			Touch touch0 = Input.touches[0];
			Touch touch1 = Input.touches[1];
			val = Vector2.Distance(touch0.position, touch1.position);
		}
		else if(MouseRightDragEnable == true)
		{
			if(Input.GetMouseButton(1) == true)
			{
				// Mouse mode uses the squared length of the mouse position from the screen origin,
				// scaled by 0.05.
				val = Input.mousePosition.sqrMagnitude * 0.05f;
			}
		}
		if(val != 0f)
		{
			// The first nonzero value becomes the baseline; losing input or firing a pinch clears
			// it, so a fresh baseline starts next frame.
			if(m_distance == 0f)
			{
				m_distance = val;
			}
			else
			{
				float dif = m_distance - val;
				// A shrinking value sets m_pinch_out: baseline 500 and current 180 give 320.
				// Growth by the same amount sets m_pinch_in with -320.
				if(dif >= REACTION_DISTANCE)
				{
					m_pinch_out = true;
					m_distance  = 0f;
					m_pinch_val = dif;
				}
				else if(dif <= -REACTION_DISTANCE)
				{
					m_pinch_in = true;
					m_distance = 0f;
					m_pinch_val = dif;
				}
			}
		}
		else
		{
			m_distance = 0f;
		}
	}
}
