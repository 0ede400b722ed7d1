/*
 * Launches every Player-tagged object upward when a player touches the pad, and on the server
 * briefly lengthens the chainSphere rope. The server launches directly, while a client sends
 * CmdApplyForce only for its own player, which the server checks against the pad list and the
 * slide flag. ApplyForceToAllPlayers sets each player's velocity on the server and repeats it
 * through an RPC. For players not already sliding it also starts ChangeRopeLength, which sets the
 * rope to 1000, waits one second, resets it to 7 and clears the slide flag.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JumpPlatform : NetworkBehaviour
{
    public float jumpForce = 10f;  
    /// <summary>
    /// Rigidbodies currently on the pad, kept by the trigger callbacks without duplicates; on the
    /// server, CmdApplyForce uses this list to confirm the sender's player is present.
    /// </summary>
    private List<Rigidbody> playersInTrigger = new List<Rigidbody>();

    public ChainSphere chainSphere;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Rigidbody playerRb = other.GetComponent<Rigidbody>();
            if (playerRb != null && !playersInTrigger.Contains(playerRb))
            {
                playersInTrigger.Add(playerRb);
            }

            if (isServer)
            {
                ApplyForceToAllPlayers();
            }
            else if (other.GetComponent<NetworkIdentity>() == NetworkClient.localPlayer)
            {
                CmdApplyForce();
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Rigidbody playerRb = other.GetComponent<Rigidbody>();
            if (playerRb != null && playersInTrigger.Contains(playerRb))
            {
                playersInTrigger.Remove(playerRb);
            }
        }
    }

    [Command(requiresAuthority = false)]
    private void CmdApplyForce(NetworkConnectionToClient sender = null)
    {
        // Only for a client whose own player is on the pad here and not launched yet
        NetworkIdentity player = sender.identity;
        if (player != null && playersInTrigger.Contains(player.GetComponent<Rigidbody>()) && !player.GetComponent<FirstPersonController>().isSlide)
        {
            ApplyForceToAllPlayers();
        }
    }

    [Server]
    private void ApplyForceToAllPlayers()
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach (var player in players)
        {
            GameManager gameManager = player.GetComponent<GameManager>();

           
            if (gameManager != null && gameManager.fpc != null && !gameManager.fpc.isSlide)
            {
                // Setting the slide flag before the coroutine starts means a second launch within
                // that second skips this player and starts no overlapping rope cycle for them.
                gameManager.fpc.SetIsSlideTrue();
                StartCoroutine(ChangeRopeLength(gameManager.fpc));
            }

            Rigidbody playerRb = player.GetComponent<Rigidbody>();
            if (playerRb != null)
            {
                Vector3 forceDirection = transform.up * jumpForce;
                // Velocity is replaced rather than added, so every player leaves with exactly
                // transform.up times jumpForce, for example 10 units/s straight up on a level pad,
                // whatever their prior motion.
                playerRb.linearVelocity = forceDirection;  
                RpcApplyForce(player, forceDirection);
            }
        }
    }

    [ClientRpc]
    private void RpcApplyForce(GameObject player, Vector3 forceDirection)
    {
        Rigidbody playerRb = player.GetComponent<Rigidbody>();
        if (playerRb != null)
        {
            playerRb.linearVelocity = forceDirection;  
        }
    }

    private IEnumerator ChangeRopeLength(FirstPersonController fpc)
    {
        if (chainSphere != null)
        {
            if (isServer)
            {
                chainSphere.SetRopeLength(1000);
            }

            yield return new WaitForSeconds(1f);

            if (isServer)
            {
                chainSphere.SetRopeLength(7);
            }

            if (fpc != null && fpc.isSlide)
            {
                fpc.SetIsSlideFalse();
            }
        }
    }
}
