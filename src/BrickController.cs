/*
 * Tracks a brick's health and shows a damage sprite from a set chosen by its colour and by whether
 * the game mode is Tiny. In Tiny mode the collider becomes a trigger and ball contact deals no
 * damage. Otherwise each ball hit shakes the camera and lowers health. It then either swaps the
 * sprite or, at zero, spawns pieces, reports to GameManager unless tagged BossBrick, and destroys
 * the brick.
 */
using UnityEngine;

public class BrickController : MonoBehaviour
{
    [Header("Brick Info")]
    public string brickType = "Normal";
    public string brickColor = "Light";
    public int health = 3;

    [Header("Sprite Variants")]
    public Sprite[] lightSprites;
    public Sprite[] greenSprites;
    public Sprite[] darkSprites;

    [Header("Tiny Mode Sprites")]
    public Sprite[] lightMiniSprites;
    public Sprite[] greenMiniSprites;
    public Sprite[] darkMiniSprites;

    [Header("Pieces Prefab")]
    public GameObject piecesPrefab;

    private ShakeController shake;

    private SpriteRenderer spriteRenderer;
    private GameManager gameManager;

    private Collider2D brickCollider;
    private bool isTinyMode = false;

    void Start()
    {
        shake = Camera.main?.GetComponent<ShakeController>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        brickCollider = GetComponent<Collider2D>();
        gameManager = FindObjectOfType<GameManager>();

        if (GameModeManager.Instance != null)
        {
            isTinyMode = GameModeManager.Instance.CurrentMode == "Tiny";
        }

        ApplyModeSettings();
        UpdateSprite();
    }

    private void ApplyModeSettings()
    {
        if (brickCollider != null)
        {
            // Trigger colliders raise no collision callbacks, so in Tiny mode the ball passes
            // through the brick.
            brickCollider.isTrigger = isTinyMode;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!isTinyMode && collision.gameObject.CompareTag("Ball"))
        {
            shake?.Shake();
            TakeDamage();
        }
    }

    private void TakeDamage()
    {
        health--;

        if (health <= 0)
        {
            if (piecesPrefab != null)
            {
                Instantiate(piecesPrefab, transform.position, Quaternion.identity);
            }

            // Boss bricks are not counted here; the boss reports its own destruction when its
            // death routine ends.
            if (!CompareTag("BossBrick"))
            {
                gameManager?.BrickDestroyed();
            }

            Destroy(gameObject);
        }
        else
        {
            UpdateSprite();
        }
    }

    private void UpdateSprite()
    {
        Sprite[] spriteSet = GetCorrectSpriteSet();

        if (spriteSet == null || spriteSet.Length == 0)
            return;

        // Health 3 picks sprite 0, health 2 picks sprite 1 and health 1 picks sprite 2. Health
        // above 3 clamps to the first sprite, and a shorter array clamps to its last sprite.
        int spriteIndex = Mathf.Clamp(3 - health, 0, spriteSet.Length - 1);
        spriteRenderer.sprite = spriteSet[spriteIndex];
    }

    private Sprite[] GetCorrectSpriteSet()
    {
        switch (brickColor)
        {
            case "Light": return isTinyMode ? lightMiniSprites : lightSprites;
            case "Green": return isTinyMode ? greenMiniSprites : greenSprites;
            case "Dark":  return isTinyMode ? darkMiniSprites  : darkSprites;
            // Unrecognised colours fall back to the light sprites.
            default:      return isTinyMode ? lightMiniSprites : lightSprites;
        }
    }
}
