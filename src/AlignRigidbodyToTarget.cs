using UnityEngine;

/// <summary>
/// Keeps the up axis pointing away from the target while preserving forward as closely as possible.
/// </summary>
public class AlignRigidbodyToTarget : MonoBehaviour
{
    public Transform target;
    private Transform tr;
    private Rigidbody r;

    private void Start()
    {
        tr = transform;
        r = GetComponent<Rigidbody>();

        if (target == null)
        {
            Debug.LogWarning("No target has been assigned.", this);
            // Disabling stops FixedUpdate, which would otherwise dereference the null target every
            // physics step.
            enabled = false;
        }
    }

    private void FixedUpdate()
    {
        Vector3 directionToTarget = tr.forward;
        Vector3 position = (tr.position - target.position).normalized;
        Vector3 rotationToTarget = Quaternion.FromToRotation(tr.up, position) * directionToTarget;

        Quaternion targetRotation = Quaternion.LookRotation(rotationToTarget, position);
        r.MoveRotation(targetRotation);
    }
}
