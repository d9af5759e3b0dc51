/*
 * Moves any Player- or Ball-tagged collider that enters this trigger to the destino transform,
 * then ignores further entries for tiempoDeEspera seconds.
 */
using System.Collections;
using UnityEngine;

public class PortalController : MonoBehaviour
{
    public Transform destino;
    public float tiempoDeEspera = 1f;

    private bool objetoEnEspera = false;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") || other.CompareTag("Ball"))
        {
            if (!objetoEnEspera)
            {
                StartCoroutine(Teletransportar(other));
            }
        }
    }

    IEnumerator Teletransportar(Collider2D objeto)
    {
        objeto.transform.position = destino.position;
        // There is one flag for the whole portal, so while it is set every arrival is ignored, not
        // only the object just moved.
        objetoEnEspera = true;

        yield return new WaitForSeconds(tiempoDeEspera);
        objetoEnEspera = false;
    }
}
