using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hides pooled sparkles a fixed time after each activation, freeing them for reuse.
/// </summary>
public class SparcleTimeout : MonoBehaviour
{
    [SerializeField]
    private float timeout = 1;

    // Start timeout when this gameobject
    // is activated.
    private void OnEnable()
    {
        // OnEnable fires on every reuse from the pool, so each activation gets its own timeout.
        StartCoroutine(Timeout());
    }

    // After timeout sparcles will be deactivated.
    private IEnumerator Timeout()
    {
        yield return new WaitForSeconds(timeout);
        gameObject.SetActive(false);
    }
}
