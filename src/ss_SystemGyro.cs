/*
 * Adds the gyro's user acceleration into a running vector each frame. It turns that vector into
 * direction bit flags when an axis passes the response thresholds. When no direction is set and
 * every acceleration axis stays within NeutralValue for NeutralFrame frames in a row, the vector
 * resets to zero. Debug text goes to a TextMesh or GUIText on the same object.
 */
using UnityEngine;

public class ss_SystemGyro : MonoBehaviour
{
	// 傾き取得感度
	public Vector2 SlopeResponse = new Vector2(4, 3);

	// 傾きリセット用
	public float NeutralValue = 0.5f;
	public int   NeutralFrame = 120;

	// 傾き加速数値
	private Vector3 m_slope_trans = new Vector3(0, 0, 0);

	// 傾きの方向
	public const  int SLOPE_UP    = 1;
	/// <summary>
	/// The flags combine with OR. UpdateSlope never sets up together with down, or right together
	/// with left.
	/// </summary>
	public const  int SLOPE_DOWN  = 2;
	public const  int SLOPE_RIGHT = 4;
	public const  int SLOPE_LEFT  = 8;
	private int m_slope = 0;

	// 静止状態カウント
	private int m_nt_frame = 0;


	void Start()
	{
		DontDestroyOnLoad(this);

		Input.gyro.enabled = true;
	}
	
	void Update()
	{
		// 傾きの取得
		UpdateSlope();
		
		// デバッグ描画
		DebugDraw();
	}



	// 傾きの方向
	public bool CheckSlope(int dir)
	{
		return ((m_slope & dir) != 0);
	}
	// 傾きの方向
	public int GetSlope()
	{
		return m_slope;
	}

	public Vector3 GetSlopeTrans()
	{
		return m_slope_trans;
	}



	public void DebugDraw()
	{
		TextMesh text = gameObject.GetComponent<TextMesh>();
		if(text)
		{
			text.text = 
			"R "+Input.gyro.rotationRate.ToString() + "  G "+Input.gyro.gravity.ToString();
		}
		else if(gameObject.GetComponent<GUIText>())
		{
			gameObject.GetComponent<GUIText>()
			.text = 
			"T "+m_slope_trans.ToString() + "\nA "+Input.gyro.userAcceleration.ToString()
			+ "\nslope:" + m_slope + "  nt:" + m_nt_frame;
		}
	}
	
	// スロープ取得
	private void UpdateSlope()
	{
		// Example: with the default response of (4, 3), a summed y of 3.2 sets SLOPE_UP and an x
		// of -4.5 adds SLOPE_LEFT, so m_slope becomes 9.
		m_slope_trans += Input.gyro.userAcceleration;
		
		int slope = 0;
		if(m_slope_trans.y >= SlopeResponse.y)
		{
			slope |= SLOPE_UP;
		}
		else if(m_slope_trans.y <= -SlopeResponse.y)
		{
			slope |= SLOPE_DOWN;
		}
		
		if(m_slope_trans.x >= SlopeResponse.x)
		{
			slope |= SLOPE_RIGHT;
		}
		else if(m_slope_trans.x <= -SlopeResponse.x)
		{
			slope |= SLOPE_LEFT;
		}
		
		m_slope = slope;
		
		// 開放状態
		CheckNeutral(slope);
	}

	// ニュートラル状態チェック
	private void CheckNeutral(int slope)
	{
		bool turn = false;
		
		// Any active direction, or any axis above NeutralValue, restarts the still-frame count.
		if(slope == 0)
		{
			// 全部の値が一応 0 状態に近かったら 
			Vector3 vec = Input.gyro.userAcceleration;
			if(Mathf.Abs(vec.x) <= NeutralValue && Mathf.Abs(vec.y) <= NeutralValue && Mathf.Abs(vec.z) <= NeutralValue)
			{
				turn = true;
			}
		}
		
		if(turn == true)
		{
			// ずっとニュートラルならリセットタイム
			m_nt_frame ++;
			// The default of 120 frames is about two seconds of stillness at 60 fps.
			if(m_nt_frame >= NeutralFrame)
			{
				m_slope_trans = new Vector3(0, 0, 0);
				m_nt_frame = 0;
			}
		}
		else
		{
			m_nt_frame = 0;
		}
	}
}
