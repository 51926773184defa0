/*
 * Plays background music, sound effects and voice clips for a Unity scene from one component that
 * owns every AudioSource it uses. Awake builds fixed pools: two looping sources that take turns
 * for background music, eight sources for effects and four for voice. FixedUpdate advances
 * background crossfades and counts down delayed effects, both measured in frames taken from the
 * object returned by ss_uo.GetFps. Clips are chosen by index into the inspector arrays or by name
 * through linear lookups. Setting a channel's volume to exactly zero makes effect and voice
 * requests return null without playing.
 */
using System;

using UnityEngine;

// @singleton
public class ss_SystemSound : MonoBehaviour
{
  private const int BGM_RES_COUNT = 2;

  public const int SE_PLAY_LIMIT = 8;
  public const int VOICE_PLAY_LIMIT = 4;

  public AudioClipData[] ClipBgm;
  public AudioClipData[] ClipSe;
  public AudioClipData[] ClipVoice;

  public float DefaultVolumeBgm = 0.5f;
  public float DefaultVolumeSe = 0.5f;
  public float DefaultVolumeVoice = 0.5f;

  public int BgmFadeFrame = 30;

  public bool DontDestroy = true;

  /// <summary>
  /// Filled lazily by the Instance getter through a scene search; Awake does not assign it.
  /// </summary>
  protected static ss_SystemSound instance;
  public static ss_SystemSound Instance
  {
    get
    {
      if (instance == null)
      {
        instance = (ss_SystemSound)FindObjectOfType(typeof(ss_SystemSound));
      }
      return instance;
    }
  }

  public static void DestroyInstance()
  {
    if (instance != null)
    {
      Destroy(instance.gameObject);
      instance = null;
    }
  }

  public AudioSource Bgm{ get { return m_bgm; } }

  private AudioSource m_bgm = null;
  private AudioSource m_bgm_fade = null;
  /// <summary>
  /// The two background sources; a crossfade moves m_bgm to whichever one is not currently playing.
  /// </summary>
  private AudioSource[] m_bgm_res = new AudioSource[BGM_RES_COUNT];
  private AudioSource[] m_se = new AudioSource[SE_PLAY_LIMIT];
  private AudioSource[] m_voice = new AudioSource[VOICE_PLAY_LIMIT];
  /// <summary>
  /// Index of the requested background track, or -1 after StopBgm; IsBgmPlay reads this rather than
  /// the AudioSource state.
  /// </summary>
  private int m_bgm_current = -1;
  /// <summary>
  /// Length of the running crossfade in frames; any value above zero means a fade is active.
  /// </summary>
  private float m_bgm_fade_frame = 0f;
  private float m_bgm_fade_frame_cur = 0f;
  /// <summary>
  /// Volume the incoming track ramps up to and the outgoing track ramps down from.
  /// </summary>
  private float m_bgm_fade_vol = 0.5f;
  private float m_master_vol_bgm = 0f;
  private float m_master_vol_se = 0f;
  private float m_master_vol_voice = 0f;
  /// <summary>
  /// One pending-delay slot per effect source; a slot whose id is below zero is idle.
  /// </summary>
  private SoundDelayData[] m_se_delay = new SoundDelayData[SE_PLAY_LIMIT];

  private ss_ManageFps m_fps = null;

  void Awake()
  {
    if (DontDestroy == true)
    {
      DontDestroyOnLoad(this);
    }
    m_fps = ss_uo.GetFps();

    // BGMを生成
    for (int i = 0; i < BGM_RES_COUNT; i++)
    {
      // Looping is set here once, so every background track repeats until stopped or replaced.
      m_bgm_res[i] = gameObject.AddComponent<AudioSource>();
      m_bgm_res[i].loop = true;
    }
    m_bgm = m_bgm_res[0];
    m_bgm_fade = null;

    // SEを生成
    for (int i = 0; i < SE_PLAY_LIMIT; i++)
    {
      m_se[i] = gameObject.AddComponent<AudioSource>();
      m_se_delay[i] = new SoundDelayData();
    }

    // VOICEを生成
    for (int i = 0; i < VOICE_PLAY_LIMIT; i++)
    {
      m_voice[i] = gameObject.AddComponent<AudioSource>();
    }

    // These calls need the pools above, since each setter writes to the sources it owns.
    SetVolumeBgm(DefaultVolumeBgm);
    SetVolumeSe(DefaultVolumeSe);
    SetVolumeVoice(DefaultVolumeVoice);
  }

  void Start()
  {
  }

  void FixedUpdate()
  {
    UpdateBgmFade();
    UpdateSeDelay();
  }

  // -----------------------------------------
  // BGM
  // -----------------------------------------
  public void PlayBgm(int index)
  {
    PlayBgm(index, true);
  }

  public void PlayBgm(int index, bool force_stop)
  {
    PlayBgm(index, force_stop, BgmFadeFrame);
  }

  public void PlayBgm(int index, bool force_stop, int fade_frame)
  {
    PlayBgm(index, force_stop, fade_frame, true);
  }

  public void PlayBgm(
    int index,
    bool force_stop,
    int fade_frame,
    bool pitch_reset)
  {
    if (index < 0 || index >= ClipBgm.Length)
    {
      return;
    }

    // The current volume is carried over to the next track, so the master volume survives track
    // changes; during a fade the volume it ramps to is carried instead.
    float vol = (IsBgmFade() == true) ? m_bgm_fade_vol : m_bgm.volume;
    // With force_stop the old track is cut at once and the new clip reuses the same source, so no
    // crossfade happens.
    if (IsBgmPlay() == true)
    {
      if (force_stop == true)
      {
        m_bgm.Stop();
      }
      else
      {
        // Requesting the track already playing is ignored only in the non-forced path.
        if (index == m_bgm_current)
        {
          return;
        }

        // そのまま再生
        if (fade_frame <= 0)
        {
          m_bgm.Stop();
        }
        else
        {
          // クロスフェード
          m_bgm_fade = m_bgm;
          m_bgm_fade_frame = fade_frame;
          m_bgm_fade_frame_cur = 0f;
          m_bgm_fade_vol = vol;
          vol = 0f;

          // Example: with fade_frame 30 the incoming source starts at volume 0 and the outgoing
          // one keeps m_bgm_fade_vol until UpdateBgmFade shifts them.
          m_bgm = ((m_bgm == m_bgm_res[0]) ? m_bgm_res[1] : m_bgm_res[0]);
          // The incoming track inherits the outgoing pitch, which pitch_reset may then override.
          m_bgm.pitch = m_bgm_fade.pitch;
        }
      }
    }

    // リセットの場合
    if (pitch_reset == true)
    {
      m_bgm.pitch = 1f;
    }

    m_bgm.clip = ClipBgm[index].clip;
    m_bgm.volume = vol;
    m_bgm.Play();
    m_bgm_current = index;
  }

  public void PlayBgm(string name)
  {
    PlayBgm(name, true);
  }

  public void PlayBgm(string name, bool force_stop)
  {
    PlayBgm(name, force_stop, BgmFadeFrame);
  }

  public void PlayBgm(string name, bool force_stop, int fade_frame)
  {
    PlayBgm(name, force_stop, fade_frame, true);
  }

  public void PlayBgm(
    string name,
    bool force_stop,
    int fade_frame,
    bool pitch_reset)
  {
    int index = GetBgmIndex(name);
    if (index < 0)
    {
      return;
    }
    PlayBgm(index, force_stop, fade_frame, pitch_reset);
  }

  public void StopBgm()
  {
    // Only the active source is stopped here; a fading source is stopped by ClearBgmFade.
    m_bgm.Stop();
    m_bgm_current = -1;
    if (IsBgmFade() == true)
    {
      ClearBgmFade();
    }
  }

  public int GetBgmIndex(string name)
  {
    for (int i = 0; i < ClipBgm.Length; i++)
    {
      // Returns the first entry whose name matches under String.CompareTo, which is
      // culture-sensitive; a null name never matches, so -1 results.
      if (ClipBgm[i].name.CompareTo(name) == 0)
      {
        return i;
      }
    }
    return -1;
  }

  public string GetBgmName(int index)
  {
    if (index >= 0 && index < ClipBgm.Length)
    {
      return ClipBgm[index].name;
    }
    return null;
  }

  public int GetBgmIndexCurrent()
  {
    return m_bgm_current;
  }

  public string GetBgmNameCurrent()
  {
    return GetBgmName(m_bgm_current);
  }

  public bool IsBgmPlay()
  {
    return m_bgm_current >= 0;
  }

  public bool IsBgmFade()
  {
    return (m_bgm_fade_frame > 0f);
  }

  /// <summary>
  /// Writes only the active source, so during a crossfade the next UpdateBgmFade step recomputes
  /// its volume from m_bgm_fade_vol.
  /// </summary>
  public void SetVolumeBgm(float rate)
  {
    m_bgm.volume = rate;
    m_master_vol_bgm = rate;
  }

  public float GetMasterVolumeBgm()
  {
    return m_master_vol_bgm;
  }

  public void SetBgmPitch(float val)
  {
    m_bgm.pitch = val;
  }

  public float GetBgmPitch()
  {
    return m_bgm.pitch;
  }

  void UpdateBgmFade()
  {
    if (m_bgm_fade_frame <= 0f)
    {
      return;
    }

    // Progress is accumulated from passed frames, so the fade length follows frame count rather
    // than seconds.
    m_bgm_fade_frame_cur += m_fps.GetPassedFrame();

    if (m_bgm_fade_frame_cur < m_bgm_fade_frame)
    {
      // Example: m_bgm_fade_vol 0.5 and 15 of 30 frames gives rate 0.5, so both tracks sit at 0.25
      // and their volumes always sum to 0.5.
      float rate = m_bgm_fade_frame_cur / m_bgm_fade_frame;
      m_bgm.volume = m_bgm_fade_vol * rate;
      m_bgm_fade.volume = m_bgm_fade_vol - m_bgm.volume;
    }
    else
    {
      // 終了
      m_bgm.volume = m_bgm_fade_vol;
      ClearBgmFade();
    }

  }

  void ClearBgmFade()
  {
    // Stopping and nulling the outgoing source ends IsBgmFade, which lets the next PlayBgm start a
    // fresh crossfade.
    m_bgm_fade.Stop();
    m_bgm_fade_frame = 0f;
    m_bgm_fade_frame_cur = 0f;
    m_bgm_fade = null;
  }

  // -----------------------------------------
  // SE
  // -----------------------------------------
  public AudioSource PlaySe(int index)
  {
    // An exact zero master volume drops the request before any source is used, so muted effects
    // never take a slot.
    if (m_master_vol_se == 0f)
    {
      // 鳴らさない
      return null;
    }

    if (index >= 0 && index < ClipSe.Length)
    {
      return PlayAudioEmpty(m_se, ClipSe[index]);
    }
    return null;
  }

  /// <summary>
  /// Shared by effects and voice; returns the started source so callers can adjust it further.
  /// </summary>
  AudioSource PlayAudioEmpty(AudioSource[] array, AudioClipData data)
  {
    AudioSource oldest_audio = null;

    // 空いているSourceを検索
    float max_time = 0f;
    foreach (AudioSource source in array)
    {
      // The first idle source in pool order is reused immediately.
      if (source.isPlaying == false)
      {
        source.clip = data.clip;
        source.Play();
        return source;
      }

      // The null check picks the first playing source before any time comparison; later ones
      // replace it only with a strictly larger playback time.
      if (max_time < source.time || oldest_audio == null)
      {
        oldest_audio = source;
        max_time = source.time;
      }
    }

    // 演奏時間が一番長いものの終了
    if (oldest_audio != null)
    {
      oldest_audio.Stop();

      oldest_audio.clip = data.clip;
      oldest_audio.Play();
      return oldest_audio;
    }
    return null;
  }

  public AudioSource PlaySe(string name)
  {
    int index = GetSeIndex(name);
    if (index >= 0)
    {
      return PlaySe(index);
    }
    return null;
  }

  public void PlaySeDelay(int index, float delay_frame)
  {
    if (index >= 0 && index < ClipSe.Length)
    {
      foreach (SoundDelayData data in m_se_delay)
      {
        // The request goes to the first slot whose Set returns true; when none accepts, the
        // request is dropped without notice.
        if( data.Set(index, delay_frame) == true)
        {
          // 追加完了
          break;
        }
      }
    }
  }

  public void PlaySeDelay(string name, float delay_frame)
  {
    // An unknown name yields -1, which the range check above rejects.
    PlaySeDelay(GetSeIndex(name), delay_frame);
  }

  public int GetSeIndex(string name)
  {
    for (int i = 0; i < ClipSe.Length; i++)
    {
      if (ClipSe[i].name.CompareTo(name) == 0)
      {
        return i;
      }
    }
    return -1;
  }

  public bool IsPlaySe()
  {
    foreach (AudioSource elem in m_se)
    {
      if (elem.isPlaying == true)
      {
        return true;
      }
    }
    return false;
  }

  public bool IsPlaySe(string name)
  {
    return IsPlaySe(GetSeIndex(name));
  }

  public bool IsPlaySe(int index)
  {
    if (index < 0 || index >= ClipSe.Length)
    {
      return false; 
    }
    // True when any effect source is playing the same clip object, whichever slot holds it.
    return IsPlayAudio(m_se, ClipSe[index]);
  }
  bool IsPlayAudio(AudioSource[] array, AudioClipData data)
  {
    foreach (AudioSource elem in array)
    {
      if (elem.isPlaying == true && elem.clip == data.clip)
      {
        return true;
      }
    }
    return false;
  }

  public void StopSe()
  {
    foreach (AudioSource elem in m_se)
    {
      if (elem.isPlaying == true)
      {
        elem.Stop();
      }
    }
  }

  public void StopSe(int index)
  {
    // Here the index selects a source in the pool, not a clip in ClipSe.
    if (index >= 0 && index < SE_PLAY_LIMIT)
    {
      AudioSource audio = m_se[index];
      if (audio.isPlaying == true)
      {
        audio.Stop();
      }
    }
  }

  public void SetVolumeSe(float rate)
  {
    foreach (AudioSource elem in m_se)
    {
      elem.volume = rate;
    }
    // The stored rate is what PlaySe compares with zero to decide whether to play.
    m_master_vol_se = rate;
  }

  public float GetMasterVolumeSe()
  {
    return m_master_vol_se;
  }


  void UpdateSeDelay()
  {
    foreach (SoundDelayData data in m_se_delay)
    {
      if (data.id < 0)
      {
        continue;
      }

      // Counts down by passed frames; once at or below zero the effect goes through PlaySe, so a
      // muted channel discards it too.
      data.frame -= m_fps.GetPassedFrame();
      if (data.frame <= 0f)
      {
        // 再生
        PlaySe(data.id);
        // 初期化
        data.Clear();
      }
    }
  }

  // ディレイ再生をリセット
  public void ResetSeDelay()
  {
    // Pending effects are discarded without playing.
    foreach (SoundDelayData data in m_se_delay)
    {
      data.Clear();
    }
  }

  // -----------------------------------------
  // VOICE
  // -----------------------------------------
  public AudioSource PlayVoice(int index)
  {
    if (m_master_vol_voice == 0f)
    {
      // 鳴らさない
      return null;
    }

    if (index >= 0 && index < ClipVoice.Length)
    {
      // Voice shares the oldest-first reuse of effects, but with its own four-source pool.
      return PlayAudioEmpty(m_voice, ClipVoice[index]);
    }
    return null;
  }

  public AudioSource PlayVoice(string name)
  {
    int index = GetVoiceIndex(name);
    if (index >= 0)
    {
      return PlayVoice(index);
    }
    return null;
  }

  public bool IsPlayVoice(string name)
  {
    return IsPlayVoice(GetVoiceIndex(name));
  }

  public bool IsPlayVoice(int index)
  {
    if (index < 0 || index >= ClipVoice.Length)
    {
      return false;
    }
    return IsPlayAudio(m_voice, ClipVoice[index]);
  }

  public void StopVoice()
  {
    foreach (AudioSource elem in m_voice)
    {
      if (elem.isPlaying == true)
      {
        elem.Stop();
      }
    }
  }

  public void StopVoice(int index)
  {
    // Like StopSe, this index selects a pooled source, not an entry in ClipVoice.
    if (index >= 0 && index < m_voice.Length)
    {
      AudioSource audio = m_voice[index];
      if (audio.isPlaying == true)
      {
        audio.Stop();
      }
    }
  }

  public int GetVoiceIndex(string name)
  {
    for (int i = 0; i < ClipVoice.Length; i++)
    {
      if (ClipVoice[i].name.CompareTo(name) == 0)
      {
        return i;
      }
    }
    return -1;
  }

  public void SetVolumeVoice(float rate)
  {
    foreach (AudioSource elem in m_voice)
    {
      elem.volume = rate;
    }
    m_master_vol_voice = rate;
  }

  public float GetMasterVolumeVoice()
  {
    return m_master_vol_voice;
  }

}
