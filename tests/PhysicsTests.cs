/*
 * Checks the physics behaviour the game relies on. Each test builds its scene from boxes made by
 * Level.Box, advances frames with Step or Hold, and asserts on rigidbody motion, raycast hits or
 * joints. The tests cover gravity and resting contact, the length, layer mask and start point of a
 * raycast, the RopeSwing push and its speed cap, and the spring joints ChainMovement makes between
 * two tagged players and removes when it is destroyed.
 */
using Mirror;
using UnityEngine;
using Xunit;

public class PhysicsTests : Scene
{
    [Fact]
    public void BodyFallsAndComesToRestOnAFloor()
    {
        // The floor is 1 high and centred at y = -0.5, so its top face is at y = 0.
        Level.Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(10, 1, 10));
        var body = Level.Box("Body", new Vector3(0, 3, 0), Vector3.one).AddComponent<Rigidbody>();
        Step(10);
        Assert.True(body.linearVelocity.y < -1.5f && body.position.y < 3f);
        Step(100);
        // A unit box resting on a top face at y = 0 has its centre at 0.5. The extra 100 steps
        // give it time to land and settle.
        Assert.Equal(0.5f, body.position.y, 3);
        Assert.Equal(0f, body.linearVelocity.y, 3);
    }

    [Fact]
    public void RayReportsTheNearestHitInItsLengthMaskAndOutsideItsStart()
    {
        // Near spans z 4.5 to 5.5 and is put on layer 6 so the masked cast below can skip it.
        Level.Box("Near", new Vector3(0, 0, 5), new Vector3(4, 4, 1)).layer = 6;
        Level.Box("Far", new Vector3(0, 0, 9), new Vector3(4, 4, 1));
        Step();

        Assert.True(Physics.Raycast(Vector3.zero, Vector3.forward, out var hit, 20f));
        Assert.Equal("Near", hit.collider.name);
        // The ray enters Near's front face at z = 5 - 0.5 = 4.5, and the normal there points back
        // toward the ray origin.
        Assert.Equal("(0.00, 0.00, 4.50)", hit.point.ToString());
        Assert.Equal("(0.00, 0.00, -1.00)", hit.normal.ToString());

        // A length of 4 stops short of the face at 4.5.
        Assert.False(Physics.Raycast(Vector3.zero, Vector3.forward, out hit, 4f));
        // The mask ~(1 << 6) clears only layer 6, so Near is ignored and the ray reaches Far.
        Assert.True(Physics.Raycast(Vector3.zero, Vector3.forward, out hit, 20f, ~(1 << 6)));
        Assert.Equal("Far", hit.collider.name);
        // This ray starts at z = 5, inside Near, and Near is not reported as a hit.
        Assert.True(Physics.Raycast(new Vector3(0, 0, 5), Vector3.forward, out hit, 20f));
        Assert.Equal("Far", hit.collider.name);
        Assert.False(Physics.Raycast(Vector3.zero, Vector3.up, out hit, 20f));
    }

    [Fact]
    public void SwingPushesAHangingBodyUpToItsSpeedCap()
    {
        Level.Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        var anchor = new GameObject("Anchor");
        anchor.transform.position = new Vector3(0, 5, 0);
        // The body's centre at y = 0.5 sets it exactly on the floor's top face.
        var body = Level.Box("Body", new Vector3(0, 0.5f, 0), Vector3.one);
        var swing = body.AddComponent<RopeSwing>();
        swing.playerRb = body.AddComponent<Rigidbody>();
        swing.ropeAttachment = anchor.transform;
        // The force is set before any frame runs, so the first Hold already uses it.
        swing.swingForce = 200f;

        Hold("D");
        Assert.Equal(4f, swing.playerRb.linearVelocity.x, 3);
        Step(20);
        // The cap applies to the whole speed vector, not only its x part.
        Assert.Equal(swing.maxSwingSpeed, swing.playerRb.linearVelocity.magnitude, 3);

        // With the anchor on the body there is no rope direction, and the test expects one step to
        // leave the x speed unchanged.
        anchor.transform.position = body.transform.position;
        var speed = swing.playerRb.linearVelocity.x;
        Step();
        Assert.Equal(speed, swing.playerRb.linearVelocity.x, 3);
    }

    [Fact]
    public void ChainJoinsTwoPlayersOnceAndRemovesTheJointsWhenDestroyed()
    {
        // The chain box spans x from -3 to 3, so both player boxes at x = -1 and x = 1 start
        // inside it.
        var chain = Level.Box("Chain", Vector3.zero, new Vector3(6, 2, 2), true).AddComponent<ChainMovement>();
        var players = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            players[i] = Level.Box("Player" + i, new Vector3(i * 2 - 1, 0, 0), Vector3.one);
            players[i].tag = "Player";
            // The players are kinematic so they stay in place instead of falling.
            players[i].AddComponent<Rigidbody>().isKinematic = true;
        }
        Step();
        var joint = players[0].GetComponent<SpringJoint>();
        Assert.Same(players[1].GetComponent<Rigidbody>(), joint.connectedBody);
        Assert.Same(players[0].GetComponent<Rigidbody>(), players[1].GetComponent<SpringJoint>().connectedBody);
        // Both joints are checked to link each player's body to the other's. The values asserted
        // here belong to player 0's joint.
        Assert.Equal((50f, 5f, 5f), (joint.spring, joint.damper, joint.maxDistance));

        // Player 0 leaves the box at x = 20 and returns to x = -1, so the null checks after the
        // destroy also cover any joint made on re-entry.
        players[0].transform.position = new Vector3(20, 0, 0);
        Step();
        players[0].transform.position = new Vector3(-1, 0, 0);
        Step();

        // Destroy takes effect at the end of the frame, so a step runs before the joints are
        // checked.
        Object.Destroy(chain.gameObject);
        Step();
        Assert.Null(players[0].GetComponent<SpringJoint>());
        Assert.Null(players[1].GetComponent<SpringJoint>());
    }
}
