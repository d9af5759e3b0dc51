/*
 * Menu buttons change scenes through LoadSceneWithAnimation, which unpauses time and audio, waits
 * for the menu exit animation or a fixed delay, then loads the scene by name or path. GoToWorld
 * also records the chosen world in PlayerPrefs and in a static field before it loads the Load
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class SceneController : MonoBehaviour
{
    public static string PendingSceneToLoad;
    public MenuAnimator menuAnimator;
    public float exitDelay = 1.5f;

    public void GoToMainMenu()
    {
        StartCoroutine(LoadSceneWithAnimation("MainMenu"));
    }

    public void GoToGameModeMenu()
    {
        StartCoroutine(LoadSceneWithAnimation("GameModemenu"));
    }

    public void Launch()
    {
        StartCoroutine(LoadSceneWithAnimation("Load")); 
    }

    public void GoToNextScene()
    {
        int nextIndex = SceneManager.GetActiveScene().buildIndex + 1;

        // Past the last build index it falls back to MainMenu; for example, active index 4 of 5
        // scenes gives 5, which is not below 5.
        string nextSceneName = nextIndex < SceneManager.sceneCountInBuildSettings
            ? SceneUtility.GetScenePathByBuildIndex(nextIndex)
            : "MainMenu";

        StartCoroutine(LoadSceneWithAnimation(nextSceneName));
    }

    public void GoToWorld(int worldIndex)
    {
        PlayerPrefs.SetInt("CurrentWorld", worldIndex);
        PlayerPrefs.Save();

        PendingSceneToLoad = worldIndex.ToString();
        StartCoroutine(LoadSceneWithAnimation("Load"));
    }

    IEnumerator LoadSceneWithAnimation(string sceneName)
    {
        // This must come first: WaitForSeconds uses scaled time, so with timeScale at 0 the delay
        // would never end.
        ResetTimeAndAudio();

        if (menuAnimator != null)
        {
            yield return menuAnimator.ExitAnimation();
        }
        else
        {
            yield return new WaitForSeconds(exitDelay);
        }

        SceneManager.LoadScene(sceneName);
    }

    void ResetTimeAndAudio()
    {
        Time.timeScale = 1f;
        AudioListener.pause = false;
        AudioListener.volume = 1f;
    }
}
