using UnityEngine;

/// <summary>
/// Keeps the chosen game mode across scene loads; ball, player and bricks read CurrentMode.
/// </summary>
public class GameModeManager : MonoBehaviour
{
    public static GameModeManager Instance { get; private set; }

    public string CurrentMode { get; private set; } = "Classic";

    private void Awake()
    {
        // A copy in a later-loaded scene destroys itself so only the first survives loads.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Button target on the game mode menu: Classic, Endless, Retro, Ice or Tiny.
    /// </summary>
    public void SetMode(string mode)
    {
        CurrentMode = mode;
    }
}
