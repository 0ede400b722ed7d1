/*
 * Lets the local player spawn a networked copy of the prefab where its camera's forward ray hits
 * within maxDistance. The client raycasts on middle mouse or BButton and sends the hit point and
 * normal to the server.
 */
using UnityEngine;
using Mirror;

public class ObjectSpawner : NetworkBehaviour
{
    public GameObject objectPrefab;
    public Camera playerCamera;
    public float maxDistance = 50f; // Üç boyutlu uzaklık mesafesi

    private void Update()
    {
        if (!isLocalPlayer) return;

        // Mouse orta tuşuna veya Xbox B tuşuna basıldığında
        if (Input.GetMouseButtonDown(2) || Input.GetButtonDown("BButton"))
        {
            RaycastHit hit;
            if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out hit, maxDistance))
            {
                CmdSpawnObject(hit.point, hit.normal);
            }
        }
    }

    [Command]
    void CmdSpawnObject(Vector3 position, Vector3 normal)
    {
        // Objeyi normal doğrultusuna uygun şekilde yerleştiriyoruz
        Quaternion rotation = Quaternion.LookRotation(normal);

        GameObject obj = Instantiate(objectPrefab, position, rotation);
        // The server instantiates the object and then spawns it, which replicates it to clients.
        NetworkServer.Spawn(obj);
    }
}
