/*
 * During each physics step, while this object is more than one unit from ropeAttachment, adds
 * input-driven acceleration to playerRb along this object's right and forward axes, then caps the
 * body's speed at maxSwingSpeed.
 */
using UnityEngine;

public class RopeSwing : MonoBehaviour
{
    public Rigidbody playerRb;        
    public Transform ropeAttachment;  
    public float swingForce = 5f;     
    public float maxSwingSpeed = 10f; 

    void FixedUpdate()
    {
        if (IsHanging())
        {
            ApplySwingForce();
        }
    }

    void ApplySwingForce()
    {
        float horizontalInput = Input.GetAxis("Horizontal");
        float verticalInput = Input.GetAxis("Vertical");

        Vector3 swingDirection = transform.right * horizontalInput + transform.forward * verticalInput;

        playerRb.AddForce(swingDirection * swingForce, ForceMode.Acceleration);

        if (playerRb.linearVelocity.magnitude > maxSwingSpeed)
        {
            // Only the magnitude is limited and the direction is kept; a speed of 12 with the
            // default cap becomes 10.
            playerRb.linearVelocity = playerRb.linearVelocity.normalized * maxSwingSpeed;
        }
    }

    bool IsHanging()
    {
        return Vector3.Distance(transform.position, ropeAttachment.position) > 1f;
    }
}
