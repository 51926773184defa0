/*
 * Measures frames per second in real time and shows the value through a registered callback, a
 * TextMesh or a GUIText. It also gives a frame multiplier that other code uses to scale per-frame
 * work. The static Pause and PauseOff methods save and restore Time.timeScale and pause sprite
 * animation. The saved scale also serves as the paused flag.
 */
using UnityEngine;


public class ss_ManageFps : MonoBehaviour
{
	public delegate void FuncDrawLabel( string text );

	/// <summary>
	/// When set, this callback is used instead of the TextMesh and GUIText output in Update.
	/// </summary>
	FuncDrawLabel DrawLabel = null;
	public void SetFuncDrawLabel( FuncDrawLabel func ){
		DrawLabel = func;
	}

	// 処理落ち計算用
	public float	m_interval = 0.5f;
	/// <summary>
	/// These hold the start of the current measuring window in realtimeSinceStartup seconds, the
	/// last measured rate and the number of frames counted in the window.
	/// </summary>
	private float	m_time     = 0.0f;
	private float	m_rate     = 0.0f;
	private int		m_frame    = 0;


	// ポーズ前のタイムスケール
	private static float m_time_scale   = 0.0f;

	/// <summary>
	/// Frames left during which GetFrameRate reports 60 and GetUpdateFrame reports 1; Update counts
	/// it down once per frame.
	/// </summary>
	private int     m_load_wait = 0;
	


	TextMesh m_text;


	void Awake () 
	{
		m_text   = GetComponent<TextMesh>();

		if(m_text != null){
			DontDestroyOnLoad(this);
		}
	}

	// Use this for initialization
	void Start () 
	{
		if(m_text)
			m_text.text  = "";

		m_time   = Time.realtimeSinceStartup;
		m_rate   = 0.0f;
		m_frame  = 0;
	}

	
	void Update()
	{
		m_frame ++;

		// Real time keeps the measurement going while Time.timeScale is 0. Example: 31 frames over
		// 0.52 s gives about 59.6 fps.
		float dif = Time.realtimeSinceStartup - m_time;
		if(dif >= m_interval)
		{
			m_rate	= m_frame / dif; 
			m_time	= Time.realtimeSinceStartup;
			m_frame = 0;

			if(DrawLabel != null){
				DrawLabel("Fps " + m_rate);

			}else{
				if(m_text != null)
				{
					m_text.text = " Fps "+m_rate;
				}
				else 
				{
					// TextMesh がなかったら GUIText に表示
					if(GetComponent<GUIText>() != null)
					{
						GetComponent<GUIText>().text = " Fps "+m_rate;
					}
				}
			}
		}

		// ローディング完了待ち
		if(m_load_wait > 0)
		{
			m_load_wait --;
		}
	}
	void FixedUpdate(){
	}

	void LateUpdate(){
	}


	public void SetLoadWait(){
		m_load_wait = 60;
	}

	// 外部から使うなら
	public float GetFrameRate()
	{
		if(m_load_wait > 0)
		{
			return 60.0f;
		}
		return m_rate;
	}
	
	//  採用しているフレームレートに対する現在のゲーム動作処理担当フレーム数
	public float GetUpdateFrame()
	{
		// Until the first interval is measured the rate is unknown, so the frame counts as one.
		if(m_load_wait > 0 || m_rate == 0)
		{
			return 1.0f;
		}
		// Example: at 30 fps this returns 2, so per-frame steps double to keep pace with 60 fps.
		return Mathf.Clamp(60.0f / m_rate, 0.1f, 6.0f);	// 最大 0.1 フレーム最遅 6 倍
	}

	// 実フレームに対する現在のゲーム動作処理担当フレーム数（60Fps 時と比べたゲームの実行速度比率）
	public float GetPassedFrame()
	{
		return Time.fixedDeltaTime * 60.0f;
	}

	public static void Pause()
	{
		// A saved scale of zero means not paused, so a repeated Pause call keeps the first saved
		// scale.
		if(m_time_scale == 0.0f)
		{
			m_time_scale = Time.timeScale;
			Time.timeScale = 0.0f;

			// アニメも停止
			ss_AnimePattern.SetPause(true);
		}
	}
	public static void PauseOff()
	{
		if(m_time_scale != 0.0f)
		{
			Time.timeScale = m_time_scale;
			m_time_scale = 0.0f;

			// アニメ解放
			ss_AnimePattern.SetPause(false);
		}
	}

	public static bool IsPause(){
		return (m_time_scale != 0.0f);
	}

}
