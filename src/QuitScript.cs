using UnityEngine;

/// <summary>
/// Button target that closes the application.
/// </summary>
public class QuitScript : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void QuitGame()
    {
        // Has no effect inside the editor.
        Application.Quit();
    }
}
