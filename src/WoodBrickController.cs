/*
 * A wooden brick that takes three ball hits: the first two swap its sprite to more damaged frames
 * and the third destroys it. Each counted hit also shakes the main camera if that camera has a
 * ShakeController, and spawns the hit effect. A 0.2 second cooldown keeps one impact from counting
 * several times.
 */
using UnityEngine;
using System.Collections;

public class WoodBrickController : MonoBehaviour
{
    private int hitCount = 0;
    private SpriteRenderer spriteRenderer;
    private ShakeController shake;

    [Header("Sprites by hit")]
    public Sprite Wood1;
    public Sprite Wood2;
    public Sprite Wood3;

    [Header("Brick Pieces")]
    public GameObject hitEffectPrefab;

    private bool isHitCooldown = false;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // This is null when there is no main camera or the camera has no ShakeController; the
        // null-conditional call on a hit then does nothing.
        shake = Camera.main?.GetComponent<ShakeController>();
        spriteRenderer.sprite = Wood1;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ball") && !isHitCooldown)
        {
            // The cooldown flag is set as soon as the coroutine starts, so another contact within
            // the same 0.2 s is rejected.
            StartCoroutine(HandleHitCooldown());
            hitCount++;

            shake?.Shake();

            if (hitEffectPrefab != null)
            {
                Instantiate(hitEffectPrefab, transform.position, Quaternion.identity);
            }

            if (hitCount == 1)
            {
                spriteRenderer.sprite = Wood2;
            }
            else if (hitCount == 2)
            {
                spriteRenderer.sprite = Wood3;
            }
            else if (hitCount >= 3)
            {        
                // Bricks tagged BossBrick are destroyed without telling GameManager.
                if (!CompareTag("BossBrick"))
                {
                    GameManager gm = FindObjectOfType<GameManager>();
                    if (gm != null)
                    {
                        gm.BrickDestroyed();
                    }
                }

                Destroy(gameObject);
            }
            
            Debug.Log("Wood Brick Hit! Hit Count: " + hitCount);
        }
    }
    
    private IEnumerator HandleHitCooldown()
    {
        isHitCooldown = true;
        yield return new WaitForSeconds(0.2f);
        isHitCooldown = false;
    }
}
