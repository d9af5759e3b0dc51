/*
 * Plays the splash animation, can play a jingle after a short wait, and loads MainMenu after delay
 * seconds whether or not the jingle or the animator is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class SplashSceneController : MonoBehaviour
{
    public string animationState = "Splash";
    public float delay = 2f;
    public AudioClip jingle;
    public float jingleDelay = 0.2f;
    public Animator animator;
    
    private AudioSource audioSource;
    
    void Awake()
    {
        // The AudioSource is created in Awake so that it exists before Start schedules playback.
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.clip = jingle;
        audioSource.playOnAwake = false;
        audioSource.loop = false;
    }

    void Start()
    {
        if (animator != null)
        {
            animator.Play(animationState);
        }

        if (jingle != null)
        {
            StartCoroutine(PlayJingleWithDelay());
        }

        // Invoke finds LoadMainMenu by its name string, so renaming that method stops the scene
        // change.
        Invoke("LoadMainMenu", delay);
    }
    
    IEnumerator PlayJingleWithDelay()
    {
        yield return new WaitForSeconds(jingleDelay);
        audioSource.Play();
    }

    void LoadMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
