/*
 * Makes networked players follow a leader. On the server, a starting player takes the
 * second-to-last connection's identity as leader, or none if it is the only connection. The
 * SyncVar hook stores this object's offset from a non-null new leader. Each Update applies local
 * input first, then snaps this object to the leader's position plus that offset.
 */
using System.Linq;
using Mirror;
using UnityEngine;

public class ChainedPlayer : NetworkBehaviour
{
    [SyncVar(hook = nameof(OnLeaderChanged))]
    public NetworkIdentity leader;

    public float moveSpeed = 5f;
    /// <summary>
    /// Stays at its default of zero until the hook sees a non-null leader.
    /// </summary>
    private Vector3 offset;

    // The player that joined before the newest one, in join order
    public static NetworkIdentity PreviousPlayer => NetworkServer.connections.Values.ElementAt(NetworkServer.connections.Count - 2).identity;

    void Start()
    {
        if (isServer)
        {
            // With one connection, ElementAt(Count - 2) would get index -1 and throw, so this case
            // is handled first.
            if (NetworkServer.connections.Count == 1)
            {
                leader = null; // Tek oyuncu için lider yok
            }
            else
            {
                leader = PreviousPlayer;
            }
        }
    }
    void Update()
    {
        Debug.Log("isLocalPlayer: " + isLocalPlayer);
        if (isLocalPlayer)
        {
            HandleMovement();
        }

        if (leader != null)
        {
            // This runs after local movement, so a player with a leader ends each frame pinned to
            // the leader.
            transform.position = leader.transform.position + offset;
        }
    }

    private void HandleMovement()
    {
        float moveX = Input.GetAxis("Horizontal") * moveSpeed * Time.deltaTime;
        float moveZ = Input.GetAxis("Vertical") * moveSpeed * Time.deltaTime;
        Debug.Log("MoveX: " + moveX + ", MoveZ: " + moveZ);
        transform.Translate(moveX, 0, moveZ);
    }

    void OnLeaderChanged(NetworkIdentity oldLeader, NetworkIdentity newLeader)
    {
        if (newLeader != null)
        {
            offset = transform.position - newLeader.transform.position;
        }
    }

    /// <summary>
    /// If this is neither the server nor the local player, the call does nothing.
    /// </summary>
    public void SetLeader(NetworkIdentity newLeader)
    {
        if (isServer)
        {
            leader = newLeader;
        }
        else if (isLocalPlayer)
        {
            CmdSetLeader(newLeader);
        }
    }

    [Command]
    private void CmdSetLeader(NetworkIdentity newLeader)
    {
        leader = newLeader;
    }
}
