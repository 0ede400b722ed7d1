using UnityEngine;

public class AnimationManager : MonoBehaviour
{
    [HideInInspector]
    public Animator anim;

    public FirstPersonController FirstPersonController;
    public PlayerCamControll PlayerCamControll;

    void Start()
    {
        anim = GetComponent<Animator>(); // Get the Animator component
    }

    private void Update()
    {
        SetJumpState(FirstPersonController.isGrounded);
    }

    public void SetMovement(string direction, bool isMoving)
    {
        anim.SetBool(direction, isMoving);
    }

    /// <summary>
    /// isCrouching holds the state before the toggle, so true means standing up: speed 3 and camera
    /// height 1.3; false means crouching: speed 2 and height 0.57.
    /// </summary>
    public void ToggleCrouch()
    {
        bool isCrouching = anim.GetBool("crouch");
        anim.SetBool("crouch", !isCrouching);
        anim.SetBool("stand", isCrouching);

        // Adjust the FirstPersonController walk speed based on crouch state
        FirstPersonController.walkSpeed = isCrouching ? 3 : 2;

        // Adjust the player camera height and transition time based on crouch state
        PlayerCamControll.CrounchCamChange(isCrouching ? 1.3f : 0.57f, 0.2f);
    }

    /// <summary>
    /// Sprinting clears the crouch flag and sets speed 8; releasing sets speed 4.
    /// </summary>
    public void SetSprint(bool isSprinting)
    {
        anim.SetBool("sprint", isSprinting);

        if (isSprinting)
        {
            anim.SetBool("crouch", false);
            FirstPersonController.walkSpeed = 8f;
        }
        else
        {
            FirstPersonController.walkSpeed = 4f;
        }
    }

    private void SetJumpState(bool isGrounded)
    {
        // Re-evaluated every frame from the controller, so jump turns on whenever the player
        // leaves the ground.
        anim.SetBool("jump", !isGrounded); // Player is jumping when not grounded
    }

    public void SitBike(bool sit)
    {
        anim.SetBool("bikeSit", sit);
    }
}
