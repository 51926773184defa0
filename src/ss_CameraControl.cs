using UnityEngine;

public class ss_CameraControl : MonoBehaviour {
	public const int		MODE_FREE		= 0;		// カメラモード：フリー.
	public const int		MODE_NORMAL		= 1;		// カメラモード：通常.
	public const int		MODE_RIGHT		= 2;		// カメラモード：右.
	public const int		MODE_LEFT		= 3;		// カメラモード：左.
	public const int		MODE_BACK		= 4;		// カメラモード：後.
	public const int		MODE_VIEW		= 5;
	public const int		MODE_FOLLOW		= 5;
	public const int		MODE_ORTHO_MOVE	= 6;
	public const int		MODE_VALUE		= 6;

	public float			m_speed				= 1;	// 動くスピード.
	public float			m_speed_pinch		= 1;
	public float			m_speed_ortho_size	= 0.035f;// サイズ移行スピード.
	public float			m_ortho_size_min	= 5;
	public float			m_ortho_size_max	= 30;
	public bool				m_ortho_panel_mode	= false;
	public GameObject		m_target			= null;	// 追尾する目標.
	public int				m_mode_default		= 1;	// 初期化時に動くモード.
	public Vector3			m_target_offset_fixed	= Vector3.zero;

	private ss_SystemPad			m_pad		= null;
	private ss_ObjectMove			m_move		= null;
	private ss_SystemTouchSlide		m_touch		= null;
	private Vector3					m_lookat	= Vector3.zero;
	private Vector3					m_pos_default	= Vector3.zero;
	private Vector3					m_target_offset	= Vector3.zero;
	private int						m_mode		= MODE_FREE;
	private float					m_ortho_size_aim	= 0;
	private float					m_ortho_size_move	= 0.035f;
	private Vector2					m_ortho_pos_limit	= Vector2.zero;
	private Vector2					m_ortho_hand_vect	= Vector2.zero;
	private bool					m_ctrl_enable	= true;

	void Awake () {
		m_pos_default	= transform.localPosition;
		m_pad		= ss_uo.GetPad();
		m_move		= gameObject.GetComponent<ss_ObjectMove>();
		m_touch		= gameObject.GetComponent<ss_SystemTouchSlide>();

		m_ortho_size_aim	= GetComponent<Camera>().orthographicSize;
		m_ortho_size_move	= m_speed_ortho_size;
	}

	void Start () {
		SetMode(m_mode_default);
	}

	void Update () {

	}

	void LateUpdate () {
		// コントロールが効かない時には、何もしない.
		if(m_ctrl_enable == false) { return; }

		// PAD制御に設定されていたら、モード変更する.
		if(m_pad) {
			if(m_pad.CheckTrigger(ss_SystemPad.BUTTON_D_BIT)) {
				SetMode((m_mode + 1) % MODE_VALUE);
			} else
			// パッド制御.
			if(m_pad.CheckTrigger(ss_SystemPad.BUTTON_U_BIT)) {
				SetMode(MODE_NORMAL);
			} else
			if(m_pad.CheckTrigger(ss_SystemPad.BUTTON_R_BIT)) {
				SetMode(MODE_RIGHT);
			} else
			if(m_pad.CheckTrigger(ss_SystemPad.BUTTON_L_BIT)) {
				SetMode(MODE_LEFT);
			} else
			if(m_pad.CheckTrigger(ss_SystemPad.BUTTON_K_BIT)) {
				SetMode(MODE_BACK);
			} else
			if(m_pad.CheckTrigger(ss_SystemPad.BUTTON_I_BIT)) {
				SetMode(MODE_VIEW);
			} else
			if(m_pad.CheckTrigger(ss_SystemPad.BUTTON_SELECT_BIT)) {
				SetMode(MODE_FREE);
			}

			// モードに従って動く.
			switch(m_mode) {
			case MODE_FREE:
				UpdateFree();
				break;
			
			case MODE_VIEW:
				UpdateFollow();
				break;
			
			case MODE_ORTHO_MOVE:
				UpdateOrthoMove();
				break;

			default:
				UpdateNormal();
				break;
			}
		}
	}

	public void Reset() {
		transform.localPosition	= m_pos_default;

		if(m_move) {
			m_move.Reset();
		}
		m_target				= null;
	}

	public int GetMode() { return m_mode; }
	public void SetMode(int mode) {
		switch(mode) {
		case MODE_NORMAL:	m_lookat	= new Vector3(0,   2, -10); break;
		case MODE_RIGHT:	m_lookat	= new Vector3(10,  5,   0); break;
		case MODE_LEFT:		m_lookat	= new Vector3(-10, 5,   0); break;
		case MODE_BACK:		m_lookat	= new Vector3(0,   8, -10); break;
		case MODE_VIEW:		m_lookat	= new Vector3(0,  20, -40); break;
		}

		m_mode		= mode;
	}

	private void UpdateNormal() {
		float		speed	= m_speed;		// 動くスピード.

		if(m_pad.CheckPress(ss_SystemPad.BUTTON_SHIFT_BIT)) {
			if(m_pad.CheckPress(ss_SystemPad.BUTTON_UP_BIT)) {
				m_lookat.y	+= speed;
			} else if(m_pad.CheckPress(ss_SystemPad.BUTTON_DOWN_BIT)) {
				m_lookat.y	-= speed;
			}
		} else if(m_pad.CheckPress(ss_SystemPad.BUTTON_CTRL_BIT)) {
			if(m_pad.CheckPress(ss_SystemPad.BUTTON_UP_BIT)) {
				m_lookat.z	+= speed;
			} else if(m_pad.CheckPress(ss_SystemPad.BUTTON_DOWN_BIT)) {
				m_lookat.z	-= speed;
			}
		}

		if(m_target == null) { return; }

		// モード時変化移動.
		transform.position		= m_target.transform.position;
		transform.rotation		= m_target.transform.rotation;
		transform.Translate(m_lookat);

		// 見る位置は固定.
		transform.LookAt(m_target.transform.position);
	}

	private void UpdateFree() {
		float		speed	= m_speed;		// 動くスピード.

		if(!m_pad.CheckPress(ss_SystemPad.BUTTON_SHIFT_BIT)) {
			if(m_pad.CheckPress(ss_SystemPad.BUTTON_CTRL_BIT)) {
				if(m_pad.CheckPress(ss_SystemPad.BUTTON_UP_BIT)) {
					transform.Translate(0, 0, speed);
				} else if(m_pad.CheckPress(ss_SystemPad.BUTTON_DOWN_BIT)) {
					transform.Translate(0, 0, -speed);
				}
				if(m_pad.CheckTrigger(ss_SystemPad.BUTTON_R2_BIT)) {
					transform.position	= new Vector3(0,0,0);
				}
			} else {
				if(m_pad.CheckPress(ss_SystemPad.BUTTON_UP_BIT)) {
					transform.Translate(0, speed, 0);
				} else if(m_pad.CheckPress(ss_SystemPad.BUTTON_DOWN_BIT)) {
					transform.Translate(0, -speed, 0);
				}
				if(m_pad.CheckPress(ss_SystemPad.BUTTON_RIGHT_BIT)) {
					transform.Translate(speed, 0, 0);
				} else if(m_pad.CheckPress(ss_SystemPad.BUTTON_LEFT_BIT)) {
					transform.Translate(-speed, 0, 0);
				}
			}
		} else {
			if(m_pad.CheckPress(ss_SystemPad.BUTTON_UP_BIT)) {
				transform.Rotate(-speed, 0, 0);
			} else if(m_pad.CheckPress(ss_SystemPad.BUTTON_DOWN_BIT)) {
				transform.Rotate(speed, 0, 0);
			}
			if(m_pad.CheckPress(ss_SystemPad.BUTTON_RIGHT_BIT)) {
				transform.Rotate(0, speed, 0);
			} else if(m_pad.CheckPress(ss_SystemPad.BUTTON_LEFT_BIT)) {
				transform.Rotate(0, -speed, 0);
			}
		}
	}

	private void UpdateFollow() {
		if(m_move == null) { return; }
		if(m_target == null) { return; }

		Vector3		put	= m_target.transform.localPosition;

		// コンバートしてやる必要がある.カメラの位置から見たローカル.
		if(m_target.transform.parent) {
			if(m_target.transform.parent.name.CompareTo(ss_uo.ROOT_MAIN_3D) != 0) {
				// ターゲットが3Dのrootでなければ加算する.
				put	+= m_target.transform.parent.localPosition;
			}

			// 固定のオフセット.
			if(m_target_offset_fixed.sqrMagnitude != 0) {
				put		+= m_target_offset_fixed;
			}

			// カメラ位置の微調整.
			if(m_target_offset.sqrMagnitude != 0) {
				put		+= m_target_offset;
			}
		}

		put.z	= transform.localPosition.z;

		m_move.Move(put);
	}

	private void UpdateOrthoMove() {
		if(m_touch == null) { return; }

		float		size;

		// ピンチイン/アウトは、サイズ指定に変更する.
		if(m_touch.IsPinchIn()) {
			m_ortho_size_aim	= Mathf.Clamp(m_ortho_size_aim - m_speed_pinch, m_ortho_size_min, m_ortho_size_max);
		} else if(m_touch.IsPinchOut()) {
			m_ortho_size_aim	= Mathf.Clamp(m_ortho_size_aim + m_speed_pinch, m_ortho_size_min, m_ortho_size_max);
		}

		// サイズを変更。指定のサイズに徐々に変更する.
		if(m_ortho_size_aim != GetComponent<Camera>().orthographicSize) {
			size	= m_ortho_size_move;
			if(GetComponent<Camera>().orthographicSize > m_ortho_size_aim) {
				if(GetComponent<Camera>().orthographicSize - m_ortho_size_aim < size) {
					size	= -(GetComponent<Camera>().orthographicSize - m_ortho_size_aim);
				} else {
					size	= -size;
				}
			} else {
				if(m_ortho_size_aim - GetComponent<Camera>().orthographicSize < size) {
					size	=  m_ortho_size_aim - GetComponent<Camera>().orthographicSize;
				}
			}

			GetComponent<Camera>().orthographicSize	+= size;
		}

		// ピンチ中は、移動を止める.
		if(m_touch.IsPinchBusy()) { return; }

		Vector2		put		= new Vector2();

		// 動きを制御しやすいように、常に指を移動して変化があるように見せる.
		if(GetOrthoMoveHand(ref put)) {
		} else {
			// マウスをクリックして移動したとき.
			if(Input.GetMouseButtonDown(0)) {
				Vector2	pos	= m_pad.GetTouchPos();

				if(m_touch.Area.Contains(pos) || !m_touch.AreaCheck) {
					put			= GetOrthoMoveDir(pos);
				}
			}
		}

		// 移動させる.
		if(put.sqrMagnitude != 0) {
			//「奥ボタン」所定のターゲットを移動させます.
			if(m_ortho_panel_mode) {
				put	*= -GetComponent<Camera>().orthographicSize;	// サイズをかけて調節
			}
#if UNITY_EDITOR
			Debug.Log("タッチ移動マイナス値" + put);
#endif
			GameObject targObj = m_target;
			
			if(targObj)
			{
				Vector3 targPos = targObj.transform.localPosition;
			
				if(m_ortho_pos_limit.sqrMagnitude == 0)
				{
					targPos.x += put.x;
					targPos.y += put.y;
				}
				else
				{
					targPos.x = Mathf.Clamp(targPos.x + put.x, -m_ortho_pos_limit.x, m_ortho_pos_limit.x);
					targPos.y = Mathf.Clamp(targPos.y + put.y, -m_ortho_pos_limit.y, m_ortho_pos_limit.y);
				}
			
				targObj.transform.localPosition = targPos;
			
#if UNITY_EDITOR
				Debug.Log("ボード位置" + targObj.transform.localPosition);
#endif
			}
		}

		// 動きを制御しやすいようにボード固定する。
		if(!m_ortho_panel_mode) {
			UpdateFollow();
		}
	}

	// 変質した動きをとる.
	//	1:早く動いた時、指の動きの2倍移動。早く動いた分の動きをキャンセルするまで2倍の動きが続く。
	//	2:指を動かしていない時は、1:の処理が終わるまで好きな方向に勝手に移動する。速度は0.1倍。
	private bool GetOrthoMoveHand(ref Vector2 val) {
		Vector2		speed	= Vector2.zero;

		// 話していない時、徐々に戻る.

		// 戻り側の時、ぶれを少なく.
		if(m_ortho_hand_vect.sqrMagnitude != 0) {
			if(m_ortho_hand_vect.sqrMagnitude > 1) {
				speed	= m_ortho_hand_vect *0.1f;
			} else {
				speed	= m_ortho_hand_vect;
			}
		}

		// 現在のタッチ状態でスピードが変わる.
		if(Input.touchCount == 1) {
			Vector2			pos	= m_pad.GetTouchPos();

			if(m_touch.Area.Contains(pos) || !m_touch.AreaCheck) {
				Touch	touch = Input.GetTouch(0);

				if(touch.deltaPosition.sqrMagnitude >= speed.sqrMagnitude) {
					m_ortho_hand_vect	+= touch.deltaPosition *0.5f;
					val					= touch.deltaPosition * -m_speed;

					return true;
				}
			}
		}

		// 戻った.
		if(speed.sqrMagnitude != 0) {
			m_ortho_hand_vect	-= speed;
			val					= speed * -m_speed;

			return true;
		}

		return false;
	}

	private Vector2 GetOrthoMoveDir(Vector2 pos) {
		Vector2	me		= new Vector2(Screen.width/2f, Screen.height/2f);
		Vector2	basic	= new Vector2(0, 1);
		float	angle	= Vector2.Angle(basic, pos - me);

		if(pos.x < me.x) { angle	= 180 + (180 - angle); }

		int		sector	= (int)(angle / 22.5f);
		int		dir		= 0;

		if(sector == 0 || sector == 15) {
			dir		= 0;
		} else {
			dir		= ((sector-1) / 2) + 1;
		}
		Vector2	val		= Vector2.zero;
		float	speed	= m_speed * 4;

		switch(dir) {
		case 0:
		case 1:
		case 7: val.y += speed; break;
		case 3:
		case 4:
		case 5: val.y -= speed; break;
		}
		switch(dir) {
		case 1:
		case 2:
		case 3: val.x += speed; break;
		case 5:
		case 6:
		case 7: val.x -= speed; break;
		}

		return val;
	}

	public void SetPositionFollow(Vector3 pos) {
		transform.localPosition	= pos;

		// ビューボードのカメラを、同じ位置に移動させる.
		GameObject		target	= ss_uo.GetObject(ss_uo.ROOT_MAIN_3D, "CameraOutFollow", true);
		if(target) {
			target.transform.localPosition	= pos;
		}
	}

	public bool IsMoveBusy() {
		if(m_move) {
			return m_move.IsBusy();
		}
		return false;
	}

	public void SetTargetOffset(float tx, float ty, float tz) { SetTargetOffset(new Vector3(tx, ty, tz)); }
	public void SetTargetOffset(Vector3 offset) { m_target_offset = offset; }
	public Vector3 GetTargetOffset() { return m_target_offset; }

	public void SetOrthoSize(float scale) { GetComponent<Camera>().orthographicSize = scale; m_ortho_size_aim = scale; }
	public void SetOrthoAim(float aim) { m_ortho_size_aim = aim; }
	public float GetOrthoSize() { return GetComponent<Camera>().orthographicSize; }
	public bool IsOrthoSizeChange() { return m_ortho_size_aim != GetComponent<Camera>().orthographicSize; }
	public void SetOrthoSizeSpeed() { SetOrthoSizeSpeed(m_speed_ortho_size); }
	public void SetOrthoSizeSpeed(float speed) { m_ortho_size_move = speed; }
	public void SetOrthoPosLimit(Vector2 limit) { m_ortho_pos_limit = limit; }

	public void SetControlEnable(bool enable) { m_ctrl_enable = enable; }
	public bool GetControlEnable() { return m_ctrl_enable; }
}
