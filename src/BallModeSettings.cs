using UnityEngine;

// This C# script defines BallModeSettings, a serializable class that stores properties for a ball mode,
// such as its name and steering strength. These settings can be configured in the Unity Inspector.

[System.Serializable]
public class BallModeSettings
{
    /// <summary>
    /// The mode name is a plain string, so it must match the mode name used elsewhere character for
    /// character.
    /// </summary>
    public string modeName = "Classic";
    public float steerStrength = 0.035f;
}
