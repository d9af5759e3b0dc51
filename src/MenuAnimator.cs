using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the menu's exit animation; SceneController waits for it before loading the next scene.
/// </summary>
public class MenuAnimator : MonoBehaviour
{
    [Header("Exit Animation")]
    public Animator animator;
    public string exitTrigger = "Exit";
    public float exitDuration = 1f;

    public IEnumerator ExitAnimation()
    {
        if (animator != null)
        {
            animator.SetTrigger(exitTrigger);
        }

        yield return new WaitForSeconds(exitDuration);
    }
}
