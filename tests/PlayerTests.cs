/*
 * Drives a two-player session started by Level.Start and checks how the first player responds to
 * held keys and buttons. The constructor keeps that player, its GameManager and its Rigidbody, and
 * keeps the second player as the remote copy. It then takes one step so setup on both players has
 * run. Place teleports the player and clears its velocity, Flag reads an animator bool through the
 * manager, and Spawned finds a network-spawned object by name. The tests cover local versus remote
 * setup, name and icon display, the animator flags for movement, slide and point, grappling, wall
 * grab and marker spawning.
 */
using Mirror;
using SickscoreGames.HUDNavigationSystem;
using UnityEngine;
using Xunit;

public class PlayerTests : Scene
{
    GameObject player, other;
    GameManager manager;
    Rigidbody body;

    public PlayerTests()
    {
        // The first returned player is used as the locally controlled copy and the second as the
        // remote one.
        var players = Level.Start();
        (player, other) = (players[0], players[1]);
        manager = player.GetComponent<GameManager>();
        body = player.GetComponent<Rigidbody>();
        Step();
    }

    // Teleports the host's player; the second step finds the other player beside it, so no distance pull.
    void Place(Vector3 position)
    {
        player.transform.position = position;
        Step();
        // The position is set again because the step may have moved the player. Velocity is
        // cleared so each test starts from rest.
        player.transform.position = position;
        body.linearVelocity = Vector3.zero;
    }

    bool Flag(string name) => manager.animationManager.anim.GetBool(name);

    GameObject Spawned(string name)
    {
        // Returns the first spawned identity whose name matches, or null when none does.
        foreach (var identity in NetworkServer.spawned.Values)
            if (identity.name == name) return identity.gameObject;
        return null;
    }

    [Fact]
    public void LocalCopyGetsItsControlsAndTheRemoteCopyKeepsItsOwn()
    {
        var camera = player.transform.GetChild(0);
        Assert.True(manager.fpc.enabled && manager.grapplingHook.enabled && manager.objectSpawner.enabled && manager.gunSway.enabled);
        Assert.True(camera.gameObject.activeSelf && manager._AllManager.activeSelf);
        // The local copy's gun is reparented under rigFollowPos at gunPos. The remote copy's gun
        // stays directly under the player.
        Assert.Same(manager.rigFollowPos, manager.gun.parent);
        Assert.Equal(manager.gunPos.position, manager.gun.position);
        Assert.Same(manager.rigFollowPos.GetChild(0), manager.grapplingHook.hookPoint);
        var hud = Object.FindAnyObjectByType<HUDNavigationSystem>();
        Assert.Same(camera.GetComponent<Camera>(), hud.PlayerCamera);
        Assert.Same(player.transform, hud.PlayerController);
        Assert.False(manager.playerNameUi.gameObject.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        var remote = other.GetComponent<GameManager>();
        Assert.False(remote.fpc.enabled || remote.grapplingHook.enabled || remote.gunSway.enabled);
        Assert.False(other.transform.GetChild(0).gameObject.activeSelf || remote._AllManager.activeSelf);
        Assert.Same(other.transform, remote.gun.parent);
        Assert.True(remote.playerNameUi.gameObject.activeSelf);
    }

    [Fact]
    public void NameShowsOnTheLabelAndTheIconShowsItsSprite()
    {
        var remote = other.GetComponent<GameManager>();
        // The second player is labelled "Player 2" with Icon1. Setting picIndex to 0 and stepping
        // once swaps the sprite, which shows that the icon follows picIndex.
        Assert.Equal("Player 2", remote.playerNameUi.text);
        Assert.Equal("Icon1", remote.playerIcon.sprite.name);
        remote.picIndex = 0;
        Step();
        Assert.Equal("Icon0", remote.playerIcon.sprite.name);
    }

    [Fact]
    public void WalkSprintCrouchAndJumpFlagsFollowTheKeysWhileStatusIsNone()
    {
        Hold("W", 5);
        Assert.True(Flag("forward"));
        // Walking sets walkSpeed to 4 and sprinting sets it to 8. After the held frames the
        // forward velocity matches it.
        Assert.Equal((4f, 4f), (manager.fpc.walkSpeed, body.linearVelocity.z));
        Hold("W LeftShift", 2);
        Assert.True(Flag("sprint"));
        Assert.Equal((8f, 8f), (manager.fpc.walkSpeed, body.linearVelocity.z));
        Hold("");
        Assert.False(Flag("forward") || Flag("sprint"));

        var cam = player.transform.GetChild(0);
        // Crouching lowers the camera to 0.57 and standing returns it to 1.3. The empty Hold
        // between the two presses lets the second press count as a new press that toggles back.
        Hold("LeftControl", 11);
        Assert.True(Flag("crouch") && !Flag("stand"));
        Assert.Equal(0.57f, cam.localPosition.y, 3);
        Hold("");
        Hold("LeftControl", 11);
        Assert.True(Flag("stand") && !Flag("crouch"));
        Assert.Equal(1.3f, cam.localPosition.y, 3);

        Assert.False(Flag("jump"));
        // Lifting the player to y = 5 leaves it airborne, which sets the jump flag.
        player.transform.position = new Vector3(0, 5, 0);
        Step();
        Assert.True(Flag("jump"));

        // Sixty idle frames let the player land before status becomes sit.
        Hold("", 60);
        manager.status = Status.sit;
        // While sitting, W and LeftControl set no animator flags, yet the body still moves forward
        // at the walk speed of 4.
        Hold("W LeftControl");
        Assert.False(Flag("forward") || Flag("crouch"));
        Assert.Equal(4f, body.linearVelocity.z);
    }

    [Fact]
    public void ZTogglesTheOwnSlideAndSpaceWhenSittingPointsForASecond()
    {
        // Z toggles the slide only on the player's own controller. The release in between makes
        // the second Z a fresh press that turns it off.
        Hold("Z");
        Assert.True(manager.fpc.isSlide);
        Assert.False(other.GetComponent<FirstPersonController>().isSlide);
        Hold("");
        Hold("Z");
        Assert.False(manager.fpc.isSlide);

        manager.status = Status.sit;
        // While sitting, Space turns the point flag on. It is still on 49 frames after the press
        // and off after 51.
        Hold("Space");
        Assert.True(Flag("point"));
        Step(48);
        Assert.True(Flag("point"));
        Step(2);
        Assert.False(Flag("point"));
    }

    [Fact]
    public void GrapplePullsThePlayerToTheWallAndTheCrateToThePlayer()
    {
        // From z = 30 the camera looks at a wall hit at (0, 2.3, 40), the point used below to
        // measure the rope.
        Place(new Vector3(0, 1, 30));
        Hold("Mouse0", 3);
        var rope = manager.grapplingHook.rope;
        // The grapple pulls the player at a speed between 10 and 10.5.
        Assert.InRange(body.linearVelocity.magnitude, 10f, 10.5f);
        // Stretched at the last physics step from the hook point to the wall; the player has moved on since.
        float reach = Vector3.Distance(manager.grapplingHook.hookPoint.position, new Vector3(0, 2.3f, 40));
        Assert.InRange(rope.localScale.z - reach, 0f, 1f);
        Assert.Equal(1f, Vector3.Dot(rope.forward, Vector3.forward), 1);
        Hold("", 2);
        // Releasing the button collapses the rope's scale to zero.
        Assert.Equal(Vector3.zero, rope.localScale);

        var crate = Object.FindAnyObjectByType<NetworkRigidbodySync>().GetComponent<Rigidbody>();
        // The player is placed near the crate and turned 180 degrees to face it. The crate is
        // pulled toward the player while the player's own z velocity stays at 0.
        Place(new Vector3(0, 1, -2));
        player.transform.rotation = Quaternion.Euler(0, 180, 0);
        Hold("Mouse0", 4);
        Assert.InRange(crate.linearVelocity.magnitude, 5f, 6f);
        Assert.Equal(0f, body.linearVelocity.z, 3);

        // A kinematic body is moved toward the hook point at the object pull speed.
        crate.isKinematic = true;
        Hold("");
        float Gap() => Vector3.Distance(crate.position, manager.grapplingHook.hookPoint.position);
        float gap = Gap();
        Hold("Mouse0", 4);
        // Over four held frames the kinematic crate closes the gap by 0.3.
        Assert.Equal(gap - 0.3f, Gap(), 3);
    }

    [Fact]
    public void WallGrabHoldsThePlayerAndSpawnsASpikeUntilReleased()
    {
        // One unit from the wall at z = 40, F grabs it. This makes the body kinematic and spawns a
        // spike at the wall point facing back along -z.
        Place(new Vector3(0, 1, 39));
        Hold("F");
        Assert.True(body.isKinematic);
        var spike = Spawned("Spike(Clone)");
        Assert.Equal(new Vector3(0, 2.3f, 40).ToString(), spike.transform.position.ToString());
        Assert.Equal(-1f, spike.transform.forward.z, 3);

        // Space releases the grab and launches the player upward at 10.
        Hold("Space");
        Assert.False(body.isKinematic);
        Assert.Equal(10f, body.linearVelocity.y, 3);

        // Thirty idle frames let the player land before it grabs again. A second fresh F press,
        // rather than Space, also releases the grab.
        Hold("", 30);
        Place(new Vector3(0, 1, 39));
        Hold("F");
        Assert.True(body.isKinematic);
        Hold("");
        Hold("F");
        Assert.False(body.isKinematic);
    }

    [Fact]
    public void MiddleMouseSpawnsAMarkerWhereTheCameraLooks()
    {
        Place(new Vector3(0, 1, 30));
        Hold("Mouse2");
        // The marker spawns at the same wall point the camera looks at from z = 30.
        Assert.Equal(new Vector3(0, 2.3f, 40).ToString(), Spawned("Marker(Clone)").transform.position.ToString());
    }
}
