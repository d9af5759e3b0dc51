/*
 * Serializable pairing of a tag name with sound clips and a playback volume from 0 to 1.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BallSoundSettings
{
    public string tagName = "Brick";

    public List<AudioClip> sounds = new List<AudioClip>();

    [Range(0f, 1f)] public float volume = 1f;
}
