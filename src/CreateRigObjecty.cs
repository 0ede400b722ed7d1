/*
 * On the server, each press of Space instantiates objectPrefab one unit along world forward from
 * this object and spawns it on all clients through Mirror.
 */
using Mirror;
using UnityEngine;

public class CreateRigObjecty : NetworkBehaviour
{
    public GameObject objectPrefab;

    void Update()
    {
        if (isServer && Input.GetKeyDown(KeyCode.Space))
        {
            SpawnObject();
        }
    }

    [Server]
    void SpawnObject()
    {
        Vector3 spawnPosition = transform.position + Vector3.forward;
        GameObject spawnedObject = Instantiate(objectPrefab, spawnPosition, Quaternion.identity);
        NetworkServer.Spawn(spawnedObject);
    }
}
