/*
 * Makes this object's Rigidbody non-kinematic on the server when the local player starts and again
 * when authority stops. The command needs no authority and looks up the Rigidbody if it has not
 * been cached yet.
 */
using Mirror;
using UnityEngine;

public class NetworkRigidbodySync : NetworkBehaviour
{
    Rigidbody rb;

    [Command(requiresAuthority = false)]
    public void CmdSetKinematic(bool value)
    {
        if (rb == null)
        {
            rb = GetComponent<Rigidbody>();
        }
        rb.isKinematic = value;
    }

    public override void OnStartLocalPlayer()
    {
        rb = GetComponent<Rigidbody>();
        CmdSetKinematic(false);
    }

    public override void OnStopAuthority()
    {
        rb = GetComponent<Rigidbody>();
        CmdSetKinematic(false);
    }
}
