/*
 * Runs a timed sequence on childObject, then removes this object. The child is set to three times
 * unit scale, blinks three times, waits destroyDelay, shrinks to unit scale over scaleDuration,
 * then waits destroyDelay again. The server unspawns the object across the network; a client
 * destroys only its local copy.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class SelfDestroy : NetworkBehaviour
{
    public GameObject childObject;
    public float destroyDelay = 3f;
    public float scaleDuration = 2f;

    void Start()
    {
        if (childObject != null)
        {
            childObject.transform.localScale = Vector3.one * 3f;

            StartCoroutine(BlinkAndDestroy());
        }
    }

    IEnumerator BlinkAndDestroy()
    {
        // Each blink cycle takes 0.4 s, so blinking lasts 1.2 s; with the defaults the whole
        // sequence runs 1.2 + 3 + 2 + 3, about 9.2 s.
        for (int i = 0; i < 3; i++)
        {
            childObject.SetActive(false);
            yield return new WaitForSeconds(0.2f);
            childObject.SetActive(true);
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(destroyDelay);
        StartCoroutine(ShrinkToOne());
    }

    IEnumerator ShrinkToOne()
    {
        float timer = 0f;
        Vector3 initialScale = Vector3.one * 3f;
        Vector3 targetScale = Vector3.one;

        while (timer < scaleDuration)
        {
            timer += Time.deltaTime;
            float progress = timer / scaleDuration;

            // progress can pass 1 on the last frame, but Vector3.Lerp clamps it, so the scale ends
            // exactly at one.
            childObject.transform.localScale = Vector3.Lerp(initialScale, targetScale, progress);
            yield return null;
        }

        yield return new WaitForSeconds(destroyDelay);
        DestroyObject();
    }

    void DestroyObject()
    {
        if (isServer)
        {
            NetworkServer.Destroy(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
