/*
 * Shared touch and left-mouse tracking for the input components derived from this class. Startup
 * must run first: it converts Area to pixels and sets the screen rate. Each Update then calls
 * CheckTouch once; it follows one finger through GetTouchPos and keeps the first, current and
 * release positions. CheckTouchDir reduces a movement to one of four directions.
 */
using UnityEngine;

public class ss_SystemInput : MonoBehaviour
{
	public Vector2 BaseScreenSize = new Vector2(640f, 1136f);
	public bool PauseCheck = true;

	public bool AreaCheck = false;
	public Rect Area = new Rect(0f, 0f, 1f, 1f);

	public enum Rotation {
		DEG_0,
		DEG_90,
		DEG_180,
		DEG_270,
	};
	public Rotation DirRotation = Rotation.DEG_0;
	public float IgnoreDistanceRate = 0f;
	public TextMesh DebugText = null;

	protected Vector2 m_screen_rate  = new Vector2(1f, 1f);
	protected Vector2 m_pos_touch	= Vector2.zero;
	protected Vector2 m_pos_first	= Vector2.zero;
	protected Vector2 m_pos_release	= Vector2.zero;
	public enum TouchDir {
		NONE,
		LEFT,
		RIGHT,
		UP,
		DOWN,
	};
	protected TouchDir m_dir		= TouchDir.NONE;
	protected float m_dir_val		= 0f;
	protected float m_ignore_dist	= 0f;

	protected int m_touch_frame		= 0;
	protected int m_finger_id		= 0;
	protected Touch	m_touch			= new Touch();
	protected bool m_touch_flag		= false;
	protected bool m_release_flag	= false;

	// Startup
	protected void Startup()
	{
		// Area holds 0-1 fractions until this call and screen pixels afterwards, so this
		// conversion must run only once.
		SetArea(Area);

		// 基準とするスクリーンサイズによる補正
		float sizew = Screen.width;
		float sizeh = Screen.height;
		// The rate maps screen pixels to BaseScreenSize pixels: on a 1280x2272 screen both axes
		// get 0.5, so a 200 px swipe counts as 100.
		m_screen_rate.x = BaseScreenSize.x / sizew;
		m_screen_rate.y = BaseScreenSize.y / sizeh;
		ss_u.PRINT(gameObject.name + " screen rate : " + m_screen_rate.ToString());

		// The ignore distance is a fraction of screen width: 0.1 on a 1080-wide screen gives 108
		// px, and zero turns the check off.
		m_ignore_dist = IgnoreDistanceRate * sizew;

		if(DebugText)
		{
			DebugText.text = "";
		}
	}
	// Area
	public void SetArea(Rect rect)	// input 0.0f - 1.0f
	{
		float sizew = Screen.width;
		float sizeh = Screen.height;
		float left   = ss_u.Clamp(rect.x * sizew, 0f, sizew);
		float top    = ss_u.Clamp(rect.y * sizeh, 0f, sizeh);
		float width  = ss_u.Clamp(rect.width * sizew, 0f, sizew);
		float height = ss_u.Clamp(rect.height * sizeh, 0f, sizeh);

		Area.Set(left, top, width, height);
	}

	public bool IsTouch()
	{
		return m_touch_flag;
	}
	public bool IsRelease()
	{
		return m_release_flag;
	}
	public Vector2 GetTouchPos()
	{
		return m_pos_touch;
	}
	public Vector2 GetTouchPosFirst()
	{
		return m_pos_first;
	}
	public Vector2 GetTouchPosRelease()
	{
		return m_pos_release;
	}
	public TouchDir GetDir()
	{
		return m_dir;
	}
	public float GetDirValue()
	{
		return m_dir_val;
	}

	public virtual void Reset()
	{
		Clear();
	}

	protected virtual void Clear()
	{
		m_pos_touch		= Vector2.zero;
		m_pos_first		= Vector2.zero;
		m_pos_release	= Vector2.zero;
		m_dir			= TouchDir.NONE;
		m_dir_val		= 0f;
		m_touch_frame 	= 0;
		m_touch_flag	= false;
		m_release_flag	= false;
	}

	/// <summary>
	/// True only when PauseCheck is set and ss_ManageFps reports a pause; subclasses then return
	/// before clearing their flags, so last frame's results stay readable.
	/// </summary>
	protected bool CheckPause()
	{
		if(PauseCheck == true)
		{
			if(ss_ManageFps.IsPause() == true)
			{
				return true;
			}
		}
		return false;
	}

	// Check
	// リリースが実効(触ってない)されるまでには一回は回る必要がある！
	protected void CheckTouch()
	{
		// The release flag lasts one call: the next call wipes positions, counters and flags
		// before reading input again.
		if(m_release_flag == true)
		{
			Clear();
		}

		Vector2 pos = Vector2.zero;
		if(GetTouchPos(ref pos) == true)
		{
			if(m_touch_flag == false)
			{
				m_pos_first  = pos;
				m_touch_flag = true;
			}
			m_pos_touch = pos;
			m_touch_frame++;
		}
		else
		{
			if(m_touch_flag == true)
			{
				m_pos_release	= m_pos_touch;
				m_touch_flag	= false;
				m_release_flag  = true;
			}
		}
	}

	// Get Touch Pos
	protected bool GetTouchPos(ref Vector2 pos)
	{
		if(Input.touchCount > 0)
		{
			// With AreaCheck, only touches inside Area count; once a touch is held, only its
			// finger id is followed.
			foreach (Touch touch in Input.touches)
			{
				if(AreaCheck == true)
				{
					if(Area.Contains(touch.position) == false)
					{
						continue;
					}
				}
				if(m_touch_flag == true)
				{
					if(m_finger_id != touch.fingerId)
					{
						continue;
					}
					// 移動量が一定値以下ならばブレを吸収する
					if(m_ignore_dist > 0f)
					{
						// A jump of at least m_ignore_dist since the last frame makes the finger
						// count as absent, which CheckTouch treats as a release.
						float distance = Vector2.Distance(m_pos_touch, touch.position);
						if(Mathf.Abs(distance) >= m_ignore_dist)
						{
							continue;
						}
					}
				}
				else
				{
					// タッチ開始　対象の指を保存
					m_finger_id = touch.fingerId;
				}
				m_touch = touch;
				pos = touch.position;
				return true;
			}
		}
		else
		{
			// Counting the button-up frame as touched keeps the position for that frame, so the
			// release is registered on the next call.
			if(Input.GetMouseButton(0) == true ||
			   Input.GetMouseButtonUp(0) == true ||		// 離された瞬間　0.02f後にOFFになる
			   Input.GetMouseButtonDown(0) == true)
			{
				if(AreaCheck == true)
				{
					if(Area.Contains(Input.mousePosition) == false)
					{
						return false;
					}
				}
				pos = Input.mousePosition;
				return true;
			}
		}
		return false;
	}

	// Check Touch Dir
	protected TouchDir CheckTouchDir(Vector2 vec, float min, ref float abs_val)
	{
		// Rotation
		float temp;
		// Rotates the vector to match DirRotation; for example, DEG_90 turns (x, y) into (-y, x).
		switch(DirRotation)
		{
			case Rotation.DEG_90:
				temp  = vec.x;
				vec.x = -vec.y;
				vec.y = temp;
				break;
			case Rotation.DEG_180:
				vec.x = vec.x * -1f;
				vec.y = vec.y * -1f;
				break;
			case Rotation.DEG_270:
				temp  = vec.x;
				vec.x = vec.y;
				vec.y = -temp;
				break;
		}
		// Screen Rate
		float vec_x = Mathf.Abs(vec.x) * m_screen_rate.x;
		// The larger scaled axis wins and ties go vertical; below min the result is NONE and
		// abs_val is left unchanged. With rate 1 and min 100, (150, -40) gives RIGHT with 150.
		float vec_y = Mathf.Abs(vec.y) * m_screen_rate.y;

		// vec
		if(vec_x > vec_y)
		{
			if(vec_x >= min)
			{
				abs_val = vec_x;
				if(vec.x > 0)
				{
					return TouchDir.RIGHT;
				}
				else
				{
					return TouchDir.LEFT;
				}
			}
		}
		else
		{
			if(vec_y >= min)
			{
				abs_val = vec_y;
				if(vec.y > 0)
				{
					return TouchDir.UP;
				}
				else
				{
					return TouchDir.DOWN;
				}
			}
		}

		return TouchDir.NONE;
	}
}
