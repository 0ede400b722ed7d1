/*
 * Each frame, Update reads input and shows the grapInfo and releaseInfo prompts. F clings to a
 * nearby surface the camera faces by making the Rigidbody kinematic, and spawns spawnPrefab
 * through the server; jumping leaves the cling. The fire button sets flags that FixedUpdate turns
 * into StartGrapple, Pull and StopGrapple, in that order. StartGrapple raycasts to pick a target
 * point and an optional body. Pull then either drives the player's velocity toward that point or
 * drags the hooked body, moving networked dynamic bodies through the server and a ClientRpc. The
 * rope visuals stretch between their anchors and the point on each pull step and collapse on stop.
 */
using UnityEngine;
using Mirror;

public class GrapplingHook : NetworkBehaviour
{
    public Camera playerCamera;
    public LayerMask grappleLayer;
    public float maxDistance = 25f;
    public float basePullSpeed = 10f;
    public float maxPullSpeed = 30f;
    public float pullIncreaseRate = 5f;
    public float objectPullSpeed = 5f;
    public float mouseSensitivity = 2f;
    public Transform rope;
    public Transform hookPoint;
    public Transform clientPoint;
    /// <summary>
    /// Upward bias per unit of pull speed: at speed 10 it adds 0.09 up to the unit direction before
    /// renormalizing, which tilts the player's pull slightly upward.
    /// </summary>
    public float upSpeed = 0.009f; 
    /// <summary>
    /// Radius of the sphere that decides, every frame, whether a grapple surface is close enough to
    /// cling to.
    /// </summary>
    public float grappleReadyDistance = 2f; 
    public float jumpForce = 10;
    public Vector3 normalRopeScale;

    private Vector3 grapplePoint;
    private bool isGrappling = false;
    private Rigidbody playerRb;
    private Rigidbody hookedObject;
    private bool isHookedObjectKinematic;
    private float rotationX = 0f;
    /// <summary>
    /// These input flags are set in Update and consumed in FixedUpdate, so a press seen in a
    /// rendered frame is held until the next physics step instead of falling between steps.
    /// </summary>
    private bool shouldStartGrapple = false;
    private bool shouldPull = false;
    private bool shouldStopGrapple = false;
    private float currentPullSpeed;
    public Transform clientRope;
    private GameManager manager;
    public GameObject grapInfo;
    public GameObject releaseInfo;
    public LayerMask grappleSurfaceLayer;

    private bool canGrapple = false;

    public GameObject gunVfx;

    public GameObject spawnPrefab;

    void Start()
    {
        manager = GetComponent<GameManager>();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        playerRb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        canGrapple = CheckIfNearGrappleTarget();

        // Inputs
        if (Input.GetKeyDown(KeyCode.F) || Input.GetButtonDown("GrappleButton"))
        {
            // Pressing F or GrappleButton while free, near a surface and facing it within 1.5
            // units freezes the player as kinematic and asks the server to spawn spawnPrefab at
            // the aimed point. Pressing again while frozen releases the player.
            if (!playerRb.isKinematic && canGrapple && IsLookingAtGrappleSurface())
            {
                playerRb.isKinematic = true;
                grapInfo.SetActive(false);
                RaycastHit hit;
                if(Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out hit, maxDistance, grappleLayer))
                {
                    CmdSpawnObject(hit.point, hit.normal);
                }
            }
            else if(playerRb.isKinematic)
            {
                playerRb.isKinematic = false;
            }

        }
        // Jumping out of a cling turns physics back on, applies an upward impulse and drops any
        // active grapple.
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetButtonDown("Jump"))
        {
            if (playerRb.isKinematic)
            {
                playerRb.isKinematic = false;
                playerRb.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
                StopGrapple();
            }
            else
            {
                playerRb.isKinematic = false;
            }
        }
        if (canGrapple && !playerRb.isKinematic && IsLookingAtGrappleSurface())
        {
            
            grapInfo.SetActive(true);
        }
        else
        {
            grapInfo.SetActive(false);
        }

        if (playerRb.isKinematic)
        {
            releaseInfo.SetActive(true);
        }
        else
        {
            releaseInfo.SetActive(false);
        }

        if (Input.GetMouseButtonDown(0) || Input.GetButtonDown("FireButton"))
        {
            shouldStartGrapple = true;
        }

        if (Input.GetMouseButton(0) || Input.GetButton("FireButton"))
        {
            shouldPull = true;
        }
        else
        {
            shouldPull = false;
        }

        if (Input.GetMouseButtonUp(0) || Input.GetButtonUp("FireButton"))
        {
            shouldStopGrapple = true;
            gunVfx.SetActive(false);
        }
    }

    /// <summary>
    /// Runs on the server. The reach check measures from the server's copy of this player's camera,
    /// and the spawned object faces along the surface normal.
    /// </summary>
    [Command]
    void CmdSpawnObject(Vector3 position, Vector3 normal)
    {
        // Ensure spawnPrefab is set, and the point is within the hook's reach, before using it
        if (spawnPrefab != null && Vector3.Distance(position, playerCamera.transform.position) <= maxDistance)
        {
            var rotation = Quaternion.LookRotation(normal);
            NetworkServer.Spawn(Instantiate(spawnPrefab, position, rotation));
        }
    }

    /// <summary>
    /// True when any collider on grappleSurfaceLayer lies within grappleReadyDistance of the
    /// player's origin.
    /// </summary>
    private bool CheckIfNearGrappleTarget()
    {
        // Cast a sphere around the player to check for objects within the grapple layer
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, grappleReadyDistance, grappleSurfaceLayer);

        // Return true if there is at least one grappleable object nearby
        return hitColliders.Length > 0;
    }

    private bool IsLookingAtGrappleSurface()
    {
        RaycastHit hit;
        Vector3 rayOrigin = playerCamera.transform.position;
        Vector3 rayDirection = playerCamera.transform.forward;

        // Cast a ray towards the camera's forward direction to detect if it's looking at a grapple surface
        if (Physics.Raycast(rayOrigin, rayDirection, out hit, 1.5f, grappleSurfaceLayer))
        {
            return true;
        }
        return false;
    }

    void FixedUpdate()
    {

        // Handle grappling hook logic
        if (shouldStartGrapple)
        {
            StartGrapple();
            shouldStartGrapple = false;
        }
        if (shouldPull)
        {
            // Pull speed ramps up while the button is held and caps at maxPullSpeed. With base 10,
            // rate 5 and a 0.02 s step, it gains 0.1 per step and reaches 30 after 200 steps,
            // about 4 seconds.
            currentPullSpeed = Mathf.Min(currentPullSpeed + pullIncreaseRate * Time.fixedDeltaTime, maxPullSpeed);
            Pull();
        }
        else
        {
            // When the button is not held, the ramp resets and the controller's grappling flag is
            // cleared on every step.
            currentPullSpeed = basePullSpeed;
            manager.fpc.isGrapling = false;
        }

        // Stop runs after start and pull, so a press and a release that land in one physics step
        // still start and clear the grapple within that step.
        if (shouldStopGrapple)
        {
            StopGrapple();
            shouldStopGrapple = false;
        }
    }

    void StartGrapple()
    {
        RaycastHit hit;
        if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out hit, maxDistance, grappleLayer))
        {
            grapplePoint = hit.point;
            isGrappling = true;

            // hit.rigidbody is null for static geometry, and then the player is the one pulled. A
            // kinematic body is dragged toward the player without setting the controller's
            // grappling flag.
            hookedObject = hit.rigidbody;
            if (hookedObject != null && hookedObject.isKinematic)
            {
                isHookedObjectKinematic = true;
            }
            else
            {
                manager.fpc.isGrapling = true;
                isHookedObjectKinematic = false;
            }

            currentPullSpeed = basePullSpeed;
            playerRb.isKinematic = false; // Ensure the player is not kinematic when grappling
            UpdateRopeTransform();
        }
    }

    void Pull()
    {
        
        // Pull runs on every step the button is held, but does nothing until StartGrapple has hit
        // something.
        if (!isGrappling) return;

        if (hookedObject != null)

        {
            // The target point follows a moving hooked body on each step.
            grapplePoint = hookedObject.position;
            
        }

        UpdateRopeTransform();

        Vector3 direction = (grapplePoint - hookPoint.position).normalized;

        // Directional velocity
        Vector3 directionalVelocity = Vector3.up * (currentPullSpeed * upSpeed);

        if (hookedObject != null)
        {
            if (isHookedObjectKinematic)
            {
                // Inside FixedUpdate, Time.deltaTime equals the fixed step, so a kinematic body
                // moves at most objectPullSpeed units per second toward hookPoint.
                hookedObject.position = Vector3.MoveTowards(hookedObject.position, hookPoint.position, objectPullSpeed * Time.deltaTime);
            }
            else
            {
                // A dynamic body moves only if it has a NetworkIdentity. Its velocity is set on
                // the server, directly on a host or through CmdApplyForce from a client.
                // -direction points back toward hookPoint and the 0.5 up adds lift, so the
                // vector's length is at most 1.5.
                NetworkIdentity objIdentity = hookedObject.GetComponent<NetworkIdentity>();
                if (objIdentity != null)
                {
                    if (isServer)
                    {
                        ApplyForceOnServer(objIdentity.netId, -direction + Vector3.up * 0.5f, objectPullSpeed);
                    }
                    else
                    {
                        CmdApplyForce(objIdentity.netId, -direction + Vector3.up * 0.5f, objectPullSpeed);
                    }
                }
            }
        }
        else
        {
            // Combine direction with the directional velocity
            Vector3 finalVelocity = (direction + directionalVelocity).normalized * currentPullSpeed;
            // The player's velocity is overwritten on each step, replacing whatever velocity
            // physics produced rather than adding to it.
            playerRb.linearVelocity = finalVelocity;
        }
    }

    /// <summary>
    /// Looks the object up among server-spawned identities and ignores unknown ids or bodies
    /// without a Rigidbody. After setting the velocity, it repeats the same velocity on clients
    /// through RpcApplyForce.
    /// </summary>
    [Server]
    void ApplyForceOnServer(uint objectNetId, Vector3 force, float pullSpeed)
    {

        NetworkIdentity obj = null;
        NetworkServer.spawned.TryGetValue(objectNetId, out obj);
        if (obj != null)
        {
            Rigidbody objRb = obj.GetComponent<Rigidbody>();
            if (objRb != null)
            {
                objRb.linearVelocity = force * pullSpeed;
                RpcApplyForce(objectNetId, force, pullSpeed);
            }
        }
    }

    [Command]
    void CmdApplyForce(uint objectNetId, Vector3 force, float pullSpeed)
    {
        // Only a body within the hook's reach, at most as fast as Pull sends it (|force| <= 1.5, objectPullSpeed)
        NetworkIdentity obj = null;
        // The client's pullSpeed argument is not used; the server substitutes its own
        // objectPullSpeed. The overlap test has no layer mask, so any collider of the body within
        // maxDistance counts.
        if (NetworkServer.spawned.TryGetValue(objectNetId, out obj) &&
            System.Array.Exists(Physics.OverlapSphere(playerCamera.transform.position, maxDistance), c => c.attachedRigidbody == obj.GetComponent<Rigidbody>()))
        {
            ApplyForceOnServer(objectNetId, Vector3.ClampMagnitude(force, 1.5f), objectPullSpeed);
        }
    }

    [ClientRpc]
    void RpcApplyForce(uint objectNetId, Vector3 force, float pullSpeed)
    {
        // The host already set this velocity in ApplyForceOnServer, so only clients that are not
        // the server apply it.
        if (!isServer)
        {
            NetworkIdentity obj = null;
            if (NetworkClient.spawned.TryGetValue(objectNetId, out obj))
            {
                Rigidbody objRb = obj.GetComponent<Rigidbody>();
                if (objRb != null)
                {
                    objRb.linearVelocity = force * pullSpeed;
                }
            }
        }
    }

    /// <summary>
    /// Hides both ropes by scaling them to zero and leaves the kinematic state and gunVfx
    /// unchanged.
    /// </summary>
    void StopGrapple()
    {
        
        isGrappling = false;
        hookedObject = null;
        currentPullSpeed = basePullSpeed;
        if (rope != null)
        {
            rope.localScale = Vector3.zero;
        }
        if (clientRope != null)
        {
            clientRope.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Places each rope at the midpoint between its anchor and grapplePoint, aims its z axis at the
    /// point and sets its z scale to the distance. For example, anchor (0,0,0) and point (0,0,10)
    /// give position (0,0,5) and z scale 10.
    /// </summary>
    void UpdateRopeTransform()
    {
        // The gun effect is shown even when the rope references are missing.
        gunVfx.SetActive(true);
        if (rope == null || hookPoint == null) return;

        Vector3 midpoint = (hookPoint.position + grapplePoint) / 2;
        rope.position = midpoint;
        rope.LookAt(grapplePoint);
        float distance = Vector3.Distance(hookPoint.position, grapplePoint);

        // Adjust scale to stretch the rope
        rope.localScale = new Vector3(normalRopeScale.x, normalRopeScale.y, distance);
        


        // Because of the early return above, the client rope updates only when the main rope and
        // hookPoint both exist.
        if (clientRope == null || clientPoint == null) return;

        Vector3 clientMidpoint = (clientPoint.position + grapplePoint) / 2;
        clientRope.position = clientMidpoint;
        clientRope.LookAt(grapplePoint);
        float clientDistance = Vector3.Distance(clientPoint.position, grapplePoint);

        // Adjust scale to stretch the rope
        clientRope.localScale = new Vector3(normalRopeScale.x, normalRopeScale.y, clientDistance);
    }
}
