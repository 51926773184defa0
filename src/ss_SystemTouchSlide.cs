/*
 * Reads touch or mouse input each frame and turns it into one-frame swipe, flick, tap, double-tap,
 * press and pinch states that other code polls through the Is and Get methods. Update runs
 * UpdateTap, then UpdatePinch, then the swipe logic. The swipe logic stores a start position and,
 * after SLIDE_START_FRAME held frames, reports a direction and step count once movement passes
 * REACTION_MIN, then measures again from the next frame's position. On release, a quick enough
 * move becomes a flick. Distances are scaled to BASE_SCREEN_SIZE, and Start converts Area from
 * screen fractions to pixels.
 */
using UnityEngine;

//-------------------------------------------------------------------
// スワイプ判定を扱うクラス
public class ss_SystemTouchSlide : MonoBehaviour {
	enum Pinch {
		NONE,
		IN,
		OUT,
	}
	public enum Rotation {
		DEG_0,
		DEG_90,
		DEG_180,
		DEG_270,
	}
	public enum Slide {
		NONE,
		LEFT,
		RIGHT,
		UP,
		DOWN,
	}
	/// <summary>
	/// Reference resolution. Start divides it by the screen size so that the pixel thresholds are
	/// in reference pixels.
	/// </summary>
	public Vector2	BASE_SCREEN_SIZE = new Vector2( 640f, 1136f );

	// スワイプ方向判定の距離効果[px]
	public float	REACTION_MIN = 15.0f;
	// フリック判定の距離効果[px]
	public float	REACTION_FLICK = 30.0f;
	// ストロングフリック判定の距離効果[px]
	public float	REACTION_FLICK_ST = 50.0f;
	// 移動判定時の移動距離[px]
	public float	SLIDE_SIZE = 20.0f;
	// 移動判定開始フレーム数
	public int		SLIDE_START_FRAME = 15;
	// フリック判定開始フレーム数
	public int		FLICK_END_FRAME = 15;
	// スライドとフリックを分ける
	public bool		DivideSlideAndFlick = true;
	// 方向補正
	public Rotation	DirRotation = Rotation.DEG_0;

	// 有効エリアフラグ
	public bool		AreaCheck = true;
	// 有効エリア（%）
	public Rect		Area = new Rect( 0.35f, 0.50f, 0.30f, 0.35f );

	enum Tap {
		NONE,
		SINGLE,
		DOUBLE,
		RELEASE,
	}
	// タップ判定時間
	public int		PadTapFrame = 10;
	// タップ判定最短時間
	public int		PadTapMinFrame = 2;
	// ダブルタップ判定時間
	public int		PadDoubleFrame = 10;
	// タップ判定の移動幅[px]
	public float	PadTapDeltaMax = 1.00f;
	// スライド開始前なら移動幅[px]
	public float	PadTapDeltaMaxThanSlide	= 0.00f;

	/// <summary>
	/// Frames the current press has lasted, or 0 when nothing is pressed.
	/// </summary>
	int				m_tap_frame		= 0;
	/// <summary>
	/// Frames since the last single tap, capped at 10000, used for the double-tap window.
	/// </summary>
	int				m_double_frame	= 0;
	Tap				m_tap			= Tap.NONE;
	Vector2			m_tap_delta_pos	= Vector2.zero;
	/// <summary>
	/// Set while a touch inside the area is held, so the tap test runs on the first frame after the
	/// touch ends.
	/// </summary>
	bool			m_tap_touch		= false;

	// 押しっぱなしリセットフレーム数
	public int		PadPressResetFrame = 20;

	/// <summary>
	/// Cycles through 1 to PadPressResetFrame-1 and wraps to 0 while held. IsPressTrigger is
	/// therefore true when the press starts and again every PadPressResetFrame frames: with 20, on
	/// frames 1, 21, 41 and so on.
	/// </summary>
	int				m_press_frame = 0;

	// 2点間の判定距離[px]
	public float	PinchDistance = 2f;

	/// <summary>
	/// Distance at the start of a pinch. 0 means no pinch is being measured.
	/// </summary>
	float			m_pinch_dist = 0f;
	Pinch			m_pinch = Pinch.NONE;

	Slide			m_slide				= Slide.NONE;
	Slide			m_slide_past		= Slide.NONE;
	/// <summary>
	/// Frames since swipe measurement started. It resets to 0 after each reported direction and on
	/// release.
	/// </summary>
	int				m_slide_frame		= 0;
	int				m_slide_count		= 0;
	int				m_slide_count_past	= 0;
	int				m_flick_frame		= 0;
	Vector2			m_slide_pos			= new Vector2( 0f, 0f );
	/// <summary>
	/// Last held position, used as the flick end point on release.
	/// </summary>
	Vector2			m_touch_rest		= new Vector2( 0f, 0f );
	bool			m_flick				= false;
	bool			m_flick_st			= false;

	public TextMesh		DebugText = null;

	/// <summary>
	/// Multiplier from screen pixels to BASE_SCREEN_SIZE pixels: on a 1280-pixel-wide screen, x is
	/// 0.5.
	/// </summary>
	Vector2			m_screen_rate = new Vector2( 1f, 1f );

	//-------------------------------------------------------------
	void Start() {
		float sw = Screen.width;
		float sh = Screen.height;

		float pos_x = ss_u.Clamp( Area.x * sw ,		0f, sw );
		float pos_y = ss_u.Clamp( Area.y * sh ,		0f, sh );
		float size_x = ss_u.Clamp( Area.width * sw ,	0f, sw );
		float size_y = ss_u.Clamp( Area.height * sh, 	0f, sh );

		// From here on Area is in screen pixels, each part cut to the screen size.
		Area.Set( pos_x, pos_y, size_x, size_y );

		m_screen_rate.x = BASE_SCREEN_SIZE.x / sw;
		m_screen_rate.y = BASE_SCREEN_SIZE.y / sh;

		ss_u.PRINT( this.gameObject.name + " screen rate : " + m_screen_rate.ToString() );

		if( DebugText ) {
			DebugText.text = "";
		}
	}

	//-------------------------------------------------------------
	void Update() {
		// While paused nothing is updated, so the results of the last updated frame stay readable.
		if( ss_ManageFps.IsPause() ) { return; }

		UpdateTap();
		UpdatePinch();

		{
		// Swipe results last one frame: direction, count and both flick flags are cleared on every
		// update.
		m_slide = Slide.NONE;

			m_slide_count = 0;
			m_flick		= false;
			m_flick_st	= false;

			Vector2 pos = new Vector2( 0f, 0f );
			if( GetTouchPos( ref pos ) ) {
				// タッチ中
				if( m_slide_frame == 0 ) {
					// The first touch frame, or the first frame after a reported swipe, becomes
					// the start point.
					m_slide_pos = pos;
				}
				m_slide_frame++;
				m_flick_frame++;

				// 押しっぱなし
				m_press_frame++;
				if( m_press_frame >= PadPressResetFrame ) { m_press_frame = 0; }

				// スワイプ開始してから
				if( m_slide_frame >= SLIDE_START_FRAME ) {
					Vector2 dist = pos -  m_slide_pos;
					float size = 0f;
					Slide dir = GetVecDir( dist, REACTION_MIN, ref size );
					if( dir != Slide.NONE ) {
						m_slide = dir;
						// Number of SLIDE_SIZE steps past REACTION_MIN. With 15 and 20, a 60-pixel
						// move gives (60-15)/20+1 = 3.
						m_slide_count = (int)( ( size - REACTION_MIN ) / SLIDE_SIZE ) + 1;
						m_slide_frame = 0;
					}
				}
				m_touch_rest = pos;
			} else {
				// リリース
				if( m_flick_frame > 0 ) {
					if( DivideSlideAndFlick ) {
						// スライドとフリックの判定を分ける場合
						if( m_flick_frame < FLICK_END_FRAME ) {
							Vector2 dist = m_touch_rest -  m_slide_pos;
							float size = 0f;
							Slide dir = GetVecDir( dist, REACTION_FLICK, ref size );
							if( dir != Slide.NONE ) {
								m_slide = dir;
								m_slide_count = 0;
								m_slide_frame = 0;
								m_flick = true;
								if( size >= REACTION_FLICK_ST ) {
									m_flick_st = true;
								}
							}
						}
					}
					m_flick_frame = 0;
				}
				m_slide_frame = 0;
				m_press_frame = 0;
			}

			// Without the split, on frames with no touch, a flick is inferred from the last
			// reported swipe count. SLIDE_SIZE 20 and count 2 give 40, which passes REACTION_FLICK
			// 30.
			if( !DivideSlideAndFlick ) {
				if( m_flick_frame == 0 ) {
					float move = m_slide_count_past * SLIDE_SIZE;
					if( move >= REACTION_FLICK ) {
						m_flick = true;
						m_slide = m_slide_past;
					}
					if( move >= REACTION_FLICK_ST ) {
						m_flick = true;
						m_flick_st = true;
						m_slide = m_slide_past;
					}
				}
			}

			if( m_slide != Slide.NONE ) {
				// Remembers the last non-empty swipe for the flick inference above.
				m_slide_past		= m_slide;
				m_slide_count_past	= m_slide_count;
			}
		}
	}

	//-------------------------------------------------------------
	void LateUpdate() {
		if( DebugText ) {
			if( m_slide != Slide.NONE ) {
				// The debug text is kept until the next swipe and is not cleared on frames without
				// one.
				DebugText.text = "slide:" + m_slide + " C:" + m_slide_count + ( IsFlick() ? " flick" : "" );
			}
		}
	}

	//-------------------------------------------------------------
	Slide GetVecDir( Vector2 vec, float min, ref float abs_val ) {
		float tmp;
		switch( DirRotation ) {
		// Rotates the move by DirRotation, so directions follow the chosen orientation. DEG_90
		// turns a move toward +x into +y, which reads as UP.
		case Rotation.DEG_90:	{ tmp = vec.x; vec.x =     -vec.y; vec.y =	tmp; break; }
		case Rotation.DEG_180:	{ vec.x *= -1; vec.y *= -1; break; }
		case Rotation.DEG_270:	{ tmp = vec.x; vec.x =  vec.y; vec.y = -tmp; break; }
		}

		float ax = Mathf.Abs( vec.x ) * m_screen_rate.x;
		float ay = Mathf.Abs( vec.y ) * m_screen_rate.y;

		// The larger scaled axis wins, and a tie goes to the vertical axis. Touch and mouse y
		// grows upward in Unity, so positive y is UP.
		if( ax > ay ) {
			if( ax >= min ) {
				// abs_val is written only when a direction is found; otherwise it is left
				// unchanged.
				abs_val = ax;
				if( vec.x > 0f ) {
					return Slide.RIGHT;
				} else {
					return Slide.LEFT;
				}
			}
		} else {
			if( ay >= min ) {
				abs_val = ay;
				if( vec.y > 0f ) {
					return Slide.UP;
				} else {
					return Slide.DOWN;
				}
			}
		}
		return Slide.NONE;
	}

	public Slide GetSlide() { return m_slide; }
	public int GetSlideCount() { return m_slide_count; }
	public Vector2 GetSlideFirstPos() { return m_slide_pos; }

	/// <summary>
	/// False on release and on the frame a swipe is reported, since both reset the counter.
	/// </summary>
	public bool IsSlideBusy() { return ( m_slide_frame > 0 ); }
	public bool IsFlick() { return m_flick; }
	public bool IsFlickStrong() { return m_flick_st; }
	/// <summary>
	/// Also true while nothing is held, because m_flick_frame is then 0.
	/// </summary>
	public bool IsFlickCheckFrame() { return ( m_flick_frame < FLICK_END_FRAME ); }

	public bool IsTap() { return ( m_tap == Tap.SINGLE || m_tap == Tap.DOUBLE ); }
	public bool IsTapDouble() { return ( m_tap == Tap.DOUBLE ); }
	public bool IsTapRelease() { return ( m_tap == Tap.RELEASE ); }

	public bool IsPressTrigger() { return ( m_press_frame == 1 ); }
	public int GetPressFrame() { return m_press_frame; }

	public bool IsPinchIn() { return ( m_pinch == Pinch.IN ); }
	public bool IsPinchOut() { return ( m_pinch == Pinch.OUT ); }
	public bool IsPinchBusy() { 
		if( m_pinch == Pinch.NONE ) {
			// A pinch measurement still in progress counts as busy.
			return ( m_pinch_dist != 0 );
		}
		return true;
	}

	//-------------------------------------------------------------
	public void Reset() {
		m_slide			= Slide.NONE;
		m_slide_frame	= 0;
		m_slide_count	= 0;
		m_press_frame	= 0;
		m_slide_pos		= Vector2.zero;
		m_touch_rest	= Vector2.zero;
		m_flick			= false;
		m_flick_frame	= 0;
	}

	//-------------------------------------------------------------
	public bool CheckSlidePosition( int lx, int ly, int width, int height ) {
		// Tests the swipe start point, in screen pixels, against a box that includes its left and
		// bottom edges but not its right and top.
		if( m_slide_pos.x >= lx && m_slide_pos.x < lx + width ) {
			if( m_slide_pos.y >= ly && m_slide_pos.y < ly + height ) {
				return true;
			}
		}
		return false;
	}

	//-------------------------------------------------------------
	bool GetTouchPos( ref Vector2 pos ) {
		if( Input.touchCount > 0 ) {
			if( AreaCheck ) {
				// With AreaCheck, the first touch inside Area is used, whichever finger it is;
				// touches outside are ignored.
				foreach ( Touch touch in Input.touches ) {
					if( Area.Contains( touch.position ) ) {
						pos = touch.position;
						return true;
					}
				}
			} else {
				// Without AreaCheck, only the first touch counts.
				pos = Input.touches[0].position;
				return true;
			}
		} else {
			// The mouse is read only when there are no touches at all.
			if( Input.GetMouseButton(0) ) {
				if( AreaCheck ) {
					if( !Area.Contains( Input.mousePosition ) ) {
						return false;
					}
				}
				pos = Input.mousePosition;
				return true;
			}
		}
		return false;
	}

	//-------------------------------------------------------------
	void UpdateTap() {
		Tap tap = Tap.NONE;
		bool touch = false;

		if( Input.touchCount > 0 ) {
			foreach ( Touch p in Input.touches ) {
				// タッチ開始
				if( AreaCheck ) {
					if( !Area.Contains( p.position ) ) {
						continue;
					}
				}

				// Only the first touch inside the area that is beginning or still held drives the
				// tap; ended or canceled touches are skipped.
				if( p.phase == TouchPhase.Began ) {
					m_tap_frame = 1;
					m_tap_delta_pos = Vector2.zero;

					touch = true;
					m_tap_touch = true;
					break;
				} else if( !( p.phase == TouchPhase.Ended || p.phase == TouchPhase.Canceled ) ) {
					touch = true;
					m_tap_touch = true;
					// Movement is summed over the press to tell a tap from a drag.
					m_tap_delta_pos += p.deltaPosition;
					break;
				}
			}
		} else {
			// PC
			bool enable = true;
			if( AreaCheck ) {
				enable = Area.Contains( Input.mousePosition );
			}

			if( enable ) {
				if( Input.GetMouseButtonDown(0) ) {
					m_tap_frame = 1;
					m_tap_delta_pos = Vector2.zero;

					touch = true;
				} else if( Input.GetMouseButtonUp(0) ) {
					// On PC, a tap is decided on mouse up from the frame count alone. The mouse
					// path never sets m_tap_touch, so the check below serves touches.
					if( m_tap_frame >= PadTapMinFrame && m_tap_frame <= PadTapFrame ) {
						tap = Tap.SINGLE;
					}
				} else if( Input.GetMouseButton(0) ) {
					touch = true;
				}
			}
		}

		// シングルを判定
		if( m_tap_touch ) {
			if( !touch ) {
				// The minimum is held between 1 and PadTapFrame.
				int min = Mathf.Clamp( PadTapMinFrame, 1, PadTapFrame );
				if( m_tap_frame >= min && m_tap_frame <= PadTapFrame ) {
					float dist = PadTapDeltaMax;
					// A press shorter than SLIDE_START_FRAME may use the larger
					// PadTapDeltaMaxThanSlide tolerance. A limit of 0 or less accepts any
					// movement.
					if( m_tap_frame < SLIDE_START_FRAME && dist > 0 && dist < PadTapDeltaMaxThanSlide ) {
						dist = PadTapDeltaMaxThanSlide;
					}
					if( m_tap_delta_pos.magnitude <= dist || dist <= 0 ) {
						tap = Tap.SINGLE;
					}
				}
			}
		}

		if( m_tap_frame > 0 ) {
			// 押してる間
			if( touch ) {
				m_tap_frame++;
			} else {
				// 離した
				m_tap_frame = 0;
				m_tap_delta_pos = Vector2.zero;
				m_tap_touch = false;
			}
		}

		// ダブルを判定
		if( tap == Tap.SINGLE ) {
			// A single tap within PadDoubleFrame frames of the previous single becomes a double.
			// Either way, the window counting restarts from this tap.
			if( m_double_frame > 0 && m_double_frame < PadDoubleFrame ) {
				tap = Tap.DOUBLE;
			}
			m_double_frame = 0;
		} else {
			m_double_frame = ss_u.Clampi( m_double_frame + 1, 0, 10000 );
		}
		m_tap = tap;
	}

	//-------------------------------------------------------------
	void UpdatePinch() {
		Pinch pinch	= Pinch.NONE;
		float now = 0f;

		Touch t1,t2;
		if( Input.touchCount >= 2 ){
			t1 = Input.touches[0];
			t2 = Input.touches[1];
			// With two or more touches, the distance between the first two fingers is used.
			now = Vector2.Distance( t1.position, t2.position );
		} else {
			// The right mouse button simulates a pinch. Pressing and releasing on the right half
			// goes from 1 to PinchDistance+1, a change of -PinchDistance that reads as IN. The
			// left half gives OUT.
			if( Input.GetMouseButtonDown(1) ) {
				if( Input.mousePosition.x >= ( Screen.width / 2f ) ) {
					now = 1;
				} else {
					now = ( PinchDistance + 1 );
				}
			} else if( Input.GetMouseButtonUp(1) ) {
				if( Input.mousePosition.x >= ( Screen.width / 2f ) ) {
					now = ( PinchDistance + 1 );
				} else {
					now = 1;
				}
			} else if( Input.GetMouseButton(1) ) {
				now = m_pinch_dist;
			}
		}

		if( now != 0f ) {
			if( m_pinch_dist == 0f ) {
				m_pinch_dist = now;
			} else {
				// A distance that shrinks by PinchDistance reads as OUT, and one that grows by it
				// reads as IN. After either, measuring restarts from the next frame's distance.
				float dif = m_pinch_dist - now;
				if( dif >= PinchDistance ) {
					pinch = Pinch.OUT;
					m_pinch_dist = 0f;
				} else if( dif <= -PinchDistance ) {
					pinch = Pinch.IN;
					m_pinch_dist = 0f;
				}
			}
		} else {
			// With fewer than two touches and no right-button activity, the measurement is
			// cleared.
			m_pinch_dist = 0f;
		}

		m_pinch = pinch;
	}

}
