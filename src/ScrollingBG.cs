/*
 * Keeps one scrolling background alive across scene loads and shows it only in scenes listed in
 * allowedScenes. Later copies destroy themselves in Awake. The copy that stays scrolls its
 * material's texture offset each frame and resets the offset whenever a scene load turns it on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScrollingBG : MonoBehaviour
{
    public float speed;

    [SerializeField] private Renderer bgRenderer;
    private Material runtimeMaterial;

    public string[] allowedScenes;  // e.g. new string[] { "GameMode", "SelectLevel"}

    private static ScrollingBG instance;
    private Vector2 offset;
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        // Renderer.material gives this renderer its own material instance, so changing the offset
        // does not touch the shared asset.
        runtimeMaterial = bgRenderer.material;

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void Update()
    {
        if (!gameObject.activeSelf) return;

        offset.x += speed * Time.deltaTime;
        // Wraps within one texture width; at speed 0.25 the offset cycles every 4 seconds.
        offset.x %= 1f;
        runtimeMaterial.mainTextureOffset = offset;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        bool shouldActivate = false;
        foreach (var sceneName in allowedScenes)
        {
            if (scene.name == sceneName)
            {
                shouldActivate = true;
                break;
            }
        }

        gameObject.SetActive(shouldActivate);

        if (shouldActivate)
        {
            offset = Vector2.zero;
            runtimeMaterial.mainTextureOffset = offset;
        }
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
