/*
 * Logs the attached Rigidbody's velocity and its magnitude every frame. If no Rigidbody is found
 * at Start, it logs one error and stays silent afterward.
 */
using UnityEngine;

public class RigidbodyDebugger : MonoBehaviour
{
    private Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();

        if (rb == null)
        {
            Debug.LogError("Rigidbody bulunamadý! Lütfen bu script'i bir Rigidbody bileþeni olan objeye ekleyin.");
        }
    }

    void Update()
    {
        if (rb != null)
        {
            Debug.Log($"Rigidbody Hýzý: {rb.linearVelocity} | Magnitude: {rb.linearVelocity.magnitude}");
        }
    }
}
