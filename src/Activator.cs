/*
 * Enables the wall marker, grappling hook and camera child only on the local player's instance
 * when player1 is set. Every other instance keeps the enabled state it already has.
 */
using UnityEngine;
using Mirror;
using UnityEngine.InputSystem;

public class Activator : NetworkBehaviour
{
    public bool player1;
    public GrapplingHook grapplingHook;
    public Camera cam;
    public Rigidbody rb;
    public WallMarkerColor wallMarker;

    void Start()
    {
        grapplingHook = GetComponent<GrapplingHook>();
        // The camera is taken from the first child of this object.
        cam = transform.GetChild(0).GetComponent<Camera>();
        rb = GetComponent<Rigidbody>();
        wallMarker = GetComponent<WallMarkerColor>();
        if (player1 == true && isLocalPlayer)
        {
            wallMarker.enabled = true;
            grapplingHook.enabled = true;
            cam.gameObject.SetActive(true);
        }
        
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
