/*
 * Each physics step turns the rigidbody so its up axis points away from the target. It disables
 * itself at start if no target is assigned.
 */
using UnityEngine;

public class AlignRigidbodyToTarget : MonoBehaviour
{
    public Transform target;
    private Transform tr;
    private Rigidbody rb;

    private void Start()
    {
        tr = transform;
        rb = GetComponent<Rigidbody>();

        if (target == null)
        {
            Debug.LogWarning("No target has been assigned.", this);
            enabled = false;
        }
    }

    private void FixedUpdate()
    {
        Vector3 forward = tr.forward;
        Vector3 awayFromTarget = (tr.position - target.position).normalized;
        // Applying to forward the same rotation that takes up onto the away direction keeps the
        // heading steady.
        Vector3 alignedForward = Quaternion.FromToRotation(tr.up, awayFromTarget) * forward;

        Quaternion targetRotation = Quaternion.LookRotation(alignedForward, awayFromTarget);
        rb.MoveRotation(targetRotation);
    }
}
