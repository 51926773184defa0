using System;
using UnityEngine;
using Xunit;

// The engine is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host's part: a fresh scene with the shared managers that the components look up,
/// components added with the fields a scene would set, and frames.
/// </summary>
public static class Host
{
	public static ss_ManageFps Fps;
	public static ss_SystemPad Pad;
	public static ss_SystemFade Fade;
	public static ss_SystemSound Sound;

	public static void Begin()
	{
		Player.Reset();
		ss_ManageFps.PauseOff();
		ss_AnimePattern.SetPause(false);
		Fps = Add<ss_ManageFps>(new GameObject("Fps"));
		Pad = Add<ss_SystemPad>(new GameObject("Pad"));
		Fade = Add<ss_SystemFade>(new GameObject("Fade"));
		Sound = Add<ss_SystemSound>(new GameObject("Sound"), s => {
			s.ClipBgm = new[] { Clip("bgm0", 2), Clip("bgm1", 2) };
			s.ClipSe = new[] { Clip("se0", 0.5f), Clip("se1", 0.5f) };
			s.ClipVoice = new[] { Clip("voice0", 1) };
		});
	}

	public static AudioClipData Clip(string name, float seconds)
	{
		return new AudioClipData { name = name, clip = AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false) };
	}

	// The fields are set before Awake, as a scene holds them.
	public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		bool active = go.activeSelf;
		go.SetActive(false);
		T c = go.AddComponent<T>();
		if (set != null) { set(c); }
		go.SetActive(active);
		return c;
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++) { Player.Frame(); }
	}
}
