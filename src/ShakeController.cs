using System.Collections;
using UnityEngine;

public class ShakeController : MonoBehaviour
{
    [SerializeField]
    private float duration = 1f;

    [SerializeField]
    private AnimationCurve curve;

    private Coroutine currentShake;

    public void Shake()
    {
        // A new shake cancels the old one, but the old one's final reset is skipped, so the new
        // start point is the current shaken offset.
        if (currentShake != null)
            StopCoroutine(currentShake);

        currentShake = StartCoroutine(Shaking());
    }

    private IEnumerator Shaking()
    {
        Vector3 startPosition = transform.localPosition;
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            float strength = curve.Evaluate(elapsedTime / duration);
            // Strength follows the curve over normalised time 0..1 and gives the maximum
            // displacement per axis.
            transform.localPosition = startPosition + Random.insideUnitSphere * strength;
            yield return null;
        }

        transform.localPosition = startPosition;
        currentShake = null;
    }
}
