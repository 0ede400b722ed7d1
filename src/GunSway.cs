/*
 * Moves a weapon's local position around its starting point, following mouse movement plus a
 * vertical sine bob while movement keys are held. Each frame it builds an offset from the mouse
 * axes, clamps it, adds the bob and eases the weapon toward it with SmoothDamp.
 */
using UnityEngine;

public class GunSway : MonoBehaviour
{
    public float swayAmount = 0.02f; 
    public float maxSwayAmount = 0.06f; 
    public float swaySmoothness = 4f; 
    public float bobSpeed = 4f;
    public float bobAmount = 0.02f;
    private Vector3 swayVelocity = Vector3.zero;  
    public Transform weaponTransform;
    private Vector3 initialPosition;
    private float timeCounter;

    void Start()
    {
        if (weaponTransform == null)
        {
            weaponTransform = transform;
        }

       
        initialPosition = weaponTransform.localPosition;
    }

    void Update()
    {
        float mouseX = Input.GetAxis("Mouse X") * swayAmount;
        float mouseY = Input.GetAxis("Mouse Y") * swayAmount;

        float moveX = Input.GetAxis("Horizontal");
        float moveZ = Input.GetAxis("Vertical");

        Vector3 targetSway = new Vector3(-mouseX, -mouseY, 0);
        // The clamp runs before the bob is added, so the total can exceed maxSwayAmount: a 0.06
        // sway plus a 0.02 bob gives 0.08.
        targetSway = Vector3.ClampMagnitude(targetSway, maxSwayAmount);  

        if (moveX != 0 || moveZ != 0)
        {
            timeCounter += Time.deltaTime * bobSpeed;
            targetSway.y += Mathf.Sin(timeCounter) * bobAmount;  
        }

        // The smooth time is swaySmoothness times deltaTime; with 4 at 60 fps that is about 0.067
        // s.
        weaponTransform.localPosition = Vector3.SmoothDamp(
            weaponTransform.localPosition,
            initialPosition + targetSway,
            ref swayVelocity,
            swaySmoothness * Time.deltaTime
        );
    }
}
