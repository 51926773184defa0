/*
 * Drags Target's local position with the tracked touch. With ThrowFlick, it also throws Target
 * using the ss_SystemInputFlick on the same object and the ss_MoveAttenuation on Target.
 * LateUpdate runs after every Update and starts the throw from the flick result.
 */
using UnityEngine;

public class ss_SystemInputMove : ss_SystemInput
{
	public GameObject Target		= null;
	public Vector2    MOVE_RATE		= new Vector2(0.0018f, 0.0018f);
	public bool       ThrowFlick	= false;
	public float      THROW_VALUE	= 200f;
	public int        THROW_FRAME	= 30;
	public bool       LimitCheck	= false;
	public Vector2    PosMin		= Vector2.zero; 
	public Vector2    PosMax		= Vector2.zero; 
	Vector2 m_rate = Vector2.zero;
	Vector2 m_pos_move  	 = Vector2.zero;
	ss_SystemInputFlick m_flick = null;

	ss_MoveAttenuation m_atten = null;

	void Awake()
	{
		m_flick = GetComponent<ss_SystemInputFlick>();
		// Target must be assigned before Awake; both components are looked up once here.
		m_atten = Target.GetComponent<ss_MoveAttenuation>();
	}

	void Start()
	{
		Startup();

		// Must follow Startup, because the move rate folds in the screen rate.
		ChangeMoveRate(MOVE_RATE.x, MOVE_RATE.y);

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

		CheckTouch();
		if(m_touch_flag == true)
		{
			if(ThrowFlick == true)
			{
				// Touching during a throw stops the throw and skips dragging for that frame.
				if(m_atten.IsPlay() == true)
				{
					m_atten.Stop();
					return;
				}
			}
			// Zero marks no previous drag position, so the first frame starts from the touch's
			// first position.
			if(m_pos_move == Vector2.zero)
			{
				m_pos_move  = m_pos_first;
			}

			Vector3 pos = Target.transform.localPosition;
			// The drag delta is multiplied by m_rate: at screen rate 1 and MOVE_RATE 0.0018, 100
			// px moves 0.18 units. With LimitCheck, only axes with a nonzero rate move, clamped to
			// PosMin..PosMax.
			Vector2 dif = m_pos_touch - m_pos_move;
			if(LimitCheck == true)
			{
				if(MOVE_RATE.x != 0)
				{
					pos.x = ss_u.Clamp(pos.x + dif.x * m_rate.x, PosMin.x, PosMax.x);
				}
				if(MOVE_RATE.y != 0)
				{
					pos.y = ss_u.Clamp(pos.y + dif.y * m_rate.y, PosMin.y, PosMax.y);
				}
			}
			else
			{
				pos.x = pos.x + dif.x * m_rate.x;
				pos.y = pos.y + dif.y * m_rate.y;
			}
			Target.transform.localPosition = pos;
			m_pos_move = m_pos_touch;
		}
	}

	void LateUpdate()
	{
		if(ThrowFlick == true)
		{
			if(m_flick.IsFlick() == true)
			{
				Vector2 vec = m_flick.GetFlickVec();
				// Throw distance ignores the screen rate: with the defaults, a rightward flick
				// moves the target 200 * 0.0018 = 0.36 units.
				vec.Normalize();

				Vector2 target = Target.transform.localPosition;
				if(LimitCheck == true)
				{
					if(MOVE_RATE.x != 0)
					{
						target.x = ss_u.Clamp(target.x + THROW_VALUE * vec.x * MOVE_RATE.x, PosMin.x, PosMax.x);
					}
					if(MOVE_RATE.y != 0)
					{
						target.y = ss_u.Clamp(target.y + THROW_VALUE * vec.y * MOVE_RATE.y, PosMin.y, PosMax.y);
					}
				}
				else
				{
					target.x = target.x + THROW_VALUE * vec.x * MOVE_RATE.x;
					target.y = target.y + THROW_VALUE * vec.y * MOVE_RATE.y;
				}
				m_atten.Play(target, THROW_FRAME);
			}
		}

		if(DebugText)
		{
			if(m_touch_flag == true)
			{
				DebugText.text = "Touch " + m_pos_move.ToString();
			}
		}
	}

	// Reset
	public override void Reset()
	{
		base.Reset();
		m_pos_move  = Vector2.zero;
	}
	protected override void Clear()
	{
		base.Clear();
		m_pos_move  = Vector2.zero;
	}

	// Change
	public void ChangeMoveRate(float rx, float ry)
	{
		MOVE_RATE.x = rx;
		MOVE_RATE.y = ry;
		m_rate.x = m_screen_rate.x * MOVE_RATE.x;
		m_rate.y = m_screen_rate.y * MOVE_RATE.y;
	}
}
