/*
 * Unity-style tests that build small object scenes, step them a set number of frames and check the
 * positions, rotations, texture offsets and camera rects the components produce. Each test starts
 * with Host.Begin, creates objects and components through the helpers below, then alternates frame
 * stepping with input changes and assertions. The helpers share one pattern: Go places an object
 * at a local position, Host.Add attaches a component and runs its setup action, and F hands a
 * frame count to Host.Frames. The first group of tests shows each component's main use, and the
 * second pins down edge cases such as stop and restart, limits, fallbacks and pause.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The jobs: cameras, sprite and texture animation, object moves, follows and child search.
public class ObjectJobsTest {
	/// <summary>
	/// Position is set after parenting, so x, y and z are always local to the parent when one is
	/// given.
	/// </summary>
	static GameObject Go( string n, float x = 0, float y = 0, float z = 0, GameObject parent = null ) {
		var g = new GameObject( n );
		if ( parent ) g.transform.SetParent( parent.transform );
		g.transform.localPosition = V( x, y, z );
		return g;
	}
	/// <summary>
	/// Passes when the distance between the two vectors is at most tol, so the error may be spread
	/// over all three axes.
	/// </summary>
	static void Near( Vector3 e, Vector3 a, float tol = 0.01f ) {
		Assert.True( ( e - a ).magnitude <= tol, $"want {e.x},{e.y},{e.z} got {a.x},{a.y},{a.z}" );
	}
	static void F( int n ) { Host.Frames( n ); }
	static Vector3 V( float x, float y, float z = 0 ) { return new Vector3( x, y, z ); }
	static Vector3 P( Component c ) { return c.transform.localPosition; }
	static Vector3 W( Component c ) { return c.transform.position; }
	static Vector3 P( GameObject g ) { return g.transform.localPosition; }
	static void Near( float e, float a, float tol = 0.01f ) { Assert.InRange( a, e - tol, e + tol ); }
	// Held for n frames, then let go for one.
	static void Key( KeyCode k, int n = 1 ) {
		Input.SetKey( k, true ); F( n ); Input.SetKey( k, false ); F( 1 );
	}
	/// <summary>
	/// The button is pressed for one frame and released without stepping another frame, so the
	/// release shows on the next step.
	/// </summary>
	static void Click( int b, float x, float y ) {
		Input.mousePosition = V( x, y ); Input.SetMouseButton( b, true ); F( 1 ); Input.SetMouseButton( b, false );
	}
	/// <summary>
	/// Builds a camera at z -10 with orthographic size 10, plus the move, touch slide and control
	/// components, and gives the control its target and starting mode.
	/// </summary>
	static ss_CameraControl Cam( GameObject target, int mode ) {
		var go = Go( "Cam", 0, 0, -10 );
		Host.Add<Camera>( go, c => c.orthographicSize = 10 );
		Host.Add<ss_ObjectMove>( go );
		Host.Add<ss_SystemTouchSlide>( go );
		return Host.Add<ss_CameraControl>( go, c => { c.m_target = target; c.m_mode_default = mode; } );
	}
	/// <summary>
	/// Adds an ss_ObjectMove to the object first, then the component T configured by set.
	/// </summary>
	static T Mover<T>( GameObject go, System.Action<T> set ) where T : Component {
		Host.Add<ss_ObjectMove>( go );
		return Host.Add( go, set );
	}
	/// <summary>
	/// Unit i gets px = i and color red 0.1 * i; only PINGPONG patterns use colour, and each has
	/// BaseFrame 2.
	/// </summary>
	static ss_AnimePatternData Pat( string name, ss_AnimePatternData.Type t, int n ) {
		var d = new ss_AnimePatternData { Name = name, PlayFormat = t, BaseFrame = 2, UseColor = t == ss_AnimePatternData.Type.PINGPONG };
		for ( int i = 0; i < n; i++ ) d.PatternUnit.Add( new ss_AnimePatternUnit { px = i, py = 1, color = new Color( 0.1f * i, 0, 0, 1 ) } );
		return d;
	}
	/// <summary>
	/// Patterns are added in the order loop, once, pingpong, so they are numbers 0, 1 and 2.
	/// </summary>
	static ss_AnimePattern Anime() {
		return Host.Add<ss_AnimePattern>( Host.Add<Renderer>( Go( "Sprite" ) ).gameObject, a => {
			a.Pattern.Add( Pat( "loop", ss_AnimePatternData.Type.LOOP, 3 ) );
			a.Pattern.Add( Pat( "once", ss_AnimePatternData.Type.ONESHOT, 2 ) );
			a.Pattern.Add( Pat( "pingpong", ss_AnimePatternData.Type.PINGPONG, 3 ) );
		} );
	}
	static Vector2 Offset( Component c ) { return c.GetComponent<Renderer>().material.mainTextureOffset; }

	//=== jobs ===
	[Fact]
	public void CameraControl() {
		Host.Begin();
		var t = Go( "T", 1, 0, 0 );
		var c = Cam( t, ss_CameraControl.MODE_NORMAL );
		F( 1 );
		// In normal mode the camera sits at the target plus (0, 2, -10): target (1, 0, 0) gives
		// (1, 2, -10).
		Near( V( 1, 2, -10 ), W( c ) );
		Key( KeyCode.Keypad6 );
		Assert.Equal( ss_CameraControl.MODE_RIGHT, c.GetMode() );
		Near( V( 11, 5 ), W( c ) );
		Key( KeyCode.Keypad0 );
		Assert.Equal( ss_CameraControl.MODE_LEFT, c.GetMode() );
		Near( V( -9, 5 ), W( c ) );
		Key( KeyCode.Keypad2 );
		Near( V( 1, 8, -10 ), W( c ) );
		Key( KeyCode.Keypad5 );
		Assert.Equal( ss_CameraControl.MODE_VIEW, c.GetMode() );
		t.transform.localPosition = V( 3, 4 );
		F( 90 );
		Near( V( 3, 4, -10 ), W( c ) );
		Key( KeyCode.Backspace );
		Assert.Equal( ss_CameraControl.MODE_FREE, c.GetMode() );
		// The follow view hangs under the ROOT_MAIN_3D object and is inactive, yet
		// SetPositionFollow still moves it along with the camera.
		var view = Go( "CameraOutFollow", 0, 0, 0, Go( ss_uo.ROOT_MAIN_3D ) );
		view.SetActive( false );
		c.SetPositionFollow( V( 7, 8, 9 ) );
		Assert.Equal( V( 7, 8, 9 ), P( c ) );
		Assert.Equal( V( 7, 8, 9 ), P( view ) );
	}

	[Fact]
	public void CameraViewMove() {
		Host.Begin();
		var go = Go( "Cam" );
		Host.Add<Camera>( go );
		var v = Host.Add<ss_CameraViewAnime>( go, a => { a.AimViewPos = new Vector2( 0.5f, 0.25f ); a.MoveSpeed = 0.05f; a.PlayDefault = true; } );
		// At speed 0.05 the rect x moves 0.3 in 6 frames, so it reaches 0.5 within the 18 frames
		// stepped.
		F( 6 );
		Near( 0.3f, go.GetComponent<Camera>().rect.x );
		Assert.True( v.IsBusy() );
		F( 12 );
		Assert.Equal( new Rect( 0.5f, 0.25f, 1, 1 ), go.GetComponent<Camera>().rect );
		Assert.False( v.IsBusy() );
	}

	[Fact]
	public void ScreenSync() {
		Host.Begin();
		var wc = Host.Add<Camera>( Go( "World", 0, 0, -10 ), c => { c.orthographic = true; c.orthographicSize = 5; } );
		var uc = Host.Add<Camera>( Go( "Ui", 100, 0, -10 ), c => { c.orthographic = true; c.orthographicSize = 10; } );
		var t = Go( "T", 2, 1, 0 );
		var s = Host.Add<ss_CameraScreenSync>( Go( "Label", 0, 0, 5 ), c => { c.TargetCamera = wc; c.Target = t; c.SelfCamera = uc; c.Offset = V( 1, 0 ); } );
		F( 2 );
		// Expected x 106 is the UI camera's x 100 plus (target 2 + offset 1) times the size ratio
		// 10 / 5, y is 1 times 2, and z keeps the label's 5.
		Near( V( 106, 2, 5 ), W( s ) );
		Assert.False( s.IsOutside() );
		t.transform.position = V( 50, 0 );
		F( 2 );
		Assert.True( s.IsOutside() );
		Near( V( 100, 0, -110.3f ), W( s ) );
	}

	[Fact]
	public void SpriteAnimation() {
		Host.Begin();
		var a = Anime();
		Assert.Equal( new Vector2( 0, 0.5f ), Offset( a ) );
		Assert.Equal( new Vector2( 0.25f, 0.25f ), a.GetComponent<Renderer>().material.mainTextureScale );
		// BaseFrame 2 means one pattern unit per two frames, so px 1 gives x 0.25, matching the
		// 0.25 scale.
		F( 2 );
		Assert.Equal( new Vector2( 0.25f, 0.5f ), Offset( a ) );
		// After two more units the three-unit loop wraps back to unit 0.
		F( 4 );
		Assert.Equal( new Vector2( 0, 0.5f ), Offset( a ) );
		Assert.True( a.Play( "once" ) );
		F( 6 );
		Assert.False( a.IsPlay() );
		Assert.Equal( new Vector2( 0.25f, 0.5f ), Offset( a ) );
	}

	[Fact]
	public void TextureScroll() {
		Host.Begin();
		var s = Host.Add<ss_AnimeTextureTiling>( Host.Add<Renderer>( Go( "Sea" ) ).gameObject, a => a.MoveSpeed = new Vector2( 250, -250 ) );
		F( 6 );
		Near( V( 0.5f, -0.5f ), Offset( s ) );
		s.Stop();
		F( 6 );
		Near( V( 0.5f, -0.5f ), Offset( s ) );
	}

	[Fact]
	public void LinearMove() {
		Host.Begin();
		var m = Host.Add<ss_ObjectMove>( Go( "Box", 1, 2, 3 ) );
		F( 1 );
		// A Vector2 target keeps the current z of 3; half the 12 frames gives the midpoint (4, 5).
		m.Move( new Vector2( 7, 8 ), 12 );
		F( 6 );
		Near( V( 4, 5, 3 ), P( m ) );
		F( 8 );
		Assert.Equal( V( 7, 8, 3 ), P( m ) );
		Assert.False( m.IsBusy() );
		m.MoveReturn( 12 );
		F( 6 );
		// Stop freezes the return halfway; Restart plays out the frames left and lands on the
		// start (1, 2, 3).
		m.Stop();
		F( 6 );
		Near( V( 4, 5, 3 ), P( m ) );
		m.Restart();
		F( 8 );
		Assert.Equal( V( 1, 2, 3 ), P( m ) );
	}

	[Fact]
	public void OutAndBack() {
		Host.Begin();
		var go = Go( "Lift" );
		var s = Mover<ss_MoveStraight>( go, m => { m.m_aim_pos = V( 6, 0 ); m.m_move_frame = 12; m.m_return_wait = 0.5f; m.m_play_start = false; } );
		var rider = Go( "Rider", 0, 1, 0 );
		F( 1 );
		// The collision starts the lift, since m_play_start is false.
		go.SendMessage( "OnCollisionEnter", new Collision( rider ) );
		F( 50 );
		Assert.Equal( Vector3.zero, P( go ) );
		F( 30 );
		Assert.Equal( V( 6, 0 ), P( go ) );
		// The rider is only required to be carried to within 0.6 of a point one unit above the
		// lift.
		Near( V( 6, 1 ), P( rider ), 0.6f );
		Assert.False( s.IsMoveReturn() );
		F( 60 );
		Assert.Equal( Vector3.zero, P( go ) );
		Assert.False( s.IsBusy() );
	}

	[Fact]
	public void PathMove() {
		Host.Begin();
		var p = Mover<ss_MoveStraightPath>( Go( "Bird" ), m => { m.m_path = new List<Vector3> { V( 3, 0 ), V( 3, 3 ), V( 0, 3 ) }; m.m_move_frame = 6; m.m_interval_farme = 6; m.m_loop = false; } );
		// Each leg is 6 frames of moving and 6 of waiting, so after the first point each later
		// point is reached 12 frames apart.
		F( 10 );
		Assert.Equal( V( 3, 0 ), P( p ) );
		F( 12 );
		Assert.Equal( V( 3, 3 ), P( p ) );
		F( 12 );
		Assert.Equal( V( 0, 3 ), P( p ) );
		// With m_loop false the bird stays on the last point and stops playing.
		F( 30 );
		Assert.Equal( V( 0, 3 ), P( p ) );
		Assert.False( p.IsPlay() );
	}

	[Fact]
	public void EasedMove() {
		Host.Begin();
		var a = Host.Add<ss_MoveAttenuation>( Go( "Ball" ) );
		F( 1 );
		a.Play( V( 9, 0 ), 18 );
		F( 6 );
		float x1 = P( a ).x;
		F( 6 );
		float x2 = P( a ).x;
		// Eased motion: a third of the time covers over a third of the way, and the second third
		// covers less than the first.
		Assert.True( x1 > 3 && x2 - x1 < x1 && x2 < 9 );
		F( 8 );
		Assert.Equal( V( 9, 0 ), P( a ) );
		Assert.False( a.IsPlay() );
	}

	[Fact]
	public void WaveMove() {
		Host.Begin();
		var w = Host.Add<ss_MoveWave>( Go( "Fish", 0, 1, 0 ), m => { m.MoveSpeed = 15; m.PlayStart = true; } );
		F( 6 );
		Near( V( 2, 3 ), P( w ) );
		F( 6 );
		Near( V( 4, 1 ), P( w ) );
	}

	[Fact]
	public void Spin() {
		Host.Begin();
		var r = Host.Add<ss_ObjectRolling>( Go( "Wheel" ), m => { m.m_rotate = V( 0, 0, 5 ); m.m_play_frame = 12; } );
		var e = Host.Add<ss_ObjectRolling>( Go( "Fan" ), m => m.m_rotate = V( 0, 0, 5 ) );
		F( 6 );
		// 5 degrees a frame: 6 frames give 30; the wheel's 12-frame limit stops it at 60, while
		// the unlimited fan reaches 90 after 18.
		Near( 30, e.transform.localEulerAngles.z );
		F( 12 );
		Near( 60, r.transform.localEulerAngles.z );
		Near( 60, r.GetRoughDegree() );
		Assert.False( r.IsPlay() );
		Near( 90, e.transform.localEulerAngles.z );
		Assert.True( e.IsPlay() );
	}

	[Fact]
	public void Follow() {
		Host.Begin();
		var p = Go( "Player", 1, 2, 3 );
		Go( "Head", 0, 1, 0, p ).SetActive( false );
		var f1 = Host.Add<ss_ObjectFollow>( Go( "Shadow" ), f => { f.m_target = p; f.m_offset = V( 0, 0, -1 ); f.m_sync_rotate = true; } );
		var f2 = Host.Add<ss_ObjectFollow>( Go( "Hat" ), f => { f.m_target_name = "Player"; f.m_child_name = "Head"; } );
		// Checked before any frame step: the follow is already at (1, 2, 3) plus the offset (0, 0,
		// -1).
		Near( V( 1, 2, 2 ), W( f1 ) );
		p.transform.localPosition = V( 5, 0 );
		p.transform.eulerAngles = V( 0, 0, 30 );
		F( 2 );
		Near( V( 5, 0, -1 ), W( f1 ) );
		Near( 30, f1.transform.eulerAngles.z );
		// The inactive child Head is still found by name, and the hat follows Head's world
		// position, the player's position plus its rotation applied to (0, 1).
		Near( W( p.transform ) + p.transform.rotation * V( 0, 1 ), W( f2 ) );
	}

	[Fact]
	public void CircleFollow() {
		Host.Begin();
		var t = Go( "Sun", 1, 1, 0 );
		var c = Host.Add<ss_ObjectFollowCircle>( Go( "Moon" ), f => { f.m_target = t.transform; f.m_distance = 2; f.m_degree = 90; } );
		F( 2 );
		// Distance 2 at 90 degrees puts the moon at (1, 1) + (0, 2); turning the sun by 90 degrees
		// moves it to (1, 1) + (-2, 0).
		Near( V( 1, 3 ), W( c ) );
		t.transform.eulerAngles = V( 0, 0, 90 );
		F( 2 );
		Near( V( -1, 1 ), W( c ) );
	}

	[Fact]
	public void CopyPositionAndRotation() {
		Host.Begin();
		var t = Go( "T", 1, 2, 3 );
		t.transform.localEulerAngles = V( 0, 0, 30 );
		var p = Host.Add<ss_ObjectSyncPos>( Go( "P", 0, 7, 0 ), s => { s.Target = t; s.Rate = V( 2, 0, 1 ); s.Offset = V( 0, 0, 1 ); } );
		var r = Host.Add<ss_ObjectSyncRotate>( Go( "R" ), s => { s.Target = t; s.Offset = V( 0, 0, 10 ); } );
		F( 6 );
		// Rate (2, 0, 1) doubles x to 2, keeps its own y of 7, and gives z 3 plus offset 1;
		// rotation is 30 plus offset 10.
		Near( V( 2, 7, 4 ), P( p ) );
		Near( 40, r.transform.localEulerAngles.z );
	}

	[Fact]
	public void FindChild() {
		Host.Begin();
		var root = Go( "Root" );
		var a = Go( "A", 0, 0, 0, root );
		var b = Go( "B", 0, 0, 0, a );
		var c = Go( "C", 0, 0, 0, b );
		b.SetActive( false );
		var c2 = Go( "C", 0, 0, 0, root );
		// The default search skips the inactive B subtree and finds the C directly under Root;
		// with true it finds the deeper C.
		Assert.Same( c2, root.transform.FindDeep( "C" ) );
		Assert.Same( c, root.transform.FindDeep( "C", true ) );
		Assert.Same( c, ss_uo.GetObject( "Root", "C", true ) );
		Assert.Null( ss_uo.GetObject( "Nope", "C", true ) );
		Assert.Same( a, ss_uo.FindChild( root, "A", false ) );
		// The search also matches the root's own name.
		Assert.Same( root, root.transform.FindDeep( "Root" ) );
	}

	//=== rules ===
	[Fact]
	public void CameraFreeModeMovesTurnsAndIgnoresPadWhenDisabled() {
		Host.Begin();
		var c = Cam( Go( "T" ), ss_CameraControl.MODE_FREE );
		Key( KeyCode.UpArrow, 3 );
		// One unit a frame while UpArrow is held: 3 frames give y 3.
		Near( V( 0, 3, -10 ), W( c ) );
		Input.SetKey( KeyCode.RightControl, true );
		// With RightControl held, UpArrow moves along z instead: 2 frames take z from -10 to -8.
		Key( KeyCode.UpArrow, 2 );
		Near( V( 0, 3, -8 ), W( c ) );
		Key( KeyCode.PageDown );
		Near( Vector3.zero, W( c ) );
		Input.SetKey( KeyCode.RightControl, false );
		Input.SetKey( KeyCode.PageUp, true );
		// With PageUp held, RightArrow turns the camera 1 degree a frame about y.
		Key( KeyCode.RightArrow, 2 );
		Near( 2, c.transform.eulerAngles.y );
		// While disabled, neither the arrow key nor the keypad mode key has any effect.
		c.SetControlEnable( false );
		Key( KeyCode.RightArrow, 2 );
		Key( KeyCode.Keypad8 );
		Near( 2, c.transform.eulerAngles.y );
		Assert.Equal( ss_CameraControl.MODE_FREE, c.GetMode() );
	}

	[Fact]
	public void CameraNormalShiftRaisesCtrlPullsAndFollowAddsParentUnlessRoot3D() {
		Host.Begin();
		var t = Go( "T" );
		var c = Cam( t, ss_CameraControl.MODE_NORMAL );
		Input.SetKey( KeyCode.PageUp, true );
		Key( KeyCode.UpArrow, 3 );
		Input.SetKey( KeyCode.PageUp, false );
		Input.SetKey( KeyCode.RightControl, true );
		Key( KeyCode.UpArrow, 4 );
		Input.SetKey( KeyCode.RightControl, false );
		// From the normal offset (0, 2, -10), three PageUp frames add 3 to y and four RightControl
		// frames add 4 to z.
		Near( V( 0, 5, -6 ), W( c ) );
		c.Reset(); // no target: the camera stays where it is put
		F( 2 );
		Near( V( 0, 0, -10 ), P( c ) );
		var root = Go( ss_uo.ROOT_MAIN_3D, 100 );
		var g = Go( "Group", 10 );
		var f = Go( "F", 1, 2, 0, root );
		c.m_target = f;
		c.SetTargetOffset( 0, 1, 0 );
		c.SetMode( ss_CameraControl.MODE_FOLLOW );
		F( 90 );
		// The target's ROOT_MAIN_3D parent at x 100 is ignored, so the camera follows the local
		// (1, 2) plus the offset 1 in y.
		Near( V( 1, 3, -10 ), P( c ) );
		f.transform.parent = g.transform;
		f.transform.localPosition = V( 1, 2 );
		F( 120 );
		// Under an ordinary parent at x 10 the parent's position is added: 10 + 1 gives x 11.
		Near( V( 11, 3, -10 ), P( c ) );
	}

	[Fact]
	public void CameraOrthoPinchZoomsStepwiseClickAndDragMoveTargetWithinLimit() {
		Host.Begin();
		var t = Go( "Board" );
		var c = Cam( t, ss_CameraControl.MODE_ORTHO_MOVE );
		var cam = c.GetComponent<Camera>();
		F( 1 );
		// A right click starts a stepwise zoom from size 10 to 9, which takes many frames to
		// finish.
		Click( 1, 600, 100 );
		F( 1 );
		Near( 9.965f, cam.orthographicSize, 0.001f );
		F( 40 );
		Assert.False( c.IsOrthoSizeChange() );
		Near( 9, cam.orthographicSize, 0.0001f );
		// A left click moves the target, and the camera then follows it.
		Click( 0, 320, 900 );
		Near( V( 0, 4 ), P( t ) );
		F( 90 );
		Near( V( 0, 4, -10 ), P( c ) );
		// A drag moves the target against the finger, then half the drag again as it settles.
		Input.touches = new[] { new Touch { position = V( 320, 700 ), deltaPosition = V( 2, 0 ), phase = TouchPhase.Moved } };
		F( 1 );
		Near( V( -2, 4 ), P( t ) );
		Input.touches = new Touch[0];
		F( 3 );
		Near( V( -3, 4 ), P( t ) );
		c.SetOrthoPosLimit( new Vector2( 1, 5 ) );
		// With the limit (1, 5) set, the click's x is clamped to -1.
		Click( 0, 230, 570 );
		Near( V( -1, 4 ), P( t ) );
	}

	[Fact]
	public void ViewMoveFromGivenViewAnySignAndZeroSpeedStays() {
		Host.Begin();
		var cam = Host.Add<Camera>( Go( "Cam" ) );
		// A negative speed behaves like a positive one.
		var v = Host.Add<ss_CameraViewAnime>( cam.gameObject, a => a.MoveSpeed = -0.05f );
		F( 1 );
		v.Play( new Rect( 0.3f, 0.6f, 0.5f, 0.5f ) );
		F( 6 );
		// Starting from the given rect, x and y each move 0.3 in 6 frames at speed 0.05, while
		// width stays 0.5.
		Near( V( 0, 0.3f, 0.5f ), V( cam.rect.x, cam.rect.y, cam.rect.width ) );
		F( 8 );
		Assert.False( v.IsBusy() );
		// With speed 0 the next play leaves the rect at (0, 0, 1, 1) and is not busy.
		v.MoveSpeed = 0;
		v.Play();
		F( 6 );
		Assert.Equal( new Rect( 0, 0, 1, 1 ), cam.rect );
		Assert.False( v.IsBusy() );
	}

	[Fact]
	public void ScreenSyncFallsBackToMainCameraAndHidesBehindTarget() {
		Host.Begin();
		var wc = Host.Add<Camera>( Go( "World", 0, 0, -10 ) );
		var main = Go( "Main", 5, 0, -10 );
		main.tag = "MainCamera";
		Host.Add<Camera>( main );
		var t = Go( "T", 1, 1, 0 );
		var s = Host.Add<ss_CameraScreenSync>( Go( "Label" ), c => { c.TargetCamera = wc; c.Target = t; } );
		F( 2 );
		// With no SelfCamera the label uses the MainCamera at x 5: target (1, 1) gives (6, 1).
		Near( V( 6, 1 ), W( s ) );
		// The target is moved to just behind the world camera's z of -10, which counts as outside.
		t.transform.position = V( 0, 0, -10.1f );
		F( 2 );
		Assert.True( s.IsOutside() );
		Near( V( 5, 0, -10.3f ), W( s ) );
	}

	[Fact]
	public void SpritePingPongColoursBadPlaysEraseAndPause() {
		Host.Begin();
		var a = Anime();
		Assert.True( a.Play( "pingpong" ) );
		var xs = new List<float>();
		var rs = new List<float>();
		for ( int i = 0; i < 6; i++ ) { xs.Add( Offset( a ).x ); rs.Add( a.GetColor().r ); F( 2 ); }
		// Ping-pong steps over units 0, 1, 2, then back to 1 and 0, and stops there; red follows
		// 0.1 per unit.
		Assert.Equal( new[] { 0, 0.25f, 0.5f, 0.25f, 0, 0 }, xs );
		Assert.Equal( new[] { 0, 0.1f, 0.2f, 0.1f, 0, 0 }, rs );
		Assert.False( a.IsPlay() );
		Assert.True( a.Play( 0 ) );
		Assert.Equal( new Color( 0.5f, 0.5f, 0.5f, 0.5f ), a.GetColor() );
		// Values are on a 0 to 255 scale: 255 gives 1 and 51 gives 0.2.
		a.SetColor( 255, 0, 0, 51 );
		Assert.True( a.Play( 1, 5, false ) );
		Assert.Equal( new Color( 1, 0, 0, 0.2f ), a.GetColor() );
		Assert.Equal( 0, Offset( a ).x );
		// Pattern 3 and the name none do not exist, so both plays fail and pattern 1 stays
		// current.
		Assert.False( a.Play( 3 ) || a.Play( "none" ) );
		Assert.Equal( 1, a.GetCurrentNum() );
		a.Erase();
		Assert.False( a.GetComponent<Renderer>().enabled || a.IsPlay() );
		a.Play( 0 );
		Assert.True( a.GetComponent<Renderer>().enabled );
		// While paused the offset holds at unit 0; two frames after PauseOff it steps to unit 1.
		ss_ManageFps.Pause();
		F( 6 );
		Assert.Equal( 0, Offset( a ).x );
		ss_ManageFps.PauseOff();
		F( 2 );
		Assert.Equal( 0.25f, Offset( a ).x );
	}

	[Fact]
	public void MoveTinyAtOnceVector2KeepsHomeZResetGoesHome() {
		Host.Begin();
		var m = Host.Add<ss_ObjectMove>( Go( "Box", 1, 2, 3 ) );
		F( 1 );
		m.transform.localPosition = V( 0, 0, 9 );
		m.Move( new Vector2( 3, 0 ), 12 );
		F( 14 );
		// Without a frame count the move is instant and does not leave the mover busy.
		m.Move( V( 3.005f, 0, 3 ) );
		Assert.Equal( V( 3.005f, 0, 3 ), P( m ) );
		Assert.False( m.IsBusy() );
		m.Move( V( 4.005f, 0, 3 ), 120 ); // slow, but played out
		F( 60 );
		// Half the 120 frames covers half of the one-unit move.
		Near( V( 3.505f, 0, 3 ), P( m ), 0.05f );
		m.Move( V( 9, 9, 9 ) );
		F( 3 );
		// Reset cancels the move still running and returns to the home position (1, 2, 3).
		m.Reset();
		F( 6 );
		Assert.Equal( V( 1, 2, 3 ), P( m ) );
		Assert.False( m.IsBusy() );
	}

	[Fact]
	public void OutAndBackLoopsCountsAndSnapsBackOneWay() {
		Host.Begin();
		// Each lift moves 6 units out in 6 frames, waits 0.1 and loops; set adjusts that shared
		// setup per lift.
		System.Func<System.Action<ss_MoveStraight>, ss_MoveStraight> lift = set => Mover<ss_MoveStraight>( Go( "L" ), m => {
			m.m_aim_pos = V( 6, 0 ); m.m_move_frame = 6; m.m_return_wait = 0.1f; m.m_loop = true; set( m ); } );
		var a = lift( m => { } );
		var b = lift( m => m.m_move_restart_count = 1 );
		var c = lift( m => m.m_no_return = true );
		var d = lift( m => { m.m_no_return = true; m.m_loop = false; } );
		F( 12 );
		Assert.True( P( a ).x == 6 && P( b ).x == 6 && P( c ).x == 6 );
		F( 4 );
		Assert.InRange( P( c ).x, 0.1f, 5 );
		F( 6 );
		// a has returned, b stops after its one restart, c is back out again, and d ends at 6
		// without looping.
		Assert.Equal( new[] { 0f, 6, 6, 6 }, new[] { P( a ).x, P( b ).x, P( c ).x, P( d ).x } );
		Assert.True( a.IsPlay() && !b.IsPlay() && c.IsPlay() && !d.IsPlay() && a.IsMoveReturn() );
		F( 12 );
		Assert.Equal( 6, P( a ).x );
		// StartMove(true) puts the lift on its start point without stepping a frame.
		a.StartMove( true );
		Assert.Equal( Vector3.zero, P( a ) );
	}

	[Fact]
	public void PathLoopsAndResumesAfterStopInWait() {
		Host.Begin();
		var p = Mover<ss_MoveStraightPath>( Go( "Bird" ), m => { m.m_path = new List<Vector3> { V( 3, 0 ), V( 0, 3 ) }; m.m_move_frame = 6; m.m_interval_farme = 6; } );
		F( 10 );
		// Stopped during the wait at the first point, the bird stays there until Restart, then
		// goes on and loops back to (3, 0).
		p.Stop();
		F( 30 );
		Assert.Equal( V( 3, 0 ), P( p ) );
		p.Restart();
		F( 12 );
		Assert.Equal( V( 0, 3 ), P( p ) );
		F( 12 );
		Assert.Equal( V( 3, 0 ), P( p ) );
		Assert.True( p.IsPlay() );
	}

	[Fact]
	public void EasedStopRestartAndNoRestartAfterEnd() {
		Host.Begin();
		var a = Host.Add<ss_MoveAttenuation>( Go( "Ball", 0, 0, 5 ) );
		F( 1 );
		a.Play( new Vector2( 0, 9 ), 18 );
		F( 6 );
		a.Stop();
		var at = P( a );
		F( 6 );
		Assert.Equal( at, P( a ) );
		a.Restart();
		F( 18 );
		Assert.Equal( V( 0, 9, 5 ), P( a ) );
		// Once the move has ended, Restart does not start it again.
		a.Restart();
		Assert.False( a.IsPlay() );
	}

	[Fact]
	public void SpinRestartOnlyWithFramesLeftOrWithoutLimit() {
		Host.Begin();
		var r = Host.Add<ss_ObjectRolling>( Go( "Wheel" ), m => { m.m_rotate = V( 0, 0, 5 ); m.m_play_frame = 12; } );
		F( 6 );
		r.Stop();
		// Restart right after Stop plays the 6 frames left, ending at 60.
		r.Restart();
		F( 12 );
		Near( 60, r.transform.localEulerAngles.z );
		r.Restart();
		Assert.False( r.IsPlay() );
		// Play starts a new 12-frame run, adding 60 more degrees.
		r.Play();
		F( 12 );
		Near( 120, r.transform.localEulerAngles.z );
		Assert.True( r.CheckRoughDegreeArrive( 480, 5 ) );
	}

	[Fact]
	public void FollowFallsBackToNamedObjectUsesLocalValuesAndStops() {
		Host.Begin();
		var p = Go( "Player", 1, 2, 3, Go( "Grp", 10 ) );
		var f = Host.Add<ss_ObjectFollow>( Go( "F" ), o => { o.m_target_name = "Player"; o.m_child_name = "None"; } );
		var g = Host.Add<ss_ObjectFollow>( Go( "G", 0, 0, 0, Go( "Holder", 0, 5 ) ), o => { o.m_target = p; o.m_local_target = true; o.m_local_self = true; } );
		F( 2 );
		// The missing child None makes the follow use Player itself, at world (10 + 1, 2, 3).
		Near( V( 11, 2, 3 ), W( f ) );
		// With both local flags set, g copies the target's local position into its own local
		// position, ignoring the holder at y 5.
		Near( V( 1, 2, 3 ), P( g ) );
		f.SetStop( true );
		p.transform.localPosition = Vector3.zero;
		F( 2 );
		Near( V( 11, 2, 3 ), W( f ) );
	}
}
