using UnityEngine;
using System.Collections;

/// <summary>
/// Holds the level's lives and brick count, arms the ball's launch and ends the level with a panel.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    [Header("References")]
    public BallController ball;
    public PlayerController player;

    [Header("Lives")]
    public int health = 3;

    [Header("Panels")]
    public GameObject levelCompletePanel;
    public GameObject gameOverPanel;

    private int bricksLeft;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Boss bricks are left out; the boss itself counts as one brick.
        foreach (BrickController brick in FindObjectsOfType<BrickController>())
        {
            if (!brick.CompareTag("BossBrick")) bricksLeft++;
        }

        foreach (WoodBrickController brick in FindObjectsOfType<WoodBrickController>())
        {
            if (!brick.CompareTag("BossBrick")) bricksLeft++;
        }

        bricksLeft += FindObjectsOfType<BossController>().Length;

        ArmLaunch();
    }

    public void LoseHealth()
    {
        health--;

        if (health <= 0)
        {
            EndLevel(gameOverPanel);
        }
        else
        {
            ArmLaunch();
        }
    }

    public void BrickDestroyed()
    {
        bricksLeft--;

        if (bricksLeft > 0) return;

        // The next world unlocks; a world unlocked before is never locked again.
        int nextWorld = PlayerPrefs.GetInt("CurrentWorld", 1) + 1;
        if (nextWorld > PlayerPrefs.GetInt("MaxUnlockedWorld", 1))
        {
            PlayerPrefs.SetInt("MaxUnlockedWorld", nextWorld);
            PlayerPrefs.Save();
        }

        EndLevel(levelCompletePanel);
    }

    public void ResetLevel()
    {
        ball.ResetBall();
        player.ResetPlayer();
        ArmLaunch();
    }

    private void ArmLaunch()
    {
        StartCoroutine(AllowLaunchAfterLock());
    }

    private IEnumerator AllowLaunchAfterLock()
    {
        yield return new WaitForSeconds(ball.launchLockTime);
        ball.AllowLaunch();
    }

    private void EndLevel(GameObject panel)
    {
        ball.BlockLaunch();
        player.DisableControl();

        if (panel != null)
        {
            panel.SetActive(true);
        }

        // SceneController's ResetTimeAndAudio undoes the pause when the player leaves.
        Time.timeScale = 0f;
    }
}
