/*
 * Plays sprite-sheet animation by moving a renderer material's texture offset across a LineX by
 * LineY grid of cells, one cell per pattern unit. Every Play overload ends in Play(int,int,bool),
 * which selects a pattern, resets the tint and starts at a unit through SetPattern. Each Update,
 * unless the static pause is set or playback has stopped, UpdateFrame adds elapsed frames. Once
 * the unit's hold time is reached, UpdatePattern advances, wraps or reverses according to
 * PlayFormat. Tiling scale is set once in Awake, and SetPattern then applies offset, hold time and
 * optional tint for each unit.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ss_AnimePatternUnit {
	/// <summary>
	/// Column and row of the cell this unit shows, with py counted from the top because
	/// SetOffsetTexture flips rows against the bottom-left UV origin.
	/// </summary>
	public int		px = 0;
	public int		py = 0;
	/// <summary>
	/// Added to BaseFrame to give this unit's hold time, bounded to 1..1000 frames; with BaseFrame
	/// 10, a frame_add of -20 still holds 1 frame in GetCurrentFrameLength.
	/// </summary>
	public int		frame_add = 0;
	/// <summary>
	/// Written to _TintColor when this unit becomes current, but only if the pattern's UseColor is
	/// set.
	/// </summary>
	public Color	color = new Color(0.5f,0.5f,0.5f, 0.5f);
}

[System.Serializable]
public class ss_AnimePatternData {
	/// <summary>
	/// ONESHOT stops after the last unit and LOOP wraps to unit 0. PINGPONG walks back down to unit
	/// 0 and then stops; see UpdatePattern.
	/// </summary>
	public enum Type {
		ONESHOT		= 0,
		LOOP		= 1,
		PINGPONG	= 2,
	}

	public string						Name		= "";
	public Type							PlayFormat	= Type.ONESHOT;
	/// <summary>
	/// Hold time in frames shared by every unit before its own frame_add is applied.
	/// </summary>
	public int							BaseFrame	= 10;
	public bool							UseColor	= false;
	public List<ss_AnimePatternUnit>	PatternUnit	= new List<ss_AnimePatternUnit>();
}

public class ss_AnimePattern : MonoBehaviour {
	//--------------------------------------------
	// 固定設定(ここから設定)
	//--------------------------------------------
	public static void SetPause(bool pause) { m_pause = pause; }
	/// <summary>
	/// The pause flag is static, so one call freezes every ss_AnimePattern instance at once.
	/// </summary>
	public static bool GetPause() { return m_pause; }

	public int							LineX			= 4;			// テクスチャを区切る横分割数.
	public int							LineY			= 4;			// テクスチャを区切る縦分割数.
	public List<ss_AnimePatternData>	Pattern			= new List<ss_AnimePatternData>();	// テーブルに保存されいるパターン.
	/// <summary>
	/// Negates the tiling scale on that axis, which mirrors each cell.
	/// </summary>
	public bool							TilingFlipX		= false;
	public bool							TilingFlipY		= false;
	public int							DefaultPattern	= 0;			// デフォルトのパターン.
	public int							DebugPattern	= -1;			// デバッグ用のパターン.
	//--------------------------------------------
	// 固定設定(ここまで設定)
	//--------------------------------------------
	private ss_AnimePatternData	m_current		= null;
	private int					m_current_num	= -1;			// 現在のパターン.
	private int					m_pat_num		= 0;			// 現在カウント中のパターン.
	private float				m_pat_frame		= 0;			// 経過フレーム.
	private float				m_aim_frame		= 0;			// 進行に必要なフレーム.
	private bool				m_play			= false;		// 再生中フラグ.
	private bool				m_back			= false;		// 逆再生.
	private Color				m_color_def		= new Color(0.5f,0.5f,0.5f, 0.5f);	// 加算色はデフォルト値.
	private ss_ManageFps		m_fps			= null;

	// ゲーム等で半停止させるときに使われます.スタティック.
	private static bool			m_pause			= false;		// 一時停止.

	void Awake() {
		m_fps = ss_uo.GetFps();

		// フィールド変数で色を記憶しておきます.マテリアルシェーダー依存(Particle/Additive等で動かない時あり).
		if(GetComponent<Renderer>().material.HasProperty("_TintColor")) {
			// Keeps the material's starting tint as the value ResetColor restores; materials
			// without _TintColor keep the mid-grey 0.5 default.
			m_color_def	= GetComponent<Renderer>().material.GetColor("_TintColor");
		}

		// 設定通りのタイリングに修正します.
		SetTiling();

		// デフォルトのパターンを再生します.
		Play(DefaultPattern);
	}

	void Start() {
	}

	//--------------------------------------------
	//	経過フレームを加算していく.
	//	加算していき一定フレームになったら、パターンを更新する.
	//--------------------------------------------
	void Update() {
		// ポーズ中は、何も更新しない.
		if(true == GetPause()) { return; }

		// 再生していないなら、何もしない.
		if(m_play == false) { return; }

		// 再生を進める.
		UpdateFrame(m_fps.GetUpdateFrame());
	}

	void LateUpdate() {
	}

	//--------------------------------------------
	//--------------------------------------------
	//--------------------------------------------
	// 再生系.
	//--------------------------------------------
	public bool Play() {
		return Play(DefaultPattern);
	}

	//--------------------------------------------
	//	指定した番号のパターンを再生する(0オリジン)
	//--------------------------------------------
	public bool Play(int num) {
		return Play(num, 0);
	}

	public bool Play(int num, int start_pat) {
		return Play(num, start_pat,true);
	}

	public bool Play(int num, int start_pat, bool color_reset) {
		// 番号が0未満はあり得ない.配列外もあり得ない.
		if(num >= 0 && num < Pattern.Count) {
		} else {
			// An out-of-range index returns false and leaves any running playback untouched.
			return false;
		}

		ss_AnimePatternData	data = Pattern[num];

		if(data.PatternUnit.Count <= 0) {
			// A pattern with no units is refused too, so later code can always index unit 0.
			return false;
		}

		// アニメを再生します.
		m_current						= data;

		// Rendererをオンにします.
		GetComponent<Renderer>().enabled	= true;

		// 色をデフォルトに戻します.色変化パターンアニメを使用していた時のため.
		if(color_reset) {
			ResetColor();
		}
		// A start index past the last unit restarts from unit 0, e.g. start_pat 5 on a 3-unit
		// pattern plays from unit 0.
		if((start_pat >= m_current.PatternUnit.Count)) { start_pat = 0; }

		// Must come after m_current is assigned, since SetPattern reads the units from it.
		SetPattern(start_pat);
		m_pat_frame					= 0;
		m_play						= true;
		// Playback always begins forward, even if a PINGPONG pattern was left running backward.
		m_back						= false;
		m_current_num				= num;

		return true;
	}

	//--------------------------------------------
	//	指定した名前のパターンを再生する.(要検索)
	//--------------------------------------------
	public bool Play(string name) {
		return Play(name, 0);
	}
	public bool Play(string name, int start_pat) {
		return Play(name, start_pat, true);
	}
	public bool Play(string name, int start_pat, bool color_reset) {
		int		num = GetNameIndex(name);

		if(num >= 0) {
			return Play(num, start_pat, color_reset);
		} else {
			return false;
		}
	}

	//--------------------------------------------
	// 名前検索
	//--------------------------------------------
	public int GetNameIndex(string name) {
		for(int i=0; i<Pattern.Count; i++) {
			// Uses culture-sensitive string CompareTo, and the first matching entry wins, so a
			// duplicate name hides later patterns; a null name throws here.
			if(name.CompareTo(Pattern[i].Name) == 0) { return i; }
		}

		return -1;
	}

	//--------------------------------------------
	// 再生している表示を消す
	//--------------------------------------------
	public void Erase() {
		m_play			= false;
		// Only hides the renderer and stops counting; Play turns the renderer back on.
		GetComponent<Renderer>().enabled	= false;
	}
	public bool IsPlay() { return m_play; }
	public bool IsBack() { return m_back; }
	//--------------------------------------------
	// パターン数を返す.
	//--------------------------------------------
	public int GetPatternCount() { return Pattern.Count; }
	//--------------------------------------------
	// 現在参照しているパターンデータ.
	//--------------------------------------------
	public ss_AnimePatternData GetCurrent() { return m_current; }
	//--------------------------------------------
	// 現在参照しているパターンデータの番号.
	//--------------------------------------------
	public int GetCurrentNum() { return m_current_num; }
	//--------------------------------------------
	// 現在参照しているパターンデータの総使用フレーム数.
	//--------------------------------------------
	public int GetCurrentFrameLength() {
		int		ret = 0;

		// Reads m_current, which stays null until a Play succeeds. Example: BaseFrame 10 with
		// frame_add values 0, -15 and 5 gives 10 + 1 + 15 = 26.
		foreach(ss_AnimePatternUnit item in m_current.PatternUnit) {
			ret		+=  Mathf.Clamp(m_current.BaseFrame + item.frame_add, 1, 1000);
		}

		return ret;
	}

	//--------------------------------------------
	//--------------------------------------------
	//--------------------------------------------
	// 進行系.
	//--------------------------------------------
	public void UpdateFrame(float rate) {
		// Frames build up as a fraction, but the test truncates. With a hold of 3 and a rate of
		// 0.8, the unit advances on the fourth call, at 3.2. At most one unit advances per call,
		// and SetPattern drops the leftover by zeroing the count.
		m_pat_frame	+= rate;

		if((int)m_pat_frame >= m_aim_frame) {
			bool	fin = UpdatePattern();

			// 終了を通知.
			if(fin) {
				// Finishing only clears m_play, so the last cell stays on screen until Erase or
				// another Play.
				m_play	= false;
			}
		}
	}

	// パターンを進めます.
	//	戻り値で終了を通知します.
	private bool UpdatePattern() {
		int		new_num;

		// Backward phase, reached only through PINGPONG: step down each time, and finish when unit
		// 0 is already showing.
		if(m_back) {
			if(m_pat_num > 0) {
				SetPattern(m_pat_num-1);
			} else {
				ss_u.PRINT("Finish back : " + m_current.PlayFormat);

				return true;
			}
		} else {
			new_num		= m_pat_num+1;

			// Past the last unit, ONESHOT leaves new_num out of range, so the check below reports
			// the finish.
			if(new_num >= m_current.PatternUnit.Count) {
				switch(m_current.PlayFormat) {
				case ss_AnimePatternData.Type.LOOP: {
					new_num		= 0;
					break;
				}

				case ss_AnimePatternData.Type.PINGPONG: {
					// With units 0..2, the order is 0, 1, 2, 1, 0 and then finish. A one-unit
					// pattern has nothing to return to, so it finishes like ONESHOT.
					if(m_pat_num > 0){
						new_num		= m_pat_num-1;
						m_back		= true;
					}
					break;
				}
				}
			}

			// Returning true here makes UpdateFrame clear m_play.
			if(new_num < m_current.PatternUnit.Count) {
				SetPattern(new_num);
			} else {
				ss_u.PRINT("Finish : " + m_current.PlayFormat);

				return true;
			}
		}

		return false;
	}

	// パターン設定.
	//	オフセットを数値計算でなく、直接指定に変更.
	private void SetPattern(int num) {
		// Out-of-range numbers leave the offset, hold time and counters as they were.
		if(num < m_current.PatternUnit.Count) {
			var	unit	= m_current.PatternUnit[num];

			SetOffset(unit.px, unit.py);
			m_pat_num	= num;
			// Hold time for this unit in whole frames, compared against the truncated m_pat_frame
			// in UpdateFrame.
			m_aim_frame	= ss_u.Clamp(
				m_current.BaseFrame +
				unit.frame_add,
				1, 1000);									// 進む必要フレーム
			m_pat_frame	= 0;								// 経過フレーム

			if(m_current.UseColor) {
				GetComponent<Renderer>().material.SetColor("_TintColor", unit.color);
			}
		}
	}

	//--------------------------------------------
	//	デフォルトの加算色に戻す.
	//--------------------------------------------
	public void ResetColor() { SetColor(m_color_def); }

	//--------------------------------------------
	//	アニメの加算色を変更する.
	//	引数値：0～255
	//--------------------------------------------
	public void SetColor(int r, int g, int b, int a) { SetColor(r/255.0f, g/255.0f, b/255.0f, a/255.0f); }
	/// <summary>
	/// Components go to the shader as given. The 0..255 overload divides by 255, so 128 becomes
	/// about 0.502.
	/// </summary>
	public void SetColor(float r, float g, float b, float a) { SetColor(new Color(r, g, b, a)); }

	//--------------------------------------------
	//	アニメの加算色を変更する.
	//	引数値：0.5f
	//--------------------------------------------
	public void SetColor(Color col) { GetComponent<Renderer>().material.SetColor("_TintColor", col); }

	//--------------------------------------------
	//	アニメの加算色を取得する.
	//	返す値：0.5f
	//--------------------------------------------
	public Color GetColor() { return GetComponent<Renderer>().material.GetColor("_TintColor"); }

	//--------------------------------------------
	//	アニメの初期加算色の変更と取得.
	//	値：0.5f
	//--------------------------------------------
	public void SetColorDefault(Color col) { m_color_def = col; }
	public Color GetColorDefault() { return m_color_def; }

	//--------------------------------------------
	// テクスチャのタイリング設定.
	//	マテリアルを設定.
	//--------------------------------------------
	public void SetTiling() {
		// Renderer.material gives this renderer its own material instance, so tiling and offsets
		// do not change other objects that share the asset.
		SetScaleTexture(GetComponent<Renderer>().material);
	}

	//--------------------------------------------
	// テクスチャのタイリング設定.
	//	１コマの大きさを設定.
	//	縦×横分割したサイズにしていください。
	//--------------------------------------------
	public void SetScaleTexture(Material mat) {
		// Size of one cell in UV space, e.g. LineX 4 gives a scale of 0.25.
		float	x = 1.0f/ss_u.Clamp(LineX, 1, LineX);
		float	y = 1.0f/ss_u.Clamp(LineY, 1, LineY);

		Vector2	iv	= new Vector2(x, y);
		if(TilingFlipX) { iv.x *= -1; }
		if(TilingFlipY) { iv.y *= -1; }
		mat.mainTextureScale	= iv;
	}

	//--------------------------------------------
	// 指定したコマのオフセットを設定
	//	マテリアルを設定.
	//--------------------------------------------
	public void SetOffset(int px, int py) {
		SetOffsetTexture(GetComponent<Renderer>().material, px, py);
	}

	//--------------------------------------------
	// 指定したコマのオフセットを設定
	//	縦×横分割したサイズにしていください。
	//--------------------------------------------
	public void SetOffsetTexture(Material mat, int px, int py) {
		float	x = 1.0f/ss_u.Clamp(LineX, 1, LineX);
		float	y = 1.0f/ss_u.Clamp(LineY, 1, LineY);

		px	= ss_u.Clampi(px, 0, LineX-1);
		// Rows are flipped because the UV origin is bottom-left. With LineY 4, py 0 becomes row 3,
		// an offset y of 0.75, which shows the top row.
		py	= ss_u.Clampi((LineY-1-py), 0, LineY-1);

		Vector2	iv	= new Vector2(x * px, y * py);

		mat.mainTextureOffset	= iv;
	}
}
