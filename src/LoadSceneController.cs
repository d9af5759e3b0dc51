using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Load scene's script: opens the scene SceneController left pending, else the saved world.
/// </summary>
public class LoadSceneController : MonoBehaviour
{
    public float delay = 1f;

    void Start()
    {
        Invoke("LoadPendingScene", delay);
    }

    void LoadPendingScene()
    {
        string sceneName = string.IsNullOrEmpty(SceneController.PendingSceneToLoad)
            ? PlayerPrefs.GetInt("CurrentWorld", 1).ToString()
            : SceneController.PendingSceneToLoad;

        SceneController.PendingSceneToLoad = null;
        SceneManager.LoadScene(sceneName);
    }
}
