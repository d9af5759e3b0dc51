using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// BallController
///
/// What this script does:
/// - controls the ball movement
/// - supports Classic, Endless, and Retro.
/// - player can steer the ball in Classic and Endless mode
/// - Retro mode uses platform-style bounce and does not let the player steer.
/// - controls speed increases over time
/// - handles the custom trail/ghost effect
/// - resets when it hits the dead zone.
/// - Player can launch the ball.
/// </summary>
public class BallController : MonoBehaviour
{
    private static readonly int TiltDirectionHash = Animator.StringToHash("TiltDirection");

    [Header("Ghost Effect Settings")]
    public bool enableGhostEffect = true;
    public float baseGhostDistance = 0.15f;
    public float speedDistanceMultiplier = 0.05f;
    public float ghostFadeDuration = 0.3f;

    [Range(0f, 1f)]
    public float ghostStartingAlpha = 0.5f;

    public Color ghostColorTint = Color.white;

    public int poolSize = 15;

    [Header("References")]
    public Rigidbody2D rigidBody2D;
    public PlayerController player;
    public AudioSource audioSource;
    public Animator animator;
    public SpriteRenderer ballSpriteRenderer;

    [Header("Launch Settings")]
    public float baseSpeed = 3f;
    public float launchLockTime = 2f;
    public float startYOffset = 0.5f;

    [Header("Manual Start Position")]
    public bool useManualStartPosition = false;
    public Vector2 manualStartPosition = Vector2.zero;

    [Header("Speed Increase")]
    public float speedIncreaseInterval = 5f;
    public float speedIncreaseAmount = 0.5f;

    [Header("Game Mode Settings")]
    public List<BallModeSettings> modeSettings = new List<BallModeSettings>();

    [Header("Collision Sounds")]
    public List<BallSoundSettings> soundSettings = new List<BallSoundSettings>();

    // PRIVATE
    private Vector2 startPosition;
    private Vector2 lastVelocity;
    private float currentSpeed;
    private float speedTimer;

    private bool waitingForLaunch = true;
    private bool readyToLaunch = false;
    private bool inMotion = false;

    private int lastSentDirection = 0; // 1 = right, -1 = left, 0 = neutral

    private string currentMode = "Classic";

    // PUBLIC READ ONLY
    public float CurrentSpeed => currentSpeed;

    private List<GameObject> ghostPool;
    private Vector2 lastGhostSpawnPosition;

    // ---------------------------------------------------------
    // Setup
    // ---------------------------------------------------------
    private void Awake()
    {
        startPosition = useManualStartPosition
            ? manualStartPosition
            : (Vector2)transform.position;

        // Remove the display cap.
        // VSync 0 allows the game to push past the monitor refresh rate if the PC can handle it.
        QualitySettings.vSyncCount = 0;
        // 240 only caps the frame rate once VSync is off; per-frame work such as steering is
        // scaled by Time.deltaTime so it does not depend on it.
        Application.targetFrameRate = 240;

        InitializeGhostPool();
    }

    private void Start()
    {
        if (GameModeManager.Instance != null)
        {
            // The mode is read once here, so the Retro checks use this cached value while
            // GetCurrentModeSettings queries the manager every call.
            currentMode = GameModeManager.Instance.CurrentMode;
        }

        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (ballSpriteRenderer == null)
        {
            ballSpriteRenderer = GetComponent<SpriteRenderer>();
        }

        audioSource.playOnAwake = false;
        audioSource.spatialBlend = 0f;
        audioSource.dopplerLevel = 0f;

        currentSpeed = baseSpeed;
        speedTimer = 0f;

        ResetBall();
    }

    // ---------------------------------------------------------
    // Physics + Update Loop
    // ---------------------------------------------------------
    private void FixedUpdate()
    {
        if (rigidBody2D != null)
        {
            // Stored each physics step as the last velocity before the next collision.
            lastVelocity = rigidBody2D.linearVelocity;
        }
    }

    private void Update()
    {
        if (waitingForLaunch)
        {
            // Keeps the ball attached to the player before launch
            if (player != null)
            {
                transform.position = new Vector2(
                    player.transform.position.x,
                    player.transform.position.y + startYOffset
                );
            }

            if (readyToLaunch && Input.GetKeyDown(KeyCode.Space))
            {
                LaunchBall();
            }

            // Returning here stops the speed ramp and ghost spawning while the ball rides the
            // paddle.
            return;
        }

        // Speed ramp over time
        speedTimer += Time.deltaTime;

        // The timer resets to zero rather than subtracting the interval, so any overshoot is
        // dropped; with interval 5 and amount 0.5, speed rises from 3 to 3.5 after about 5 s of
        // flight.
        if (speedTimer >= speedIncreaseInterval)
        {
            currentSpeed += speedIncreaseAmount;
            speedTimer = 0f;
        }

        // Keeps the ball moving at the current speed
        if (rigidBody2D != null && rigidBody2D.linearVelocity.magnitude > 0.01f)
        {
            // Re-normalizing every frame holds speed at currentSpeed whatever the physics bounce
            // did to it; velocities at or below 0.01 are left alone so a stopped ball is not given
            // a direction.
            rigidBody2D.linearVelocity = rigidBody2D.linearVelocity.normalized * currentSpeed;
        }

        // Retro mode is intentionally locked to the paddle impact angle.
        if (inMotion && currentMode != "Retro")
        {
            BallModeSettings settings = GetCurrentModeSettings();
            // 0.035 is used only when modeSettings is empty.
            float steerStrength = settings != null ? settings.steerStrength : 0.035f;
            ApplySteering(steerStrength);
        }
        else
        {
            UpdateAnimation(0);
        }

        // Custom ghost effect
        if (inMotion && enableGhostEffect)
        {
            float distanceMoved = Vector2.Distance(transform.position, lastGhostSpawnPosition);

            // Ghost density decreases as the ball accelerates
            float requiredDistance = baseGhostDistance + (currentSpeed * speedDistanceMultiplier);

            if (distanceMoved >= requiredDistance)
            {
                SpawnGhost();
                lastGhostSpawnPosition = transform.position;
            }
        }
    }

    /// <summary>
    /// Finds the settings entry for the active mode.
    /// Falls back to the first entry in the list if none matches.
    /// </summary>
    private BallModeSettings GetCurrentModeSettings()
    {
        if (modeSettings == null || modeSettings.Count == 0)
        {
            return null;
        }

        string activeMode = "Classic";

        if (GameModeManager.Instance != null)
        {
            activeMode = GameModeManager.Instance.CurrentMode;
        }

        BallModeSettings match = modeSettings.Find(m => m.modeName == activeMode);

        // With no match the first entry is used, so its order in the list matters.
        return match != null ? match : modeSettings[0];
    }

    /// <summary>
    /// Curves the ball by rotating its travel direction.
    /// Does this instead of adding sideways force, so the ball can't stall out.
    /// </summary>
    private void ApplySteering(float steerStrength)
    {
        if (rigidBody2D == null) return;

        Vector2 currentVelocity = rigidBody2D.linearVelocity;

        if (currentVelocity.magnitude <= 0.001f)
        {
            return;
        }

        float turnAmount = 0f;
        int currentDirection = 0;

        // Left is positive rotation, right is negative rotation
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            turnAmount += steerStrength * Time.deltaTime;
            currentDirection = -1;
        }

        if (Input.GetKey(KeyCode.RightArrow))
        {
            turnAmount -= steerStrength * Time.deltaTime;
            currentDirection = 1;
        }

        UpdateAnimation(currentDirection);

        // With both arrows held the two turns cancel, but the animation still takes the right-tilt
        // value set last.
        if (Mathf.Abs(turnAmount) > float.Epsilon)
        {
            // turnAmount is in degrees, so steerStrength is degrees per second; the default 0.035
            // turns the ball very little per second.
            float currentAngle = Mathf.Atan2(currentVelocity.y, currentVelocity.x) * Mathf.Rad2Deg;
            float newAngle = currentAngle + turnAmount;

            Vector2 rotatedDirection = new Vector2(
                Mathf.Cos(newAngle * Mathf.Deg2Rad),
                Mathf.Sin(newAngle * Mathf.Deg2Rad)
            ).normalized;

            // Only the direction changes; the magnitude is kept so steering never slows or speeds
            // the ball.
            rigidBody2D.linearVelocity = rotatedDirection * currentVelocity.magnitude;
        }
    }

    private void UpdateAnimation(int direction)
    {
        if (animator != null && lastSentDirection != direction)
        {
            lastSentDirection = direction;
            animator.SetInteger(TiltDirectionHash, direction);

            // Forces the transition to happen instantly on the same frame input is processed
            animator.Update(0f);
        }
    }

    // ---------------------------------------------------------
    // Ball Trail / Ghost Logic
    // ---------------------------------------------------------
    private void InitializeGhostPool()
    {
        ghostPool = new List<GameObject>();

        for (int i = 0; i < poolSize; i++)
        {
            GameObject ghost = new GameObject($"BallGhost_{i}");

            SpriteRenderer sr = ghost.AddComponent<SpriteRenderer>();

            if (ballSpriteRenderer != null)
            {
                sr.sortingLayerID = ballSpriteRenderer.sortingLayerID;
                // One below the ball so ghosts draw behind it. This reads ballSpriteRenderer in
                // Awake, before Start fills it from GetComponent, so it only applies when the
                // reference is assigned in the Inspector.
                sr.sortingOrder = ballSpriteRenderer.sortingOrder - 1;
            }

            ghost.SetActive(false);
            ghostPool.Add(ghost);
        }
    }

    private void SpawnGhost()
    {
        if (ballSpriteRenderer == null) return;

        // When every pooled ghost is still fading, no ghost is spawned rather than the pool
        // growing.
        GameObject ghost = ghostPool.Find(g => !g.activeInHierarchy);
        if (ghost == null) return;

        ghost.transform.position = transform.position;
        ghost.transform.rotation = transform.rotation;
        ghost.transform.localScale = transform.localScale;

        SpriteRenderer sr = ghost.GetComponent<SpriteRenderer>();

        sr.sprite = ballSpriteRenderer.sprite;
        sr.color = new Color(
            ghostColorTint.r,
            ghostColorTint.g,
            ghostColorTint.b,
            ghostStartingAlpha
        );

        ghost.SetActive(true);

        // The coroutine runs on this component, so ResetBall's ClearAllActiveGhosts hides ghosts
        // whose fades may still be running and later hide them again.
        StartCoroutine(FadeGhostCoroutine(ghost, sr));
    }

    private IEnumerator FadeGhostCoroutine(GameObject ghost, SpriteRenderer sr)
    {
        float elapsed = 0f;
        Color startColor = sr.color;

        // A ghostFadeDuration of zero or less skips the loop and hides the ghost at once;
        // otherwise elapsed can pass the duration on the last frame, which Lerp clamps to alpha 0.
        while (elapsed < ghostFadeDuration)
        {
            elapsed += Time.deltaTime;

            float progress = elapsed / ghostFadeDuration;

            sr.color = new Color(
                startColor.r,
                startColor.g,
                startColor.b,
                Mathf.Lerp(ghostStartingAlpha, 0f, progress)
            );

            yield return null;
        }

        ghost.SetActive(false);
    }

    private void ClearAllActiveGhosts()
    {
        if (ghostPool == null) return;

        foreach (GameObject ghost in ghostPool)
        {
            if (ghost != null)
            {
                ghost.SetActive(false);
            }
        }
    }

    // ---------------------------------------------------------
    // Launch Logic
    // ---------------------------------------------------------

    /// <summary>
    /// Used when the ball is touched by the bottom wall.
    /// Only resets this ball and does not switch levels.
    /// </summary>
    public void ResetBall()
    {
        transform.position = startPosition;

        if (rigidBody2D != null)
        {
            rigidBody2D.linearVelocity = Vector2.zero;
        }

        waitingForLaunch = true;
        inMotion = false;
        readyToLaunch = false;

        currentSpeed = baseSpeed;
        speedTimer = 0f;
        lastGhostSpawnPosition = startPosition;

        ClearAllActiveGhosts();
        UpdateAnimation(0);
    }

    /// <summary>
    /// Used when the ball is waiting and the player can press Space to launch it.
    /// </summary>
    public void AllowLaunch()
    {
        readyToLaunch = true;
    }

    public void BlockLaunch()
    {
        readyToLaunch = false;
    }

    public void LaunchBall()
    {
        // Guards against launching twice and against launching before AllowLaunch, even when
        // called from outside Update.
        if (!readyToLaunch || inMotion) return;

        // Always going up-right so the ball does not make the game unfair
        Vector2 launchDir = new Vector2(1f, 1f).normalized;

        waitingForLaunch = false;
        inMotion = true;
        // Starting the trail measure here stops a burst of ghosts from the paddle ride before
        // launch.
        lastGhostSpawnPosition = transform.position;

        if (rigidBody2D != null)
        {
            rigidBody2D.linearVelocity = launchDir * currentSpeed;
        }

        // Cleared after launch so the next ResetBall cycle needs a fresh AllowLaunch.
        readyToLaunch = false;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // The sound is chosen by the other object's tag, so it plays before the Retro or DeadZone
        // handling and also on the dead-zone hit.
        if (collision.contactCount > 0)
        {
            PlayCollisionSound(collision.gameObject.tag);
        }

        // Retro mode uses paddle-style bounce.
        if (collision.gameObject.CompareTag("Player") && currentMode == "Retro")
        {
            ApplyRetroBounce(collision);
            return;
        }

        if (collision.gameObject.CompareTag("DeadZone"))
        {
            if (player != null)
            {
                player.ResetPlayer();
            }
            
            if (GameManager.Instance != null)
            {
                GameManager.Instance.LoseHealth();
            }

            // Resetting the ball last puts it back to waiting and base speed after the player and
            // health are updated.
            ResetBall();
        }
    }

    private void ApplyRetroBounce(Collision2D collision)
    {
        if (rigidBody2D == null) return;

        ContactPoint2D contact = collision.GetContact(0);

        float paddleWidth = collision.collider.bounds.size.x;
        // hitX is the contact offset from the paddle centre as a fraction of its half-width,
        // clamped to -1..1; it assumes the paddle's transform sits at its collider's horizontal
        // centre.
        float hitX = Mathf.Clamp(
            (contact.point.x - collision.transform.position.x) / (paddleWidth / 2f),
            -1f,
            1f
        );

        // Maps the hit position on the paddle to a bounce angle.
        float maxBounce = 75f;
        float angle = hitX * maxBounce * Mathf.Deg2Rad;

        // Sin for x and Cos for y measure the angle from straight up, so hitX 0 sends the ball
        // vertically and hitX 1 sends it 75 degrees to the right.
        Vector2 bounceDir = new Vector2(
            Mathf.Sin(angle),
            Mathf.Cos(angle)
        ).normalized;

        rigidBody2D.linearVelocity = bounceDir * currentSpeed;

        // A centre hit gives exactly zero x, which this then nudges off the vertical.
        PreventStraightLines();
    }

    private void PreventStraightLines()
    {
        if (rigidBody2D == null) return;

        Vector2 vel = rigidBody2D.linearVelocity;

        // Nudges near-axis velocities so the ball never travels in a perfectly straight line
        if (Mathf.Abs(vel.x) < 0.1f)
        {
            vel.x += Random.Range(0.05f, 0.15f) * (Random.value > 0.5f ? 1 : -1);
        }

        if (Mathf.Abs(vel.y) < 0.1f)
        {
            vel.y += Random.Range(0.05f, 0.15f) * (Random.value > 0.5f ? 1 : -1);
        }

        rigidBody2D.linearVelocity = vel.normalized * currentSpeed;
    }

    private void PlayCollisionSound(string tag)
    {
        if (soundSettings == null || soundSettings.Count == 0 || audioSource == null) return;

        BallSoundSettings setting = soundSettings.Find(x => x.tagName == tag);
        if (setting == null || setting.sounds.Count == 0) return;

        int index = Random.Range(0, setting.sounds.Count);
        AudioClip clip = setting.sounds[index];

        if (clip != null)
        {
            audioSource.PlayOneShot(clip, setting.volume);
        }
    }
}
