using UnityEngine;
using Mirror;

public class CustomNetworkManager : NetworkManager
{
    public override void OnServerAddPlayer(NetworkConnectionToClient conn)
    {
        base.OnServerAddPlayer(conn);
        
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

        if (players.Length > 1)
        {
            ChainedPlayer current = players[players.Length - 1].GetComponent<ChainedPlayer>();
            ChainedPlayer previous = players[players.Length - 2].GetComponent<ChainedPlayer>();
            
            current.SetLeader(previous.GetComponent<NetworkIdentity>());
        }
    }
}
