// The example start: it plays the host's part that the engine plays in a game, with the engine
// stand-in (stubs/UnityEngine), and prints what the components compute frame by frame.
using System;
using UnityEngine;

public static class Program
{
	//===========================================================
	// A component added with the fields a scene would set, before it awakes.
	//===========================================================
	static T Add<T>(GameObject go, Action<T> set) where T : Component
	{
		go.SetActive(false);
		T c = go.AddComponent<T>();
		set(c);
		go.SetActive(true);
		return c;
	}

	static AudioClipData Clip(string name, float seconds)
	{
		return new AudioClipData { name = name, clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false) };
	}

	public static void Main()
	{
		//----------------------------------------------------
		// The shared managers, as a scene holds them.
		string fps = "";
		Add<ss_ManageFps>(new GameObject("Fps"), f => f.SetFuncDrawLabel(text => fps = text));
		ss_SystemPad pad = Add<ss_SystemPad>(new GameObject("Pad"), p => { });
		Add<ss_SystemFade>(new GameObject("Fade"), f => { });
		ss_SystemSound sound = Add<ss_SystemSound>(new GameObject("Sound"), s => {
			s.ClipBgm = new[] { Clip("title", 1.5f) };
			s.ClipSe = new[] { Clip("count", 0.1f) };
			s.ClipVoice = new AudioClipData[0];
		});

		//----------------------------------------------------
		// One object driven out and back, and a counter with a label.
		var mover = new GameObject("Mover");
		mover.AddComponent<ss_ObjectMove>();
		Add<ss_MoveStraight>(mover, m => {
			m.m_aim_pos = new Vector3(4, 0, 0);
			m.m_move_frame = 60;
			m.m_return_wait = 0.2f;
			m.m_loop = true;
		});
		string label = "";
		ss_ManageValueCounter counter = Add<ss_ManageValueCounter>(new GameObject("Score"), c => {
			c.m_type = ss_ManageValueCounter.DispType.COMMA;
			c.LabelHead = "Score ";
			c.SetCallDrawLabel(text => { label = text; Console.WriteLine("  label: " + text); });
		});

		//----------------------------------------------------
		// About three seconds of frames with one arrow key held.
		sound.PlayBgm("title");
		counter.SetValue(123456);
		counter.SetPlaySe("count", 10);
		Input.SetKey(KeyCode.RightArrow, true);
		for (int frame = 1; frame <= 180; frame++) {
			Player.Frame();
			if (frame % 30 != 0) { continue; }
			Console.WriteLine("frame " + frame + ": " + fps.Trim()
				+ " | pad press " + pad.GetPress() + " trigger " + pad.GetTrigger()
				+ " | mover " + mover.transform.localPosition
				+ " | " + label
				+ " | BGM " + sound.GetBgmNameCurrent() + (sound.Bgm.isPlaying ? " playing at " + sound.Bgm.time.ToString("F2") + " s" : " stopped"));
		}
	}
}
