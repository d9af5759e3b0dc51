/*
 * Steps through a list of Animator states on the tutorial object, one step per Space press. After
 * the last state it hides the object and disables itself. currentStep indexes animationStates, and
 * UpdateAnimation plays that state.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    [Header("Settings")]
    public GameObject tutorialObject;
    public string[] animationStates = { "LaunchStep", "MoveStep", "RotateStep" };
    
    private int currentStep = 0;
    private Animator animator;
    
    void Start()
    {
        if (tutorialObject != null)
        {
            animator = tutorialObject.GetComponent<Animator>();
            tutorialObject.SetActive(true);
            UpdateAnimation();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            currentStep++;
        
            // With three states, the third press makes currentStep 3, which equals Length, so the
            // tutorial ends instead of reading past the array.
            if (currentStep < animationStates.Length)
            {
                UpdateAnimation();
            }
            else
            {
                FinishTutorial();
            }
        }
    }

    void UpdateAnimation()
    {
        if (animator != null)
        {
            animator.Play(animationStates[currentStep]);
        }
    }

    void FinishTutorial()
    {
        if (animator != null)
        {
            animator.enabled = false;
        }
    
        if (tutorialObject != null)
        {
            tutorialObject.SetActive(false);
        }
    
        // Disabling the component stops Update, so later Space presses are ignored.
        this.enabled = false;
    }
}
