/*
 * After the base class adds a player, the new player's ChainedPlayer receives
 * ChainedPlayer.PreviousPlayer through SetLeader, provided more than one Player-tagged object
 * exists.
 */
using UnityEngine;
using Mirror;

public class CustomNetworkManager : NetworkManager
{
    public override void OnServerAddPlayer(NetworkConnectionToClient conn)
    {
        base.OnServerAddPlayer(conn);
        
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

        // The count includes the player just added, so the first player to join skips this step.
        if (players.Length > 1)
        {
            ChainedPlayer current = conn.identity.GetComponent<ChainedPlayer>();
            NetworkIdentity previous = ChainedPlayer.PreviousPlayer;
            
            current.SetLeader(previous);
        }
    }
}
