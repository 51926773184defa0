/*
 * Each FixedUpdate, puts this object where Target appears through TargetCamera, mapping that
 * screen point into SelfCamera's world space, with Camera.main used when SelfCamera is unset. If
 * the target's viewport position leaves the OutsideView rectangle or lies at or behind
 * TargetCamera's near plane, the object is parked just behind SelfCamera instead. IsOutside
 * reports which case applied last.
 */
using UnityEngine;

public class ss_CameraScreenSync : MonoBehaviour {
	public Camera		TargetCamera		= null;				// 画面位置が同期するターゲット.
	public GameObject	Target				= null;				// 位置が同期するターゲット.
	public Camera		SelfCamera			= null;				// このカメラ.
	public Vector3		Offset				= Vector3.zero;		// 位置がオフセットされる値.
	public Vector2		OutsideViewMin		= new Vector2(-0.2f,-0.2f);
	public Vector2		OutsideViewMax		= new Vector2(1.2f, 1.2f);

	private Vector3		m_default_pos		= Vector3.zero;
	private bool		m_outside			= false;

	void Start () {
		// Starting z, kept so that orthographic placement holds this depth.
		m_default_pos		= transform.position;
	}

	void FixedUpdate () {
		Vector3		put			= Vector3.zero;
		Camera		self_camera	= SelfCamera;		// セルフカメラがnullの時は、メインカメラに変更.

		if(self_camera == null) {
			self_camera	= Camera.main;
		}

		var			inside		= TargetCamera.WorldToViewportPoint(Target.transform.position);
		// ビューポートの領域外に出たとき.
		if(		inside.x <= OutsideViewMin.x || inside.x >= OutsideViewMax.x ||
				inside.y <= OutsideViewMin.y || inside.y >= OutsideViewMax.y ||
				inside.z <= TargetCamera.nearClipPlane) {
			put	= self_camera.transform.position;
			// Puts the object behind the camera's near plane, out of the view.
			put.z	-= Mathf.Abs(self_camera.nearClipPlane);

			// 射影の場合、z軸に-100の値を追加.
			if(self_camera.orthographic) {
				put.z	-= 100;
			}

			m_outside		= true;
		} else {
			// 通常の場合.
			var		target_pos	= TargetCamera.WorldToScreenPoint(Target.transform.position + Offset);
			// The screen point's z is the target's distance from TargetCamera, and
			// ScreenToWorldPoint uses it as the depth in front of SelfCamera.
			put			= self_camera.ScreenToWorldPoint(target_pos);

			// 射影の場合は、射影で動かす.
			if(self_camera.orthographic) {
				// 動きが分かるように保持しておいた初期のz値で固定.
				put.z	= m_default_pos.z;
			}

			m_outside		= false;
		}

		transform.position = put;
	}

	//--------------------------------------------
	// trueはビューポート外に出ている判定.通常なら画面外.
	//--------------------------------------------
	public bool IsOutside() { return m_outside; }
}
