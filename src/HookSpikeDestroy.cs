/*
 * Lowers startpoint by six units and enables windFloat on every instance. On the server it also
 * schedules removal after destroyTime seconds: non-host clients destroy their copy through an RPC,
 * and the server unspawns the object.
 */
using Mirror;
using UnityEngine;

public class HookSpikeDestroy : NetworkBehaviour
{
    public float destroyTime = 5f;
    public Transform startpoint;
    public WindFloat windFloat;

    void Start()
    {
        startpoint.position += new Vector3(0, -6, 0);

        windFloat.enabled = true;

        if (isServer)
        {
            Invoke("DestroyOnServer", destroyTime);
        }
    }

    [Server]
    void DestroyOnServer()
    {
        RpcDestroyOnClients();
        NetworkServer.Destroy(gameObject);
    }

    [ClientRpc]
    void RpcDestroyOnClients()
    {
        if (!isServer) 
        {
            Destroy(gameObject);
        }
    }
    void Update()
    {

    }
}
