/*
 * Named audio clip entries plus a one-slot sound delay record.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AudioClipData {
    public AudioClip clip;
    public string clip_name;
    public string name;
}

public class SoundDelayData {
    public int id = -1;
    public float frame = 0;

    public void Clear() {
        this.id = -1;
        this.frame = 0;
    }
    /// <summary>
    /// Stores only into an empty slot (id below zero); otherwise returns false and keeps the old
    /// values.
    /// </summary>
    public bool Set(int set_id, float set_frame)
    {
        if (this.id < 0)
        {
            this.id = set_id;
            this.frame = set_frame;
            return true;
        }
        return false;
    }
}
