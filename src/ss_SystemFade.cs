/*
 * Fades the screen toward a target color and alpha over a number of frames. It draws either a 1x1
 * texture stretched over the screen in OnGUI or through a registered sprite callback. Fade calls
 * set the target and a per-frame alpha step. Update adds the step, scaled by the fps manager's
 * frame multiplier, until the target is reached, and IsBusy stays true while a step remains.
 */
using UnityEngine;



// ごり押し責め
public class ss_SystemFade : MonoBehaviour 
{
	public delegate void FuncDrawSprite( Color col );

	FuncDrawSprite DrawSprite = null;
	public void SetFuncDrawSprite( FuncDrawSprite func ){
		DrawSprite = func;
	}

	public bool USE_GUI = false;


	public int FadeFrameDefault = 30;
	public Color FadeColorDefault = new Color(0, 0, 0);
	
	// 具体的なフェード実体
	private GUIStyle m_style = new GUIStyle();
	private Texture2D m_texture = null;
	private Color m_color     = new Color(0, 0, 0, 0);
	private Color m_color_aim = new Color(0, 0, 0, 0);
	private Color m_color_mid = new Color(0, 0, 0, 0);
	private float m_alpha_add = 0;

	/// <summary>
	/// The overscan on every side stops lines from showing at the screen edges.
	/// </summary>
	private const float SCR_OFS = 10f;	// 画面サイズをオーバーして書かないと端に線が出る

	// フレームレート調整用
	private ss_ManageFps m_fps = null;




	void Awake()
	{
		if(USE_GUI == true)
		{
			DontDestroyOnLoad( this );
			m_texture = new Texture2D(1, 1);
			m_style.normal.background = m_texture;
		}

		// フレームレート
		m_fps = ss_uo.GetFps();
	}

	void Start()
	{
		// Applies the starting color, fully clear by default, so IsDraw starts out false.
		SetScreenColor(m_color_aim);
	}

	void Update()
	{
		// 徐々に変化
		if(IsBusy() == true)
		{
			// １フレームあたり平均どんだけ加算するか
			float add = m_alpha_add;
			if(m_fps)
				add *= m_fps.GetUpdateFrame();

			m_color_mid.a += add;
		

			// ゴールフェードの境界値に到達したら止める
			if(m_alpha_add > 0)
			{
				// Any overshoot is clamped by snapping to the target, which also ends the fade.
				if(m_color_mid.a >= m_color_aim.a)
				{
					m_color_mid = m_color_aim;
					m_alpha_add = 0;
				}
			}
			else
			{
				if(m_color_mid.a <= m_color_aim.a)
				{
					m_color_mid = m_color_aim;
					m_alpha_add = 0;
				}
			}
			SetScreenColor( m_color_mid );
		}
	}


	void OnGUI()
	{
		if(USE_GUI == false)
			return;

		// フェード状態なら
		if(IsDraw() == true)
		{
			// スクリーン全体を描画
			GUI.depth = 1000;
			// Each side is extended by SCR_OFS, so the rectangle is 20 px larger than the screen
			// in each dimension.
			GUI.Label(new Rect(-SCR_OFS, -SCR_OFS, Screen.width+SCR_OFS*2, Screen.height+SCR_OFS*2), m_texture, m_style);
		}
	}


	// ビジー状態かどうか
	public bool IsBusy()
	{
		return (m_alpha_add != 0);
	}

	// 描画するかどうかの判定
	public bool IsDraw()
	{
		return (m_color.a > 0);
	}

	// 以下面倒なので色々省略関数
	public void Fade()
	{
		Fade( FadeFrameDefault );
	}

	public void Fade(int frame)
	{
		float alpha = 0;
		// Works as a toggle: any alpha below 1 fades to opaque, and full opacity fades to clear.
		if(m_color.a < 1.0f)
		{
			alpha = 1.0f;
		}
		Fade(alpha, frame);
	}

	public void Fade(float alpha, int  frame)
	{
		m_color_aim.a = alpha;
		Fade(m_color_aim, frame);
	}


	// フェード開始
	public void Fade(Color aim,  int frame)
	{
		// Example: fading from alpha 0 to 1 over 30 frames gives a step of 1/30 per frame at 60
		// fps, and at 30 fps the multiplier of 2 doubles it. A zero difference starts no fade.
		float d = aim.a - m_color.a;
		if(d != 0)
		{
			// 目標色
			m_color_aim = aim;

			// フェード残色
			m_color_mid = m_color_aim;
			// The fade keeps the target's RGB but starts from the current alpha.
			m_color_mid.a = m_color.a;

			// フレームあたりの加算量
			m_alpha_add = d / frame;
		}
	}



	// 以下面倒なので色々省略関数
	public void FadeIn()
	{
		FadeIn(FadeFrameDefault);
	}

	// フェードインを開始
	public void FadeIn(int frame)
	{
		if(m_color.a > 0)
		{
			Fade(0.0f, frame);
		}
	}

	// 以下面倒なので色々省略関数
	public void FadeOut()
	{
		FadeOut(FadeFrameDefault);
	}

	// フェードアウトを開始
	public void FadeOut(int frame)
	{
		// FadeOut only starts from fully clear, and FadeIn only when something is showing.
		if(m_color.a == 0)
		{
			Fade(1.0f, frame);
		}
	}

	private void SetScreenColor( Color col )
	{
		m_color = col;
		if(USE_GUI == true)
		{
			m_texture.SetPixel(0, 0, m_color);
			m_texture.Apply();
		}else if(DrawSprite != null){
			DrawSprite( col );
		}
	}
	
}
