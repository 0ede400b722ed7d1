/*
 * Turns local key presses into animation and player state each frame, read through the GameManager
 * on the root object. Movement, crouch and slide keys act only while status is none, and sprint is
 * sent every frame. Slide is networked: a Mirror command makes the server flip the player's
 * isSlide flag.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class InputManager : NetworkBehaviour
{
    public AnimationManager animationManager;
    public PlayerCamControll playerCamControll;
    public GameManager manager;
    private void Awake()
    {
        // The root object must carry a GameManager, since every handler reads manager without a
        // null check.
        manager = transform.root.GetComponent<GameManager>();
    }
    void Update()
    {
        HandleMovementInput();
        HandleCrouchInput();
        HandleSprintInput();
        HandlePointer();
    }

    private void HandleMovementInput()
    {
        // Only press and release edges are forwarded, so a key released while status is not none
        // never sends false for that direction.
        if (manager.status == Status.none)
        {
            if (Input.GetKeyDown(KeyCode.W))
                animationManager.SetMovement("forward", true);
            if (Input.GetKeyUp(KeyCode.W))
                animationManager.SetMovement("forward", false);

            if (Input.GetKeyDown(KeyCode.S))
                animationManager.SetMovement("back", true);
            if (Input.GetKeyUp(KeyCode.S))
                animationManager.SetMovement("back", false);

            if (Input.GetKeyDown(KeyCode.D))
                animationManager.SetMovement("right", true);
            if (Input.GetKeyUp(KeyCode.D))
                animationManager.SetMovement("right", false);

            if (Input.GetKeyDown(KeyCode.A))
                animationManager.SetMovement("left", true);
            if (Input.GetKeyUp(KeyCode.A))
                animationManager.SetMovement("left", false);
            if (Input.GetKeyDown(KeyCode.Z))
            {
                if (manager.fpc != null)
                {
                    CmdToggleSlide(manager.fpc.netIdentity); // ارسال بازیکن به سرور
                }
            }
        }
    }

    [Command]
    void CmdToggleSlide(NetworkIdentity playerIdentity)
    {
        // Runs on the server; the identity's owner must be the connection that sent the command,
        // so a client can flip only its own player's flag.
        if (playerIdentity == null || playerIdentity.connectionToClient != connectionToClient)
            return;

        FirstPersonController player = playerIdentity.GetComponent<FirstPersonController>();
        if (player != null)
        {
            player.isSlide = !player.isSlide;
        }
    }


    private void HandleCrouchInput()
    {
        if (manager.status == Status.none && Input.GetKeyDown(KeyCode.LeftControl))
        {
            animationManager.ToggleCrouch();
        }
    }

    private void HandleSprintInput()
    {
        // Shift counts only together with a direction key; Shift alone gives false.
        bool isSprinting = Input.GetKey(KeyCode.LeftShift) &&
                           (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D));

        animationManager.SetSprint(isSprinting);
    }

    private void HandlePointer()
    {
        if (Input.GetKeyDown(KeyCode.Space) && manager.status == Status.sit)
        {
            manager.animationManager.anim.SetBool("point", true);
            // Each press starts its own coroutine: presses at 0 s and 0.5 s both clear the flag at
            // 1 s, so the second point lasts only 0.5 s.
            StartCoroutine(ResetPointer());
        }
    }

    IEnumerator ResetPointer()
    {
        yield return new WaitForSeconds(1f); // تنظیم تأخیر زمانی دلخواه
        manager.animationManager.anim.SetBool("point", false); // بازنشانی پرچم
        yield return new WaitForSeconds(1f);
    }
}
