/*
 * Slides a camera's viewport rect toward AimViewPos at MoveSpeed per elapsed frame from the shared
 * fps manager, while keeping width and height. Play either restores the rect recorded in Awake or
 * starts from a given rect. FixedUpdate then calls MoveView until it reports both axes arrived. A
 * MoveSpeed of zero never starts movement.
 */
using UnityEngine;

public class ss_CameraViewAnime : MonoBehaviour {
	public Vector2		AimViewPos			= Vector2.zero;			// カメラを水平移動して動かす場所.
	public float		MoveSpeed			= 0;					// 切り替え作業にかかる時間ではない.
	public bool			PlayDefault			= false;				// 最初から再生するかどうか.

	private Rect		m_default_view	= new Rect();				// 初期化時のビュー.
	private bool		m_play_move			= false;				// 移動中.
	private ss_ManageFps	m_fps			= null;					// 経過時間取得用.

	void Awake () {
		m_fps			= ss_uo.GetFps();
		
		// 現在のビューを、保持しておきます.
		m_default_view	= GetComponent<Camera>().rect;
	}

	void Start () {
		// Rect(0, 0, 1, 1) を基準に、使いやすい値を記入する.
		// 各種再生するための処理の初期化をいれます.
		if(PlayDefault) {
			Play();
		}
	}

	void Update () {
	}

	void FixedUpdate() {
		if(m_play_move) {
			// MoveView returns true on arrival, so the flag clears as soon as the target is
			// reached.
			m_play_move	= !MoveView();
		}
	}

	void LateUpdate () {
	}

	public bool IsBusy() { return m_play_move; }
	public Rect GetDefaultView() { return m_default_view; }

	//--------------------------------------------
	// 最初のVIEWに戻す.
	//--------------------------------------------
	public void Reset() {
		// 最初の初期値ビューに戻しておきます.
		GetComponent<Camera>().rect = m_default_view;
	}
	//--------------------------------------------
	// View移動開始、開始Viewを指定.
	//--------------------------------------------
	public void Play(Rect start_view) {
		// 最初の初期値ビューから開始します. * 表示しっぱなしなら変更されないので、必要に応じてResetしてください.
		GetComponent<Camera>().rect = start_view;
		// 移動時間が0なら動かさない.
		m_play_move	= (MoveSpeed == 0)? false : true;
	}
	//--------------------------------------------
	// View移動開始.
	//--------------------------------------------
	public void Play() {
		// Starts from the rect saved in Awake, so repeated plays always begin at the same place.
		Reset();
		// 指定したスピード分動く.
		// 移動時間が0なら動かさない.
		m_play_move	= (MoveSpeed == 0)? false : true;
	}
	//--------------------------------------------
	// View移動停止
	//--------------------------------------------
	public void Stop() {
		m_play_move	= false;
	}

	// カメラのビューを移動する処理.
	private bool MoveView() {
		// The sign of MoveSpeed is ignored, and direction comes only from AimViewPos. For example,
		// 0.01 with one elapsed frame moves each axis 0.01 of the screen.
		float	d		= Mathf.Abs(MoveSpeed) * m_fps.GetPassedFrame();	// ゲームフレームが60フレなので、60にして１を基準に考える.

		if(d > 0.0f) {
			Rect	rct	= GetComponent<Camera>().rect;
			float	x	= rct.x;
			float	y	= rct.y;

			bool	bx	= ss_u.ApproachValue(ref x, AimViewPos.x, d);
			bool	by	= ss_u.ApproachValue(ref y, AimViewPos.y, d);

			rct.Set(x, y, rct.width, rct.height);
			GetComponent<Camera>().rect = rct;

			// Movement ends only when ss_u.ApproachValue returns true for both x and y.
			return (bx && by) ? true : false;
		}

		// When no time has passed, the move continues unless MoveSpeed is zero.
		return (MoveSpeed == 0)? true : false;
	}
}
