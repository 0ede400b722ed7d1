/*
 * Tethers two players with a networked rope: a SpringJoint provides the physics and RopeToolkit
 * components draw it. When a second, different Player-tagged collider enters the trigger, the
 * server calls RpcSetupRope directly, while a client first goes through CmdSetupRope. Either way,
 * clients run SetupRope with the same two objects. ropeLength is a SyncVar: the server changes it
 * through SetRopeLength, and the hook copies each new value into the joint's maxDistance.
 */
using Mirror;
using RopeToolkit;
using UnityEngine;

public class ChainSphere : NetworkBehaviour
{
    public Transform player1;
    public Transform player2;
    private Rigidbody rb1;
    private Rigidbody rb2;

    [SyncVar(hook = nameof(OnRopeLengthChanged))]
    public float ropeLength = 5f;

    public float swingForce = 10f;
    public float damping = 5f;

    private SpringJoint ropeJoint;
    public RopeConnection connection1;
    public RopeConnection connection2;
    public Rope rope;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (player1 == null)
            {
                player1 = other.transform;
                rb1 = player1.GetComponent<Rigidbody>();
            }
            else if (player2 == null && other.transform != player1)
            {
                player2 = other.transform;
                rb2 = player2.GetComponent<Rigidbody>();

                if (isServer)
                {
                    RpcSetupRope(player1.gameObject, player2.gameObject);
                }
                else
                {
                    CmdSetupRope(player1.gameObject, player2.gameObject);
                }
            }
        }
    }

    [Command]
    private void CmdSetupRope(GameObject p1, GameObject p2)
    {
        RpcSetupRope(p1, p2);
    }

    [ClientRpc]
    private void RpcSetupRope(GameObject p1, GameObject p2)
    {
        player1 = p1.transform;
        player2 = p2.transform;
        rb1 = player1.GetComponent<Rigidbody>();
        rb2 = player2.GetComponent<Rigidbody>();
        SetupRope();
    }

    void SetupRope()
    {
        if (player1 == null || player2 == null) return;

        // The joint sits on player2 and, with auto-configuration off and connectedAnchor at zero,
        // is anchored at rb1's origin. minDistance of zero lets the players close in freely, and
        // the spring pulls only beyond ropeLength.
        ropeJoint = player2.gameObject.AddComponent<SpringJoint>();
        ropeJoint.connectedBody = rb1;

        ropeJoint.spring = swingForce;
        ropeJoint.damper = damping;
        ropeJoint.minDistance = 0f;
        ropeJoint.maxDistance = ropeLength;

        ropeJoint.autoConfigureConnectedAnchor = false;
        ropeJoint.connectedAnchor = Vector3.zero;

        // The rope check stops a repeated setup from rebinding the ends; connection2 follows
        // player1 and connection1 follows player2.
        if (!rope.enabled)
        {
            connection2.transformSettings.transform = player1;
            connection1.transformSettings.transform = player2;

            connection2.enabled = true;
            connection1.enabled = true;
            rope.enabled = true;
        }
    }

    void OnRopeLengthChanged(float oldLength, float newLength)
    {
        if (ropeJoint != null)
        {
            ropeJoint.maxDistance = newLength;
        }
        if (rope != null)
        {
            ropeLength = newLength;
        }
    }

    [Server]
    public void SetRopeLength(float length)
    {
        ropeLength = length;
    }
}
