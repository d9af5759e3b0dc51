/*
 * Shakes this object's local position with random offsets whose size follows an animation curve
 * over duration seconds. It then puts the object back at the position it held before the first
 * shake.
 */
using System.Collections;
using UnityEngine;

public class ShakeController : MonoBehaviour
{
    [SerializeField]
    private float duration = 1f;

    [SerializeField]
    private AnimationCurve curve;

    private Coroutine currentShake;
    private Vector3 restPosition;

    public void Shake()
    {
        // A new shake cancels the old one and starts again from the position before any shake.
        if (currentShake != null)
            StopCoroutine(currentShake);
        else
            restPosition = transform.localPosition;

        currentShake = StartCoroutine(Shaking());
    }

    private IEnumerator Shaking()
    {
        Vector3 startPosition = restPosition;
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            // The curve is read at normalised time; elapsedTime/duration can pass 1 slightly on
            // the last frame.
            float strength = curve.Evaluate(elapsedTime / duration);
            transform.localPosition = startPosition + Random.insideUnitSphere * strength;
            yield return null;
        }

        transform.localPosition = startPosition;
        // Cleared so that the next Shake records a fresh rest position.
        currentShake = null;
    }
}
