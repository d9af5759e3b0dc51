using System.Collections;
using UnityEngine;

/// <summary>
/// Catches a ball that hits this object and carries it round this object's position on a circle
/// with physics off. It then releases the ball in a random direction at the ball's CurrentSpeed.
/// spinningBody and spinningBodySimulated remember the ball being spun, so a later hit that stops
/// the coroutine early can still restore its simulated flag.
/// </summary>
public class TornadoController : MonoBehaviour
{
    public float spinRadius = 1f;
    public int spins = 2;
    public float spinDuration = 2f;

    private Rigidbody2D spinningBody;
    private bool spinningBodySimulated;

    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.CompareTag("Ball"))
        {
            BallController ball = col.gameObject.GetComponent<BallController>();
            if (ball != null)
            {
                // A new hit cancels any spin in progress and gives an earlier ball its physics back.
                StopAllCoroutines(); // prevent overlap
                if (spinningBody != null)
                {
                    spinningBody.simulated = spinningBodySimulated;
                    spinningBody = null;
                }
                StartCoroutine(SpinBall(ball));
            }
        }
    }

    private IEnumerator SpinBall(BallController ball)
    {
        if (ball.rigidBody2D == null)
            yield break;

        Vector3 center = transform.position;
        float elapsed = 0f;
        float angle = 0f;

        Rigidbody2D rb = ball.rigidBody2D;
        bool prevSimulated = rb.simulated;
        spinningBody = rb;
        spinningBodySimulated = prevSimulated;
        // With simulation off the body stops moving itself and colliding, so physics does not undo
        // the position writes below.
        rb.simulated = false; // 🔑 Disable physics controller

        while (elapsed < spinDuration)
        {
            elapsed += Time.deltaTime;
            // Each second adds 2π·spins/spinDuration radians: 2 spins over 2 seconds is π radians
            // per second, which makes two full turns.
            angle += Mathf.PI * 2 * spins * Time.deltaTime / spinDuration;

            float x = center.x + Mathf.Cos(angle) * spinRadius;
            float y = center.y + Mathf.Sin(angle) * spinRadius;

            ball.transform.position = new Vector3(x, y, 0f);
            yield return null;
        }

        rb.simulated = prevSimulated;
        spinningBody = null;
        Vector2 dir = GenerateRandomDirection();
        rb.linearVelocity = dir.normalized * ball.CurrentSpeed;
    }


    private Vector2 GenerateRandomDirection()
    {
        // Picks an angle anywhere on the full circle; cos and sin already give a vector of length
        // 1.
        float angle = Random.Range(0f, Mathf.PI * 2);
        return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)).normalized;
    }
}
