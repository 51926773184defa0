/*
 * Turns keyboard keys, the first touch and the mouse buttons into three bit masks each frame:
 * press (held), trigger (went down this frame) and release (let go this frame). It also adds tap
 * and double-touch bits. Update rebuilds the masks from scratch; callers read them as raw masks or
 * test PAD_ bits through the Check methods. With DontDestroy, the object survives scene loads.
 */
using UnityEngine;

public class ss_SystemPad : MonoBehaviour
{
	/// <summary>
	/// Number of KEY_PAT entries scanned; entry i sets bit 1 &lt;&lt; i.
	/// </summary>
	const int PAD_VALUE    = 29;

	/// <summary>
	/// PAD define
	/// </summary>
	public const int PAD_UP       = (1 << 0);
	public const int PAD_DOWN     = (1 << 1);
	public const int PAD_RIGHT    = (1 << 2);
	public const int PAD_LEFT     = (1 << 3);
	public const int PAD_DECIDE   = (1 << 4);
	public const int PAD_CANCEL   = (1 << 5);
	public const int PAD_BUTTON_0 = (1 << 6);
	public const int PAD_BUTTON_1 = (1 << 7);
	public const int PAD_BUTTON_2 = (1 << 8);
	public const int PAD_BUTTON_3 = (1 << 9);
	public const int PAD_NUM_0 	  = (1 << 10);
	public const int PAD_NUM_1 	  = (1 << 11);
	public const int PAD_NUM_2 	  = (1 << 12);
	public const int PAD_NUM_3 	  = (1 << 13);
	public const int PAD_NUM_4 	  = (1 << 14);
	public const int PAD_NUM_5 	  = (1 << 15);
	public const int PAD_NUM_6 	  = (1 << 16);
	public const int PAD_NUM_7 	  = (1 << 17);
	public const int PAD_NUM_8 	  = (1 << 18);
	public const int PAD_NUM_9 	  = (1 << 19);
	public const int PAD_PAUSE 	  = (1 << 20);

	public const int PAD_CLICK_L  = (1 << 21);
	public const int PAD_CLICK_R  = (1 << 22);
	/// <summary>
	/// Shares the bit of PAD_CLICK_L, so both names test the touch or the left button.
	/// </summary>
	public const int PAD_TOUCH	  = (1 << 21);
	public const int PAD_RELEASE  = (1 << 23);
	public const int PAD_TAP	  = (1 << 24);
	public const int PAD_DOUBLE   = (1 << 25);
	public const int PAD_BACK     = (1 << 26);
	public const int PAD_HOME     = (1 << 27);
	public const int PAD_MENU     = (1 << 28);

	/// <summary>
	/// Camera control names (ss_CameraControl) for the PAD_ bits above.
	/// </summary>
	public const int BUTTON_UP_BIT     = PAD_UP;
	public const int BUTTON_DOWN_BIT   = PAD_DOWN;
	public const int BUTTON_RIGHT_BIT  = PAD_RIGHT;
	public const int BUTTON_LEFT_BIT   = PAD_LEFT;
	public const int BUTTON_CTRL_BIT   = PAD_PAUSE;
	public const int BUTTON_SHIFT_BIT  = PAD_BUTTON_1;
	public const int BUTTON_R2_BIT     = PAD_BUTTON_3;
	public const int BUTTON_SELECT_BIT = PAD_CANCEL;
	public const int BUTTON_D_BIT      = PAD_NUM_0;
	public const int BUTTON_U_BIT      = PAD_NUM_8;
	public const int BUTTON_R_BIT      = PAD_NUM_6;
	public const int BUTTON_L_BIT      = PAD_NUM_4;
	public const int BUTTON_K_BIT      = PAD_NUM_2;
	public const int BUTTON_I_BIT      = PAD_NUM_5;

	/// <summary>
	/// Order matters: entry i feeds PAD_ bit i, so KeypadEnter is PAD_DECIDE, RightControl is
	/// PAD_PAUSE and Escape is PAD_BACK. The None entries at indices 21-25 leave those bits to the
	/// touch and mouse code.
	/// </summary>
	KeyCode[] KEY_PAT =
	{
		KeyCode.UpArrow,
		KeyCode.DownArrow,
		KeyCode.RightArrow,
		KeyCode.LeftArrow,
		KeyCode.KeypadEnter,
		KeyCode.Backspace,
		KeyCode.Home,
		KeyCode.PageUp,
		KeyCode.End,
		KeyCode.PageDown,

		KeyCode.Keypad0,
		KeyCode.Keypad1,
		KeyCode.Keypad2,
		KeyCode.Keypad3,
		KeyCode.Keypad4,
		KeyCode.Keypad5,
		KeyCode.Keypad6,
		KeyCode.Keypad7,
		KeyCode.Keypad8,
		KeyCode.Keypad9,
		KeyCode.RightControl,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.Escape,
		KeyCode.Home,
		KeyCode.Menu,
	};

	/// <summary>
	/// These counters count frames since the last touch start, for double and tap detection; both
	/// stop at 10000.
	/// </summary>
	public  int PadDoubleFrame       = 10;
	int     m_double_frame           = 0;
	public  int PadTapFrame          = 15;
	int     m_tap_frame              = 0;

	public  bool DontDestroy		 = true;

	int m_pad_press					 = 0;
	int m_pad_trigger				 = 0;
	int m_pad_release				 = 0;
	Vector2 m_touch_pos				 = Vector2.zero;

	void Awake()
	{
		if(DontDestroy == true)
		{
			DontDestroyOnLoad(this);
		}

		m_pad_press   = 0;
		m_pad_trigger = 0;
		m_pad_release = 0;
	}
	void Start()
	{
		TextMesh text = GetComponent<TextMesh>();
		if(text != null)
		{
			text.text = "";
		}
	}

	void Update()
	{
		int press   = 0x00000000;
		int trigger = 0x00000000;
		int release = 0x00000000;

		// These loops handle keys only; touch and mouse results go into press and trigger but
		// never into release.
		for(int ii = 0; ii < PAD_VALUE; ii++)
		{
			if(KEY_PAT[ii] == KeyCode.None)
			{
				continue;
			}

			if(Input.GetKey(KEY_PAT[ii]) == true)
			{
				press |= (1<<ii);
			}
		}
		for(int ii = 0; ii < PAD_VALUE; ii++)
		{
			if(KEY_PAT[ii] == KeyCode.None)
			{
				continue;
			}

			if(Input.GetKeyDown(KEY_PAT[ii]) == true)
			{
				trigger |= (1<<ii);
			}
		}
		for(int ii = 0; ii < PAD_VALUE; ii++)
		{
			if(KEY_PAT[ii] == KeyCode.None)
			{
				continue;
			}

			if(Input.GetKeyUp(KEY_PAT[ii]) == true)
			{
				release |= (1<<ii);
			}
		}

		// Mobile
		int touches = Input.touchCount;
		if(touches > 0)
		{
			// Only the first touch is read: Began triggers PAD_TOUCH, Ended triggers PAD_RELEASE,
			// and any other phase counts as held.
			Touch touch = Input.GetTouch(0);
			if(touch.phase == TouchPhase.Began)
			{
				trigger |= PAD_TOUCH;
			}
			else if(touch.phase == TouchPhase.Ended)
			{
				trigger |= PAD_RELEASE;
			}
			else
			{
				press |= PAD_TOUCH;
			}
			m_touch_pos = touch.position;
		}
		else
		{
			if(Input.GetMouseButtonDown(0) == true)
			{
				trigger |= PAD_TOUCH;
			}
			else if(Input.GetMouseButtonUp(0) == true)
			{
				trigger |= PAD_RELEASE;
			}
			else if(Input.GetMouseButton(0) == true)
			{
				press |= PAD_TOUCH;
			}
			// The right button reports as PAD_CLICK_R, independently of the left-button branch.
			if(Input.GetMouseButtonDown(1) == true)
			{
				trigger |= PAD_CLICK_R;
			}
			else if(Input.GetMouseButton(1) == true)
			{
				press |= PAD_CLICK_R;
			}

			m_touch_pos = Input.mousePosition;
		}

		// Check Double
		if((trigger & PAD_TOUCH) != 0)
		{
			// The counter equals the frames between two touch starts minus one. A second start 6
			// frames after the first sees 5, which is below PadDoubleFrame 10, and adds
			// PAD_DOUBLE. The very first touch sees 0 and never does.
			if(m_double_frame > 0 && m_double_frame < PadDoubleFrame)
			{
				trigger |= PAD_DOUBLE;
			}
			m_double_frame = 0;
			m_tap_frame    = 0;
		}
		else
		{
			m_double_frame = ss_u.Clampi(m_double_frame + 1, 0, 10000);
			if((trigger & PAD_RELEASE) != 0)
			{
				// The tap counter does not advance on the release frame: a touch started at frame
				// 0 and released at frame 10 sees 9, within PadTapFrame 15, so PAD_TAP is added.
				if(m_tap_frame <= PadTapFrame)
				{
					trigger |= PAD_TAP;
				}
			}
			else
			{
				m_tap_frame = ss_u.Clampi(m_tap_frame + 1, 0, 10000);
			}
		}

		// These masks fully replace the previous frame's, so a trigger is visible only until the
		// next Update.
		m_pad_press   = press;
		m_pad_trigger = trigger;
		m_pad_release = release;
	}

	void FixedUpdate()
	{
	}

	void LateUpdate()
	{
	}

	public int GetPress()
	{
		return m_pad_press;
	}
	public bool CheckPress(int pad_type)
	{
		// True when any bit of pad_type is set, so an OR of PAD_ values asks whether any of them
		// is held.
		if((m_pad_press & pad_type) != 0)
		{
			return true;
		}
		return false;
	}
	public int GetTrigger()
	{
		return m_pad_trigger;
	}
	public bool CheckTrigger(int pad_type)
	{
		if((m_pad_trigger & pad_type) != 0)
		{
			return true;
		}
		return false;
	}
	public int GetRelease()
	{
		return m_pad_release;
	}
	public bool CheckRelease(int pad_type)
	{
		if((m_pad_release & pad_type) != 0)
		{
			return true;
		}
		return false;
	}

	public Vector2 GetTouchPos()
	{
		return m_touch_pos;
	}
}
