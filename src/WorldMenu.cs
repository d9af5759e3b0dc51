/*
 * Enables the world buttons up to the highest unlocked world saved in PlayerPrefs, and sets that
 * value to 1 on the first run.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldMenu : MonoBehaviour
{
    [Header("Assign buttons in Inspector (1 = World 1, etc.)")]
    public Button[] worldButtons;

    void Start()
    {
        if (!PlayerPrefs.HasKey("MaxUnlockedWorld"))
        {
            PlayerPrefs.SetInt("MaxUnlockedWorld", 1);
            PlayerPrefs.Save();
        }

        UpdateWorldButtons();
    }

    public void UpdateWorldButtons()
    {
        int maxUnlocked = PlayerPrefs.GetInt("MaxUnlockedWorld", 1);

        for (int i = 0; i < worldButtons.Length; i++)
        {
            int worldNumber = i + 1;
            if (worldButtons[i] != null)
            {
                // Button index i is world i+1: with MaxUnlockedWorld at 2, the first two buttons
                // work and the rest are disabled.
                worldButtons[i].interactable = worldNumber <= maxUnlocked;
            }
        }
    }
}
