/*
 * Shows an animated integer as text. Each frame, Update advances the inherited value, formats it
 * by m_type and passes LabelHead + number + LabelTail to the delegate set with SetCallDrawLabel. A
 * sound effect can be played on every m_se_frame-th frame in which the value changed.
 * SetDelayFrame holds the counting until FixedUpdate has drained the delay by the frame manager's
 * passed frames. Setup jumps to a value without animating.
 */
using UnityEngine;

/// <summary>
/// 数値表示クラス
/// </summary>
public class ss_ManageValueCounter : ss_ManageValue {
	public delegate void FuncDrawLabel( string text );
	/// <summary>
	/// Without a delegate, SetLabel still formats the text but shows nothing.
	/// </summary>
	private FuncDrawLabel	DrawLabel = null;

	public string	LabelHead = "";
	public string	LabelTail = "";

	public enum DispType {
		NORMAL,
		COMMA,		// 123,456
		ZERO_FILL,	// 00001234
		PERIOD,		// 12.34
	};
	public DispType	m_type = DispType.NORMAL;
	public int		DigitNum = 8;

	private int m_se_index = -1;
	private int m_se_frame = 0;
	private int m_se_count = 0;

	private float m_delay_frame = 0.0f;

	//-------------------------------------------------------------
	public void SetCallDrawLabel( FuncDrawLabel func ) {
		DrawLabel = func;
	}

	//-------------------------------------------------------------
	void Awake() {
		m_fps = ss_uo.GetFps();
	}

	//-------------------------------------------------------------
	void Start() {
		SetLabel();
	}

	//-------------------------------------------------------------
	void Update() {
		// While delayed, neither the value nor the label changes, though SetValue may still move
		// the target.
		if( m_delay_frame > 0 ) { return; }

		if( UpdateValue() ) {
			// The label is redrawn only on frames where the value actually moved.
			SetLabel();
			if( m_se_index >= 0 ) {
				m_se_count++;
				// With m_se_frame 3, the effect plays on every third changing frame. With 0 or 1,
				// it plays on every changing frame.
				if( m_se_count >= m_se_frame ) {
					ss_uo.GetSound().PlaySe( m_se_index );
					m_se_count = 0;
				}
			}
		}
	}

	//-------------------------------------------------------------
	void FixedUpdate() {
		if( m_delay_frame > 0 ) {
			// The delay is floored at 0 so that SetDelayFrame, which only accepts a new delay at
			// exactly 0, works again.
			m_delay_frame -= m_fps.GetPassedFrame();
			if( m_delay_frame <= 0 ) {
				m_delay_frame = 0;
			}
		}
	}

	//-------------------------------------------------------------
	//
	// 初期値を指定する
	//
	//-------------------------------------------------------------
	public void Setup( int val ) {
		m_val = val;
		m_aim = m_val;
		// Value and target are equal afterwards, so Update does no counting until a new SetValue.
		SetLabel();
	}

	//-------------------------------------------------------------
	//
	// 数値を表示する
	//
	//-------------------------------------------------------------
	public void SetLabel() {
		string buf = "";
		switch( m_type ) {
			case DispType.COMMA:		GetNumberComma( ref buf, m_val );					break;
			case DispType.ZERO_FILL:	GetNumberZeroFill( ref buf, m_val, DigitNum );		break;
			// DigitNum means the total width for ZERO_FILL but the number of decimal places for
			// PERIOD.
			case DispType.PERIOD:		GetNumberPeriod( ref buf, m_val, DigitNum );		break;
			default:					buf = ""+m_val;										break;
		}

		if( DrawLabel != null ) {
			DrawLabel( LabelHead + buf + LabelTail );
		}
	}

	//-------------------------------------------------------------
	public static void GetNumberComma( ref string buf, int val ) {
		// Appends to buf, so callers must pass an empty string. A minus sign stays in front.
		buf += val;
		int sign = ( val < 0 ) ? 1 : 0;
		// Trace for 1234567: the length is 7, so cnt = 2 commas. The first goes at idx = (7-4)%3+1
		// = 1, then each next one 4 further on, because every inserted comma shifts the string:
		// 1,234,567. For one to three digits cnt is 0, and idx is never used.
		int cnt = (buf.Length-1-sign) / 3;
		// The sign offset keeps the minus in front: -1234567 gives idx 2 and then 6, producing
		// -1,234,567.
		int idx = (buf.Length-4-sign)%3+1+sign;
		while( cnt > 0 ) {
			buf = buf.Insert( idx, "," );
			idx += 4;
			cnt--;
		}
	}

	//-------------------------------------------------------------
	public static void GetNumberZeroFill( ref string buf, int val, int digit ) {
		string str = ""+val;
		// Unlike the other two formatters, this one overwrites buf. A number longer than digit is
		// kept whole with no zeros added.
		int cnt = digit - str.Length;
		buf = "";
		while( cnt > 0 ) {
			buf += "0";
			cnt--;
		}
		buf += str;
	}

	//-------------------------------------------------------------
	public static void GetNumberPeriod( ref string buf, int val, int digit ) {
		// digit is the number of decimals; e.g. 1234 with 2 gives "12.34". When too short, zeros
		// fill the missing decimals: 5 with 2 gives "0.05"; a minus sign stays in front.
		string str = ( ""+val ).TrimStart( '-' ).PadLeft( digit+1, '0' );
		buf += ( ( val < 0 ) ? "-" : "" ) + str.Insert( str.Length - digit, "." );
	}

	//-------------------------------------------------------------
	//
	// SE鳴らす
	//
	//-------------------------------------------------------------
	public void SetPlaySe( string name, int frame ) {
		// The name is turned into an index once, here, and Update then plays by index.
		SetPlaySe( ss_uo.GetSound().GetSeIndex( name ), frame );
	}
	public void SetPlaySe( int index, int frame ) {
		// A negative index turns the effect off. The counter restarts, so the first play comes
		// m_se_frame changing frames later.
		m_se_index = index;
		m_se_frame = frame;
		m_se_count = 0;
	}

	//-------------------------------------------------------------
	public void SetDelayFrame( float delay ) {
		// A delay that is already running is neither replaced nor extended.
		if( m_delay_frame == 0 ) {
			m_delay_frame = delay;
		}
	}
}
