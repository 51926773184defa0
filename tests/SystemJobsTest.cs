/*
 * Exercises the system components one behaviour per test: each test calls Host.Begin, attaches
 * components through Host.Add or Make, writes simulated Input (mouse position and buttons,
 * touches, keys, gyro), advances time with Host.Frames and then asserts on what the components
 * report. The helpers M, T and Stroke write input state and then step frames, so an assertion
 * after them sees the state after those frames have run. T derives each touch's delta from the
 * touches already set, so consecutive T calls form a continuous drag. The first group checks the
 * main jobs and the second checks edge rules.
 */
using UnityEngine;
using Xunit;
using P = ss_SystemPad;
using D = ss_SystemInput.TouchDir;

// The jobs: frame rate, fade, sound, pad, gestures, touch slide and tilt.
public class SystemJobsTest
{
	// The mouse (button 0) at x,y, held or not, for n frames.
	static void M(float x, float y, bool held = true, int n = 1)
	{
		// Position and button are set before stepping, so the first of the n frames already sees
		// the new state and the remaining frames repeat it unchanged.
		Input.mousePosition = new Vector3(x, y);
		Input.SetMouseButton(0, held);
		Host.Frames(n);
	}
	const TouchPhase B = TouchPhase.Began, Mv = TouchPhase.Moved, E = TouchPhase.Ended;
	// Touches at x0,y0,x1,y1.. in one phase, moved from the last ones, for one frame; none without.
	static void T(TouchPhase ph, params float[] p)
	{
		// Values are read in pairs, so an empty call yields an empty array; that is how T(E) lifts
		// every touch.
		var t = new Touch[p.Length / 2];
		for (int i = 0; i < t.Length; i++) {
			var at = new Vector2(p[2 * i], p[2 * i + 1]);
			// The delta is measured against the touch with the same index from the previous call
			// and is zero for a finger that was not there before. For example,
			// T(Mv,100,500,200,500) after no touches gives zero deltas, and a following
			// T(Mv,100,500,500,500) gives (0,0) and (300,0). Finger ids equal the array index.
			t[i] = new Touch { position = at, deltaPosition = i < Input.touchCount ? at - Input.touches[i].position : Vector2.zero, fingerId = i, phase = ph };
		}
		Input.touches = t;
		Host.Frames(1);
	}
	static T Make<T>(System.Action<T> set = null) where T : Component
	{
		// Creates a fresh GameObject named after the component type and passes the optional set
		// callback on to Host.Add.
		return Host.Add(new GameObject(typeof(T).Name), set);
	}
	// A mouse stroke from x0 by dx each frame for n frames, then the button-up frame and one more.
	static void Stroke(float x0, float dx, int n)
	{
		// Each frame moves dx further, so after n frames the mouse has travelled dx*(n-1).
		// Stroke(100,30,6) ends at x=250, 150 from its start, which is the vector checked in
		// Flick.
		for (int i = 0; i < n; i++) { M(x0 + dx * i, 500); }
		// The button goes up at the last pressed position, so the release frame adds no movement.
		// The extra frame gives one more update after the release before anything is asserted.
		M(x0 + dx * (n - 1), 500, false, 2);
	}

	//=== jobs ===
	[Fact]
	public void FrameRateAndPause()
	{
		Host.Begin();
		string label = null;
		// The label callback receives the fps text. The parse below starts at index 4, which skips
		// the " Fps" prefix that is seen in the text assertions further down.
		Host.Fps.SetFuncDrawLabel(t => label = t);
		var go = new GameObject("Anime");
		go.AddComponent<Renderer>();
		// A looping two-cell pattern changes the renderer's texture offset as frames pass. That
		// gives a visible sign of whether animation advanced while paused.
		Host.Add<ss_AnimePattern>(go, a => a.Pattern.Add(new ss_AnimePatternData {
			PlayFormat = ss_AnimePatternData.Type.LOOP, BaseFrame = 1,
			PatternUnit = { new ss_AnimePatternUnit(), new ss_AnimePatternUnit { px = 1 } } }));
		// Before any fps interval has completed, the update multiplier is 1.
		Assert.Equal(1f, Host.Fps.GetUpdateFrame());
		Host.Frames(61);
		Assert.Equal(60f, float.Parse(label.Substring(4)), 3);
		Assert.Equal(1f, Host.Fps.GetUpdateFrame(), 3);
		Assert.Equal(1.2f, Host.Fps.GetPassedFrame(), 5);
		// timeScale is set to 0.5 first, so the test can show that Pause zeroes it and PauseOff
		// restores the value in force before the pause, not 1.
		Time.timeScale = 0.5f;
		ss_ManageFps.Pause();
		Assert.True(ss_ManageFps.IsPause());
		Assert.Equal(0f, Time.timeScale);
		Vector2 cell = go.GetComponent<Renderer>().material.mainTextureOffset;
		float t0 = Time.time;
		// During three paused frames, neither Time.time nor the animation cell may change.
		Host.Frames(3);
		Assert.Equal(t0, Time.time);
		Assert.Equal(cell, go.GetComponent<Renderer>().material.mainTextureOffset);
		ss_ManageFps.PauseOff();
		Assert.Equal(0.5f, Time.timeScale);
		Host.Frames(1);
		// One unpaused frame is enough for the pattern to advance again.
		Assert.NotEqual(cell, go.GetComponent<Renderer>().material.mainTextureOffset);
	}

	[Fact]
	public void ScreenFade()
	{
		Host.Begin();
		// got starts opaque, so the first assertion proves the sprite callback really ran and
		// reported alpha 0 after start-up.
		Color got = new Color(1, 1, 1, 1);
		Host.Fade.SetFuncDrawSprite(c => got = c);
		Host.Frames(61);
		Assert.Equal(0f, got.a);
		// FadeOut(10) spans ten frames: alpha is 0.5 after five of them, and after eleven it is 1
		// and the fade is no longer busy.
		Host.Fade.FadeOut(10);
		Host.Frames(5);
		Assert.Equal(0.5f, got.a, 2);
		Host.Frames(6);
		Assert.Equal(1f, got.a);
		Assert.False(Host.Fade.IsBusy());
		Host.Fade.FadeIn(10);
		Host.Frames(11);
		Assert.Equal(0f, got.a);
		// A second ss_SystemFade with USE_GUI draws through GUI rather than the sprite callback.
		// Nothing is shown until Fade is called; afterwards it draws one opaque texture covering
		// the whole screen width.
		var gui = Make<ss_SystemFade>(f => f.USE_GUI = true);
		Host.Frames(1);
		Assert.Empty(GUI.shown);
		gui.Fade();
		Host.Frames(31);
		var drawn = Assert.Single(GUI.shown);
		Assert.Equal(1f, ((Texture2D)drawn.image).GetPixel(0, 0).a);
		Assert.True(drawn.position.x <= 0 && drawn.position.x + drawn.position.width >= Screen.width);
	}

	[Fact]
	public void Sound()
	{
		Host.Begin();
		var s = Host.Sound;
		// Clips can be chosen by name or by index; index 0 resolves to the clip named bgm0, and
		// likewise for se and voice.
		s.PlayBgm("bgm1");
		Host.Frames(1);
		Assert.Equal("bgm1", s.Bgm.clip.name);
		Assert.True(s.Bgm.isPlaying);
		// The old source is kept in order to watch the crossfade, because PlayBgm(0,false) plays
		// on a different AudioSource.
		AudioSource old = s.Bgm;
		s.PlayBgm(0, false);
		Host.Frames(15);
		Assert.True(old.isPlaying && s.Bgm.volume > 0 && old.volume > 0);
		// After 15 frames the two volumes add up to the BGM volume of 0.5, so the fade-in and
		// fade-out complement each other. After 31 frames the old source has stopped and the new
		// one holds the full 0.5.
		Assert.Equal(0.5f, s.Bgm.volume + old.volume, 4);
		Host.Frames(16);
		Assert.False(old.isPlaying);
		Assert.Equal(0.5f, s.Bgm.volume);
		Assert.Equal("bgm0", s.GetBgmNameCurrent());
		s.StopBgm();
		Assert.False(s.Bgm.isPlaying);
		Assert.Equal("se1", s.PlaySe("se1").clip.name);
		Assert.True(s.IsPlaySe("se1"));
		// A delay of 6 keeps the SE silent through six frames; it starts on the seventh.
		s.PlaySeDelay("se0", 6);
		Host.Frames(6);
		Assert.False(s.IsPlaySe("se0"));
		Host.Frames(1);
		Assert.True(s.IsPlaySe("se0"));
		Assert.Equal("voice0", s.PlayVoice("voice0").clip.name);
		Assert.True(s.IsPlayVoice(0));
		// With the SE volume at 0, PlaySe returns null instead of a source.
		s.SetVolumeSe(0);
		Assert.Null(s.PlaySe(0));
	}

	[Fact]
	public void Pad()
	{
		Host.Begin();
		var p = Host.Pad;
		// A held key shows in GetTrigger only on its first frame. After that it shows in
		// CheckPress until it is released, and on that frame GetRelease reports it.
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Frames(1);
		Assert.Equal(P.PAD_UP, p.GetTrigger());
		Host.Frames(1);
		Assert.Equal(0, p.GetTrigger());
		Assert.True(p.CheckPress(P.PAD_UP));
		Input.SetKey(KeyCode.UpArrow, false);
		Host.Frames(1);
		Assert.Equal(P.PAD_UP, p.GetRelease());
		Host.Frames(10);
		M(10, 20);
		Assert.Equal(P.PAD_TOUCH, p.GetTrigger());
		M(10, 20);
		Assert.True(p.CheckPress(P.PAD_TOUCH));
		// A short press and release on the same spot report release plus tap. Pressing again right
		// away adds the double flag to the new touch.
		M(10, 20, false);
		Assert.Equal(P.PAD_RELEASE | P.PAD_TAP, p.GetTrigger());
		M(10, 20);
		Assert.Equal(P.PAD_TOUCH | P.PAD_DOUBLE, p.GetTrigger());
		// With a touch present, GetTouchPos reports the touch at (5,6), not the mouse that is
		// still held at (10,20).
		T(B, 5, 6);
		Assert.Equal(new Vector2(5, 6), p.GetTouchPos());
	}

	[Fact]
	public void TapGestures()
	{
		Host.Begin();
		var tap = Make<ss_SystemInputTap>();
		// Five held frames followed by a release count as a tap, and a second such press soon
		// after counts as a double tap. After 30 idle frames, 40 held frames count as a long tap.
		M(100, 100, true, 5);
		M(100, 100, false, 2);
		Assert.True(tap.IsTap());
		M(100, 100, true, 5);
		M(100, 100, false, 2);
		Assert.True(tap.IsDoubleTap());
		Host.Frames(30);
		M(100, 100, true, 40);
		M(100, 100, false, 2);
		Assert.True(tap.IsLongTap());
	}

	[Fact]
	public void Flick()
	{
		Host.Begin();
		var f = Make<ss_SystemInputFlick>();
		// A 150 px move to the right over six frames is fast enough to flick. The flag holds only
		// for the frame in which it is reported.
		Stroke(100, 30, 6);
		Assert.True(f.IsFlick());
		Assert.Equal(D.RIGHT, f.GetDir());
		Assert.Equal(new Vector2(150, 0), f.GetFlickVec());
		Host.Frames(1);
		Assert.False(f.IsFlick());
	}

	[Fact]
	public void Slide()
	{
		Host.Begin();
		var s = Make<ss_SystemInputSlide>();
		// After nine still frames, a 250 px drop in one frame reports DOWN with a slide count of
		// 2. The next unchanged frame ends the slide.
		M(100, 500, true, 9);
		M(100, 250);
		Assert.Equal(D.DOWN, s.GetDir());
		Assert.Equal(2, s.GetSlideCount());
		M(100, 250);
		Assert.False(s.IsSlide());
	}

	[Fact]
	public void Pinch()
	{
		Host.Begin();
		var p = Make<ss_SystemInputPinch>();
		// The distance between the two touches grows from 100 to 400. The component reports that
		// as a pinch-in with value -300, the negative of the growth.
		T(Mv, 100, 500, 200, 500);
		T(Mv, 100, 500, 500, 500);
		Assert.True(p.IsPinchIn());
		Assert.Equal(-300f, p.GetPinchValue());
		Input.touches = new Touch[0];
		// With no touches, a right-button drag acts as a pinch: moving the mouse 100 px down
		// reports a pinch-out with value 500.
		Input.SetMouseButton(1, true);
		Input.mousePosition = new Vector3(100, 100);
		Host.Frames(1);
		Input.mousePosition = new Vector3(100, 0);
		Host.Frames(1);
		Assert.True(p.IsPinchOut());
		Assert.Equal(500f, p.GetPinchValue());
	}

	[Fact]
	public void DragAndThrow()
	{
		Host.Begin();
		var target = new GameObject("Target");
		var atten = Host.Add<ss_MoveAttenuation>(target);
		var go = new GameObject("Drag");
		Host.Add<ss_SystemInputFlick>(go);
		// With ThrowFlick set, releasing after a drag starts the ss_MoveAttenuation on the target.
		Host.Add<ss_SystemInputMove>(go, m => { m.Target = target; m.ThrowFlick = true; });
		M(100, 500);
		M(200, 500);
		// A 100 px drag moves the target 0.18 in local x. The throw that follows the release
		// settles within 31 frames at 0.54.
		Assert.Equal(0.18f, target.transform.localPosition.x, 4);
		M(200, 500, false, 2);
		Assert.True(atten.IsPlay());
		Host.Frames(31);
		Assert.False(atten.IsPlay());
		Assert.Equal(0.54f, target.transform.localPosition.x, 4);
	}

	[Fact]
	public void TouchSlide()
	{
		Host.Begin();
		var s = Make<ss_SystemTouchSlide>();
		// A touch begin sets the press trigger. Fourteen still frames and then a 60 px jump to the
		// right give slide RIGHT with a count of 3.
		T(B, 300, 700);
		Assert.True(s.IsPressTrigger());
		for (int i = 1; i < 14; i++) { T(Mv, 300, 700); }
		T(Mv, 360, 700);
		Assert.Equal(ss_SystemTouchSlide.Slide.RIGHT, s.GetSlide());
		Assert.Equal(3, s.GetSlideCount());
		T(E);
		// A quick begin, a 60 px move and an end make a strong flick in the same direction.
		T(B, 300, 700);
		T(Mv, 360, 700);
		T(E);
		Assert.True(s.IsFlick() && s.IsFlickStrong());
		Assert.Equal(ss_SystemTouchSlide.Slide.RIGHT, s.GetSlide());
		// Two still taps in a row give a tap and then a double tap. Two touches moving apart are
		// reported as a pinch-in here as well.
		T(B, 300, 700);
		T(E, 300, 700);
		Assert.True(s.IsTap());
		T(B, 300, 700);
		T(E, 300, 700);
		Assert.True(s.IsTapDouble());
		T(Mv, 300, 700, 350, 700);
		T(Mv, 300, 700, 360, 700);
		Assert.True(s.IsPinchIn());
	}

	[Fact]
	public void Tilt()
	{
		Host.Begin();
		var g = Make<ss_SystemGyro>();
		// Acceleration of (-2,1) held for four frames enables the gyro and reports slope up and
		// left. Reversed acceleration for two frames clears the slope.
		Input.gyro.userAcceleration = new Vector3(-2, 1, 0);
		Host.Frames(4);
		Assert.True(Input.gyro.enabled);
		Assert.Equal(ss_SystemGyro.SLOPE_UP | ss_SystemGyro.SLOPE_LEFT, g.GetSlope());
		Input.gyro.userAcceleration = new Vector3(3, -1, 0);
		Host.Frames(2);
		Assert.Equal(0, g.GetSlope());
		Input.gyro.userAcceleration = Vector3.zero;
		// GetSlopeTrans still holds (-2,2,0) after 119 quiet frames and returns to zero on the
		// next frame.
		Host.Frames(119);
		Assert.Equal(new Vector3(-2, 2, 0), g.GetSlopeTrans());
		Host.Frames(1);
		Assert.Equal(Vector3.zero, g.GetSlopeTrans());
	}

	//=== rules ===
	[Fact]
	public void FpsTextsLoadWaitAndNestedPause()
	{
		Host.Begin();
		var tm = new GameObject("Tm");
		tm.AddComponent<TextMesh>();
		// These ss_ManageFps instances write their text to a TextMesh and to a GUIText. With
		// m_interval at 100, both show a rate beginning with 6 after 32 frames.
		Host.Add<ss_ManageFps>(tm);
		var gt = new GameObject("Gt");
		gt.AddComponent<GUIText>();
		Host.Add<ss_ManageFps>(gt);
		Host.Fps.m_interval = 100;
		Host.Frames(32);
		Assert.StartsWith(" Fps 6", tm.GetComponent<TextMesh>().text);
		Assert.StartsWith(" Fps 6", gt.GetComponent<GUIText>().text);
		// SetLoadWait puts the frame rate back to 60 and the multiplier to 1, and the multiplier
		// stays 1 for the next 60 frames.
		Host.Fps.SetLoadWait();
		Assert.Equal(60f, Host.Fps.GetFrameRate());
		Assert.Equal(1f, Host.Fps.GetUpdateFrame());
		Host.Frames(60);
		Assert.Equal(1f, Host.Fps.GetUpdateFrame());
		Time.timeScale = 0.5f;
		// The second Pause must not store the timeScale that is already zero, since a single
		// PauseOff restores 0.5. A PauseOff with no pause in force leaves a scale set in the
		// meantime, here 2, untouched.
		ss_ManageFps.Pause();
		ss_ManageFps.Pause();
		ss_ManageFps.PauseOff();
		Assert.Equal(0.5f, Time.timeScale);
		Time.timeScale = 2;
		ss_ManageFps.PauseOff();
		Assert.Equal(2f, Time.timeScale);
	}

	[Fact]
	public void FadeTogglesIgnoresRepeatsAndKeepsColour()
	{
		Host.Begin();
		var f = Host.Fade;
		Color got = default(Color);
		f.SetFuncDrawSprite(c => got = c);
		// FadeFrameDefault sets the length for calls made without a frame count. Fade toggles:
		// from clear it fades out to alpha 1, and FadeOut while already out starts nothing.
		f.FadeFrameDefault = 5;
		f.Fade();
		Host.Frames(5);
		Assert.Equal(1f, got.a);
		f.FadeOut();
		Assert.False(f.IsBusy());
		// Fade from opaque fades back in, with alpha 0.6 after two of five frames. A FadeOut and a
		// FadeIn issued midway still end fully clear and stop drawing.
		f.Fade();
		Host.Frames(2);
		Assert.Equal(0.6f, got.a, 4);
		f.FadeOut();
		f.FadeIn();
		Host.Frames(5);
		Assert.Equal(0f, got.a);
		Assert.False(f.IsDraw());
		f.FadeIn();
		Assert.False(f.IsBusy());
		// A coloured fade keeps its RGB. The target alpha is 0.5, so one frame out of five gives
		// 0.1.
		f.Fade(new Color(1, 0, 0, 0.5f), 5);
		Host.Frames(1);
		Assert.Equal(1f, got.r);
		Assert.Equal(0.1f, got.a, 4);
	}

	[Fact]
	public void BgmKeepsTrackSwitchesAndStopsFade()
	{
		Host.Begin();
		var s = Host.Sound;
		// Replaying the current index, or asking for an index or a name that has no clip, leaves
		// the playing source alone, so its time does not restart.
		s.PlayBgm(1);
		Host.Frames(3);
		float t = s.Bgm.time;
		s.PlayBgm(1, false);
		s.PlayBgm(5);
		s.PlayBgm("none");
		Assert.Equal(t, s.Bgm.time);
		Assert.Equal(1, s.GetBgmIndexCurrent());
		s.SetVolumeBgm(0.2f);
		AudioSource a = s.Bgm;
		// A fade length of 0 swaps the clip on the same source at once, at the BGM volume of 0.2.
		s.PlayBgm(0, false, 0);
		Assert.Same(a, s.Bgm);
		Assert.Equal("bgm0", a.clip.name);
		Assert.Equal(0.2f, a.volume);
		s.PlayBgm(1, false);
		Host.Frames(31);
		Assert.Equal(0.2f, s.Bgm.volume);
		Assert.False(a.isPlaying);
		s.PlayBgm(0, false);
		Host.Frames(10);
		s.PlayBgm(1, false);	// a new crossfade midway still ends at the volume
		Host.Frames(31);
		Assert.Equal(0.2f, s.Bgm.volume);
		// Stopping partway through a crossfade must silence both the incoming and the outgoing
		// source.
		s.PlayBgm(0, false);
		Host.Frames(5);
		s.StopBgm();
		Assert.DoesNotContain(s.GetComponents<AudioSource>(), x => x.isPlaying);
	}

	[Fact]
	public void SeReusesOldestAndDropsMutedDelays()
	{
		Host.Begin();
		var s = Host.Sound;
		AudioSource first = s.PlaySe(0);
		// After eight plays, the ninth returns the first source, the one that played se0, so se0
		// is no longer playing.
		for (int i = 0; i < 7; i++) { Host.Frames(1); s.PlaySe(1); }
		Host.Frames(1);
		Assert.Same(first, s.PlaySe(1));
		Assert.False(s.IsPlaySe(0));
		s.StopSe();
		s.PlaySeDelay(0, 2);
		// ResetSeDelay drops the pending delayed SE and an unknown name queues nothing, so four
		// frames later nothing plays.
		s.ResetSeDelay();
		s.PlaySeDelay("none", 0);
		Host.Frames(4);
		Assert.False(s.IsPlaySe());
		s.PlaySeDelay(0, 0);
		// A delayed SE that is queued before the volume drops to 0 never plays. A muted voice
		// returns null in the same way as a muted SE.
		s.SetVolumeSe(0);
		Host.Frames(2);
		Assert.False(s.IsPlaySe());
		s.SetVolumeVoice(0);
		Assert.Null(s.PlayVoice(0));
	}

	[Fact]
	public void PadTouchEndRightClickAndLateTaps()
	{
		Host.Begin();
		var p = Host.Pad;
		Host.Frames(10);
		// A touch begin and end report release plus tap, just as the mouse does.
		T(B, 1, 1);
		T(E, 1, 1);
		Assert.Equal(P.PAD_RELEASE | P.PAD_TAP, p.GetTrigger());
		Input.touches = new Touch[0];
		Host.Frames(10);
		// A 17-frame hold is too long for a tap, so only release is reported.
		M(1, 1, true, 17);
		M(1, 1, false);
		Assert.Equal(P.PAD_RELEASE, p.GetTrigger());
		// Holding the right button adds CLICK_R to both the trigger and the press.
		Input.SetMouseButton(1, true);
		M(1, 1);
		Assert.Equal(P.PAD_TOUCH | P.PAD_CLICK_R, p.GetTrigger());
		M(1, 1);
		Assert.Equal(P.PAD_TOUCH | P.PAD_CLICK_R, p.GetPress());
	}

	[Fact]
	public void TapIgnoresShortMiddleOutsideAndPaused()
	{
		Host.Begin();
		var tap = Make<ss_SystemInputTap>(t => { t.AreaCheck = true; t.Area = new Rect(0, 0, 0.5f, 0.5f); });
		bool any = false;
		// press releases the button and watches 30 frames for any kind of tap. A two-frame press,
		// a 24-frame press, a press at x=400 outside Area and a press while paused must all report
		// nothing.
		System.Action press = () => { for (int i = 0; i < 30; i++) { Host.Frames(1); any |= tap.IsTap() || tap.IsDoubleTap() || tap.IsLongTap(); } };
		M(100, 100, true, 2);
		Input.SetMouseButton(0, false);
		press();
		M(100, 100, true, 24);
		Input.SetMouseButton(0, false);
		press();
		M(400, 100, true, 5);
		Input.SetMouseButton(0, false);
		press();
		ss_ManageFps.Pause();
		M(100, 100, true, 5);
		Input.SetMouseButton(0, false);
		press();
		ss_ManageFps.PauseOff();
		Assert.False(any);
	}

	[Fact]
	public void FlickTurnsWithRotationScalesWithScreenAndNeedsSpeed()
	{
		Host.Begin();
		// DEG_90 rotates the reported direction, so a stroke to the right reads as UP.
		var r = Make<ss_SystemInputFlick>(f => f.DirRotation = ss_SystemInput.Rotation.DEG_90);
		Stroke(100, 30, 6);
		Assert.Equal(D.UP, r.GetDir());
		Host.Begin();
		// On a screen 1280 wide the same 150 px stroke is not a flick. A 250 px stroke is, with
		// value 125, and a slower stroke of 25 px per frame over twelve frames is not.
		Screen.width = 1280;
		var w = Make<ss_SystemInputFlick>();
		Stroke(100, 30, 6);
		Assert.False(w.IsFlick());
		Stroke(100, 50, 6);
		Assert.True(w.IsFlick());
		Assert.Equal(125f, w.GetDirValue());
		Stroke(100, 25, 12);
		Assert.False(w.IsFlick());
	}

	[Fact]
	public void SlideWaitsAndMeasuresFromLastSlide()
	{
		Host.Begin();
		var s = Make<ss_SystemInputSlide>();
		// Five frames at x=100, then a 300 px jump held for four frames, give no slide yet; one
		// more frame reports RIGHT with a count of 3. After holding at 500, a 50 px move back
		// gives no slide.
		M(100, 500, true, 5);
		M(400, 500, true, 4);
		Assert.False(s.IsSlide());
		M(400, 500);
		Assert.Equal(D.RIGHT, s.GetDir());
		Assert.Equal(3, s.GetSlideCount());
		M(500, 500, true, 9);
		M(450, 500);
		Assert.False(s.IsSlide());
	}

	[Fact]
	public void PinchBaselineDropsAndRearms()
	{
		Host.Begin();
		var p = Make<ss_SystemInputPinch>(x => x.MouseRightDragEnable = false);
		// Lifting every touch drops the baseline, so the next distance only sets it. Shrinking to
		// 100 then counts as a pinch-out, and growing back to 500 is not reported as a pinch-in.
		T(Mv, 0, 0, 100, 0);
		T(E);
		T(Mv, 0, 0, 500, 0);
		Assert.False(p.IsPinchIn());
		T(Mv, 0, 0, 100, 0);
		Assert.True(p.IsPinchOut());
		T(Mv, 0, 0, 500, 0);
		Assert.False(p.IsPinchIn());
		Input.touches = new Touch[0];
		// With MouseRightDragEnable false, a right-button drag produces no pinch.
		Input.SetMouseButton(1, true);
		Input.mousePosition = new Vector3(100, 100);
		Host.Frames(1);
		Input.mousePosition = new Vector3(100, 0);
		Host.Frames(1);
		Assert.False(p.IsPinchOut());
	}

	[Fact]
	public void MoveKeepsLimitsAndATouchStopsTheThrow()
	{
		Host.Begin();
		var target = new GameObject("Target");
		target.transform.localPosition = new Vector3(0, 3, 0);
		var atten = Host.Add<ss_MoveAttenuation>(target);
		var go = new GameObject("Drag");
		Host.Add<ss_SystemInputFlick>(go);
		// LimitCheck with PosMax.x at 0.5 caps x, and MOVE_RATE.y at 0 keeps y at 3 even though
		// the mouse also moves up.
		Host.Add<ss_SystemInputMove>(go, m => { m.Target = target; m.ThrowFlick = m.LimitCheck = true; m.PosMax = new Vector2(0.5f, 0); m.MOVE_RATE.y = 0; });
		M(100, 500);
		M(300, 700);
		// A 200 px drag gives x 0.36, the same 0.18 per 100 px as in DragAndThrow, and the throw
		// afterwards stops at the limit of 0.5.
		Assert.Equal(new Vector3(0.36f, 3, 0), target.transform.localPosition);
		M(300, 700, false, 2);
		Host.Frames(31);
		Assert.Equal(new Vector3(0.5f, 3, 0), target.transform.localPosition);
		Stroke(300, -100, 3);
		Host.Frames(2);
		// A new press during the throw from the leftward stroke halts it: 30 frames later the
		// throw is not playing and x has not changed.
		M(0, 0);
		float x = target.transform.localPosition.x;
		Host.Frames(30);
		Assert.False(atten.IsPlay());
		Assert.InRange(x, 0.01f, 0.13f);
		Assert.Equal(x, target.transform.localPosition.x);
	}

	[Fact]
	public void TouchSlideAreaDriftRepeatCombinedFlickAndMousePinch()
	{
		Host.Begin();
		var s = Make<ss_SystemTouchSlide>(x => x.DivideSlideAndFlick = false);
		// A touch at (10,10) is outside the area, so no press is triggered. A 3 px drift before
		// the release is not a tap either.
		T(B, 10, 10);
		Assert.False(s.IsPressTrigger());
		T(B, 300, 700);
		T(Mv, 303, 700);
		T(E, 303, 700);
		Assert.False(s.IsTap());
		T(E);
		T(B, 300, 700);
		for (int i = 1; i < 14; i++) { T(Mv, 300, 700); }
		// A 40 px move after holding gives a count of 2. With DivideSlideAndFlick false, the
		// release after further holding still reports a flick, though not a strong one.
		T(Mv, 340, 700);
		Assert.Equal(2, s.GetSlideCount());
		for (int i = 15; i < 21; i++) { T(Mv, 340, 700); }
		Assert.True(s.IsPressTrigger());
		T(E);
		Assert.True(s.IsFlick() && !s.IsFlickStrong());
		Input.SetMouseButton(1, true);
		// A right-button drag to (600,10) over two frames, followed by a release, reports a
		// pinch-in.
		Input.mousePosition = new Vector3(600, 10);
		Host.Frames(2);
		Input.SetMouseButton(1, false);
		Host.Frames(1);
		Assert.True(s.IsPinchIn());
	}

	[Fact]
	public void InputDropsAJumpAsARelease()
	{
		Host.Begin();
		// With IgnoreDistanceRate at 0.1, a 60 px move is accepted, but a further 70 px jump in
		// one frame reads as a release at the last accepted position, (360,500).
		var t = Make<ss_SystemInputTap>(x => x.IgnoreDistanceRate = 0.1f);
		T(B, 300, 500);
		T(Mv, 360, 500);
		Assert.Equal(new Vector2(360, 500), t.GetTouchPos());
		T(Mv, 430, 500);
		Assert.True(t.IsRelease());
		Assert.Equal(new Vector2(360, 500), t.GetTouchPosRelease());
	}
}
