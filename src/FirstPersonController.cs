using Mirror;
using UnityEngine;

/// <summary>
/// Local player movement: mouse turns the body and tilts the camera (first child), the axes set the
/// horizontal velocity at walkSpeed unless grappling, sliding or kinematic.
/// </summary>
public class FirstPersonController : NetworkBehaviour
{
    public float walkSpeed = 4f;
    public float mouseSensitivity = 2f;
    public float groundCheckDistance = 1.1f;
    public bool isGrounded;
    public bool isGrapling;
    [SyncVar]
    public bool isSlide;

    private Rigidbody rb;
    private Transform cam;
    private float rotationX;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        cam = transform.GetChild(0);
    }

    void Update()
    {
        if (!isLocalPlayer) return;

        transform.rotation *= Quaternion.Euler(0, Input.GetAxis("Mouse X") * mouseSensitivity, 0);
        rotationX = Mathf.Clamp(rotationX - Input.GetAxis("Mouse Y") * mouseSensitivity, -90f, 90f);
        cam.localRotation = Quaternion.Euler(rotationX, 0, 0);

        isGrounded = Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, groundCheckDistance);

        if (!isGrapling && !isSlide && !rb.isKinematic)
        {
            Vector3 move = (transform.right * Input.GetAxis("Horizontal") + transform.forward * Input.GetAxis("Vertical")) * walkSpeed;
            rb.linearVelocity = new Vector3(move.x, rb.linearVelocity.y, move.z);
        }
    }

    public void SetIsSlideTrue()
    {
        isSlide = true;
    }

    public void SetIsSlideFalse()
    {
        isSlide = false;
    }
}
