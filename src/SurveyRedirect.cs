/*
 * Opens a fixed feedback survey page in the browser when called.
 */
using UnityEngine;

public class SurveyRedirect : MonoBehaviour
{
    public void SurveyRedirectFunction()
    {
        Application.OpenURL("https://survey.example/feedback");
    }
}
