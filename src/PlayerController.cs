/*
 * Drives a 2D player body from the WASD keys, sets its damping from the game mode, and sends it
 * back to a start point with a blinking sprite. Update reads the keys and pushes force each frame
 * while canControl is true; DisableControl and EnableControl flip that flag from outside.
 * ResetPlayer moves the body to the position captured in Awake, zeroes its velocity and runs the
 * flicker coroutine.
 */
using UnityEngine;
using System.Collections;
public class PlayerController : MonoBehaviour
{
    public float moveSpeed = 25f;
    public Rigidbody2D rigidBody2D;

    [Header("Mode Settings")]
    public float defaultDrag = 1f; 
    public float iceDrag = 0.5f;   

    [Header("Start Position")]
    public bool useManualStartPosition = false;
    public Vector2 manualStartPosition = new Vector2(0f, -4.21f);

    private bool canControl = true;
    private Vector2 startPosition;
    private Vector2 direction;
    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        // Captured once in Awake, so later ResetPlayer calls return here even after the body has
        // moved.
        startPosition = useManualStartPosition ? manualStartPosition : (Vector2)transform.position;
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        ApplyModeEffects();
    }

    private void Update()
    {
        if (!canControl) return;

        direction = Vector2.zero;

        // Keys are summed and not normalised: A with D cancels to zero, and W with D gives a
        // vector of length about 1.41.
        if (Input.GetKey(KeyCode.A)) direction += Vector2.left;
        if (Input.GetKey(KeyCode.D)) direction += Vector2.right;
        if (Input.GetKey(KeyCode.W)) direction += Vector2.up;
        if (Input.GetKey(KeyCode.S)) direction += Vector2.down;

        rigidBody2D.AddForce(direction * moveSpeed * Time.deltaTime * 100f); 

        // Reapplied every frame so a mode change takes effect without restarting the scene.
        ApplyModeEffects();
    }

    public void ResetToCenter()
    {
        transform.position = Vector3.zero;
    }

    private void ApplyModeEffects()
    {
        string currentMode = "Classic";
        if (GameModeManager.Instance != null)
        {
            currentMode = GameModeManager.Instance.CurrentMode;
        }

        if (currentMode == "Ice")
        {
            rigidBody2D.linearDamping = iceDrag;
        }
        else
        {
            rigidBody2D.linearDamping = defaultDrag;
        }
    }

    public void ResetPlayer()
    {
        transform.position = startPosition;
        rigidBody2D.linearVelocity = Vector2.zero;
        StartCoroutine(FlickerCoroutine());
    }

    public void EnableControl()
    {
        canControl = true;
        // Shows the sprite again; a flicker that is still running will keep toggling it.
        spriteRenderer.enabled = true;
    }

    public void DisableControl()
    {
        canControl = false;
        rigidBody2D.linearVelocity = Vector2.zero;
    }

    public bool HasControl() => canControl;

    private IEnumerator FlickerCoroutine()
    {
        // Each off/on pair gets shorter by speedUpFactor: 0.2, then 0.12, then 0.072 seconds per
        // half, about 0.78 s in all, and the sprite ends visible.
        int flashes = 3;
        float duration = 0.2f;
        float speedUpFactor = 0.6f;

        spriteRenderer.enabled = false;

        for (int i = 0; i < flashes; i++)
        {
            yield return new WaitForSeconds(duration);
            spriteRenderer.enabled = true;

            yield return new WaitForSeconds(duration);
            spriteRenderer.enabled = false;

            duration *= speedUpFactor;
        }

        spriteRenderer.enabled = true;
    }
}
