/*
 * Checks single components on bare GameObjects, apart from the two-player session: camera zoom,
 * gun sway, position following, the rigidbody debug log, alignment to a target, and the crouch
 * camera tween. Each test adds the component, drives frames with Step or Hold, and asserts on
 * transforms, field of view or text written to Console.Error. Two tests capture that text by
 * swapping in a StringWriter and then restoring the previous writer.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StandaloneTests : Scene
{
    [Fact]
    public void ZoomEasesTowardFiftyWhileRightMouseIsHeldAndBack()
    {
        var camera = new GameObject("Camera").AddComponent<Camera>();
        camera.gameObject.AddComponent<CameraZoom>();
        Step();
        // With no input, the field of view starts at 90.
        Assert.Equal(90f, camera.fieldOfView, 3);

        Hold("Mouse1");
        // One frame moves 90 toward 50 by 8, which is a fifth of the 40-degree gap. Easing by that
        // fraction each frame leaves about 40 × 0.8^41 ≈ 0.004 after the next 40 frames, inside
        // the asserted range. Releasing the button eases back toward 90 the same way.
        Assert.Equal(82f, camera.fieldOfView, 3);
        Step(40);
        Assert.InRange(camera.fieldOfView, 50f, 50.1f);

        Hold("", 40);
        Assert.InRange(camera.fieldOfView, 89.9f, 90f);
    }

    [Fact]
    public void GunSwaysWithMouseAndWalkingAndSettlesBack()
    {
        var gun = new GameObject("Gun");
        gun.transform.localPosition = new Vector3(0.3f, -0.3f, 0.6f);
        gun.AddComponent<GunSway>();
        Step();

        // Moving the mouse right pushes the gun left, and moving it down pushes the gun up, each
        // by more than 0.03.
        Hold("Mouse_X=5 Mouse_Y=-5", 10);
        Assert.True(gun.transform.localPosition.x < 0.3f - 0.03f);
        Assert.True(gun.transform.localPosition.y > -0.3f + 0.03f);

        Hold("", 60);
        Assert.Equal(0.3f, gun.transform.localPosition.x, 3);
        // Walking moves the gun off its rest height, and idling brings it back.
        Hold("W", 10);
        Assert.NotEqual(-0.3f, gun.transform.localPosition.y, 3);
        Hold("", 60);
        Assert.Equal(-0.3f, gun.transform.localPosition.y, 3);
    }

    [Fact]
    public void FollowCopiesTheTargetPositionAndStaysWithoutOne()
    {
        var target = new GameObject("Target");
        var follower = new GameObject("Follower").AddComponent<FollowPos>();
        follower.pos = target.transform;
        target.transform.position = new Vector3(1, 2, 3);
        Step();
        Assert.Equal("(1.00, 2.00, 3.00)", follower.transform.position.ToString());

        // With pos cleared, the follower keeps its last position instead of moving to the target.
        follower.pos = null;
        target.transform.position = new Vector3(5, 5, 5);
        Step();
        Assert.Equal("(1.00, 2.00, 3.00)", follower.transform.position.ToString());
    }

    [Fact]
    public void DebuggerLogsVelocityOrAnErrorWithoutARigidbody()
    {
        // The previous error writer is restored in finally, so a failure during setup cannot leave
        // it redirected.
        var error = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try
        {
            var body = new GameObject("Body");
            // The body is kinematic so gravity leaves the velocity (3, 4, 0) as set, with
            // magnitude 5.
            body.AddComponent<Rigidbody>().isKinematic = true;
            body.GetComponent<Rigidbody>().linearVelocity = new Vector3(3, 4, 0);
            body.AddComponent<RigidbodyDebugger>();
            // An object without a Rigidbody makes the debugger log the error text asserted below.
            new GameObject("Empty").AddComponent<RigidbodyDebugger>();
            Step();
        }
        finally
        {
            Console.SetError(error);
        }
        Assert.Contains("(3.00, 4.00, 0.00) | Magnitude: 5", log.ToString());
        Assert.Contains("Error: Rigidbody bulunam", log.ToString());
    }

    [Fact]
    public void AlignTurnsUpAwayFromTheTargetOrWarnsAndStops()
    {
        var target = new GameObject("Target");
        var body = new GameObject("Body");
        body.AddComponent<Rigidbody>().isKinematic = true;
        var align = body.AddComponent<AlignRigidbodyToTarget>();
        align.target = target.transform;
        // The body sits 5 units along +x from the target, so its up axis turns to +x, pointing
        // away from the target.
        body.transform.position = new Vector3(5, 0, 0);
        Step();
        Assert.Equal(1f, Vector3.Dot(body.transform.up, Vector3.right), 3);

        var error = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        // With no target set, the component logs a warning and disables itself.
        var lonely = new GameObject("Lonely");
        lonely.AddComponent<Rigidbody>();
        var idle = lonely.AddComponent<AlignRigidbodyToTarget>();
        Step();
        Console.SetError(error);
        Assert.Contains("Warning: No target", log.ToString());
        Assert.False(idle.enabled);
    }

    [Fact]
    public void CrouchTweenReachesItsHeightAfterItsTime()
    {
        var cam = new GameObject("Camera");
        cam.transform.localPosition = new Vector3(0, 1.3f, 0);
        var control = new GameObject("Player").AddComponent<PlayerCamControll>();
        control.camParent = cam.transform;
        // Five steps leave the camera between the two heights, and ten steps bring it to 0.57.
        control.CrounchCamChange(0.57f, 0.2f);
        Step(5);
        Assert.InRange(cam.transform.localPosition.y, 0.58f, 1.29f);
        Step(5);
        Assert.Equal(0.57f, cam.transform.localPosition.y, 4);
    }
}
