/*
 * Scrolls a renderer's main texture offset by MoveSpeed in each FixedUpdate while playing. The
 * step is scaled by elapsed frames from the shared fps manager and by SPEED_RATE. Each axis wraps
 * to stay near -1..1, and playback starts in Start when PlayDefault is set.
 */
using UnityEngine;

public class ss_AnimeTextureTiling : MonoBehaviour {
	public Vector2	MoveSpeed		= Vector2.zero;	// テクスチャの移動方向.
	public bool		PlayDefault		= true;			// 最初から再生するかどうか.

	private ss_ManageFps		m_fps	= null;
	private bool				m_play	= false;		// 再生中かどうか.

	public static float			SPEED_RATE	= 0.001f;	// スピード調節用.

	void Awake() {
		m_fps	= ss_uo.GetFps();
	}

	// Use this for initialization
	void Start () {
		if(PlayDefault) {
			Play();
		}
	}

	void FixedUpdate() {
		// 再生中のみ更新する.
		if(true == m_play) {
			// リジッドボディーを使わなくても同じように動く.経過時間.
			float		passed	= m_fps.GetPassedFrame();
			// 使用するマテリアル
			Vector2		offset	= GetComponent<Renderer>().material.mainTextureOffset + (MoveSpeed * passed) * SPEED_RATE;

			offset.x	= ClampOffset(offset.x);
			offset.y	= ClampOffset(offset.y);

			GetComponent<Renderer>().material.mainTextureOffset	= offset;
		}
	}

	// 範囲外になる時、初めに戻す.
	private float ClampOffset(float val) {
		// Removes one whole tile, e.g. 1.3 becomes 0.3; under repeat wrapping the image looks the
		// same.
		while(val > 1.0f) {
			val	-= 1.0f;
			if(val <= 1.0f) { return val; }
		}

		while(val < -1.0f) {
			val	+= 1.0f;
			if(val >= -1.0f) { return val; }
		}

		return val;
	}

	public bool IsPlay() { return m_play; }
	public void Play() { m_play = true; }
	public void Stop() { m_play = false; }
}
