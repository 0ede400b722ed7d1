/*
 * Drives the networked level end to end: each test builds it through Level, advances it with Step
 * from the Scene base class, and asserts on the components found on the player objects and spawned
 * props. Most tests begin with Level.Start and one Step, so that start-up logic has run before
 * anything is checked. The other two call Level.Build and StartHost themselves to control what
 * happens before the host exists. Several positions are compared through Vector3's two-decimal
 * ToString, so they only need to match to the nearest hundredth.
 */
using Mirror;
using RopeToolkit;
using UnityEngine;
using Xunit;

public class NetworkTests : Scene
{
    /// <summary>
    /// Returns whichever instance Unity finds first, so it is only meant for types the level holds
    /// a single instance of.
    /// </summary>
    static T Find<T>() where T : Object => Object.FindAnyObjectByType<T>();

    [Fact]
    public void SecondPlayerFollowsTheFirstAtItsOffset()
    {
        var players = Level.Start();
        Step();
        Assert.Same(players[0].GetComponent<NetworkIdentity>(), players[1].GetComponent<ChainedPlayer>().leader);
        Assert.Null(players[0].GetComponent<ChainedPlayer>().leader);

        // With the leader at (0, 1, 1.5), the follower lands at (2, 1, 1.5): the same point moved
        // +2 on x.
        players[0].transform.position = new Vector3(0, 1, 1.5f);
        Step();
        Assert.Equal("(2.00, 1.00, 1.50)", players[1].transform.position.ToString());
    }

    [Fact]
    public void RopeJoinsTheSecondPlayerToTheFirstAndFollowsItsLength()
    {
        var players = Level.Start();
        Step();
        var chain = Find<ChainSphere>();
        var joint = players[1].GetComponent<SpringJoint>();
        Assert.Same(players[0].GetComponent<Rigidbody>(), joint.connectedBody);
        Assert.Equal(5f, joint.maxDistance);
        Assert.True(chain.rope.enabled && chain.connection1.enabled && chain.connection2.enabled);
        Assert.Same(players[0].transform, chain.connection2.transformSettings.transform);
        Assert.Same(players[1].transform, chain.connection1.transformSettings.transform);

        // The joint starts at 5, and a new rope length only reaches maxDistance on the next step.
        chain.SetRopeLength(9f);
        Step();
        Assert.Equal(9f, joint.maxDistance);
    }

    [Fact]
    public void JumpPadLaunchesEveryPlayerAndStretchesTheRopeForASecond()
    {
        var players = Level.Start();
        Step();
        var pad = Find<JumpPlatform>();
        // This position puts the first player on the pad. The loop then shows that both players
        // are launched at (0, 10, 0) and sliding, and the rope limit is raised to 1000.
        players[0].transform.position = new Vector3(-8, 1, 0);
        Step();
        var joint = players[1].GetComponent<SpringJoint>();
        foreach (var player in players)
        {
            Assert.Equal("(0.00, 10.00, 0.00)", player.GetComponent<Rigidbody>().linearVelocity.ToString());
            Assert.True(player.GetComponent<FirstPersonController>().isSlide);
        }
        Assert.Equal(1000f, joint.maxDistance);

        // After 52 more steps the limit is 7, not the starting 5, and sliding has ended.
        Step(52);
        Assert.Equal(7f, joint.maxDistance);
        Assert.False(players[0].GetComponent<FirstPersonController>().isSlide);
    }

    [Fact]
    public void MovingPlatformCarriesAPlayerInsideIt()
    {
        var players = Level.Start();
        var platform = Find<MovingPlatform>();
        Assert.True(platform.animator.enabled);
        Step();

        players[0].transform.position = new Vector3(8, 1, 0);
        Step();
        Assert.Same(platform.transform, players[0].transform.parent);
        platform.transform.position += new Vector3(0, 0, 3);
        Step();
        // Moving the platform by 3 on z carries the child player with it, checked to one decimal
        // place.
        Assert.Equal(3f, players[0].transform.position.z, 1);

        // The test detaches the player and moves it well away, then checks the platform does not
        // take it back.
        players[0].transform.SetParent(null);
        players[0].transform.position = new Vector3(-3, 1, -3);
        Step();
        Assert.Null(players[0].transform.parent);
    }

    [Fact]
    public void PlatformContactParentsThePlayerAndHoldsTheBodyStill()
    {
        var players = Level.Start();
        // A 6 by 0.5 by 2 box centred at (0, 0.25, 5), with a non-kinematic body, so contact alone
        // must set isKinematic.
        var platform = Level.Box("Lift", new Vector3(0, 0.25f, 5), new Vector3(6, 0.5f, 2));
        platform.tag = "Platform";
        var body = platform.AddComponent<Rigidbody>();
        platform.AddComponent<NetworkIdentity>();
        Step();
        Assert.False(body.isKinematic);

        // The player drops from y = 3 and is given 40 steps to land.
        players[0].transform.position = new Vector3(0, 3, 5);
        Step(40);
        Assert.Same(platform.transform, players[0].transform.parent);
        Assert.True(body.isKinematic);

        // The second player, two metres to the side, is still on it.
        players[0].transform.position = new Vector3(-4, 1, 5);
        Step();
        Assert.Null(players[0].transform.parent);
        Assert.True(body.isKinematic);

        // Once neither player is on the box, the body goes back to non-kinematic after two steps.
        players[0].transform.position = new Vector3(0, 1, -3);
        Step(2);
        Assert.Null(players[0].transform.parent);
        Assert.False(body.isKinematic);

        // A platform kinematic to begin with stays so.
        body.isKinematic = true;
        players[0].transform.position = new Vector3(0, 1, 5);
        Step();
        players[0].transform.position = new Vector3(0, 1, -3);
        Step(2);
        // The platform restores the kinematic state it found rather than forcing it off.
        Assert.True(body.isKinematic);
    }

    [Fact]
    public void EachJoiningPlayerFollowsThePreviousOneWhateverItsConnectionId()
    {
        var manager = Level.Build();
        manager.StartHost();
        Step();
        var previous = NetworkServer.connections[0].identity;
        // Ids 2 then 1 arrive out of order, so the leader must be the player that joined just
        // before, not the one with the next lower id. It is checked before and after a Step, to
        // catch later reassignment.
        foreach (var id in new[] { 2, 1 })
        {
            var conn = new NetworkConnectionToClient(id);
            manager.OnServerAddPlayer(conn);
            var chained = conn.identity.GetComponent<ChainedPlayer>();
            Assert.Same(previous, chained.leader);
            Step();
            Assert.Same(previous, chained.leader);
            previous = conn.identity;
        }
    }

    [Fact]
    public void SpikeDropsItsStartPointFloatsAndGoesAfterItsTime()
    {
        var players = Level.Start();
        var spike = Object.Instantiate(players[0].GetComponent<GrapplingHook>().spawnPrefab, new Vector3(0, 2, 40), Quaternion.identity);
        NetworkServer.Spawn(spike);
        var script = spike.GetComponent<HookSpikeDestroy>();
        Step();
        // After one step the start point sits at y = -4, six metres below the spawn height of 2.
        Assert.Equal(-4f, script.startpoint.position.y, 3);
        Assert.True(script.windFloat.enabled);

        // One step plus 248 is 249 steps and the spike still exists. Two more make 251 and it is
        // gone, both by Unity's null comparison and from the server's spawned table.
        Step(248);
        Assert.True(spike != null);
        Step(2);
        Assert.True(spike == null);
        Assert.DoesNotContain(script.netIdentity, NetworkServer.spawned.Values);
    }

    [Fact]
    public void MarkerBlinksGrowsShrinksAndIsDestroyed()
    {
        var players = Level.Start();
        var marker = Object.Instantiate(players[0].GetComponent<ObjectSpawner>().objectPrefab, Vector3.zero, Quaternion.identity);
        NetworkServer.Spawn(marker);
        var blink = marker.GetComponent<SelfDestroy>().childObject;
        Step();
        Assert.False(blink.activeSelf);
        Assert.Equal(Vector3.one * 3f, blink.transform.localScale);
        Step(10);
        Assert.True(blink.activeSelf);

        // The blink child appears within 11 steps. Another 315 steps bring its scale from 3 back
        // to 1, and the marker is destroyed between 456 and 466 steps in total.
        Step(60 + 150 + 105);
        Assert.Equal(1f, blink.transform.localScale.x, 3);
        Step(130);
        Assert.True(marker != null);
        Step(10);
        Assert.True(marker == null);
    }

    [Fact]
    public void SpaceOnTheServerSpawnsARigObjectAMetreForward()
    {
        Level.Start();
        Hold("Space");
        var spawner = Find<CreateRigObjecty>();
        GameObject rig = null;
        foreach (var identity in NetworkServer.spawned.Values)
            if (identity.name == "RigObject(Clone)") rig = identity.gameObject;
        // If no spawned object has the clone name, rig stays null and this line throws instead of
        // failing an assertion.
        Assert.Equal(spawner.transform.position + Vector3.forward, rig.transform.position);
    }

    [Fact]
    public void DistanceLimitTargetsTheOtherPlayerAndPullsPastTheLimit()
    {
        var players = Level.Start();
        Step();
        var limit = players[0].GetComponent<PlayerDistanceLimit>();
        Assert.Same(players[1].transform, limit.targetObject);
        Assert.Same(players[0].transform, players[1].GetComponent<PlayerDistanceLimit>().targetObject);
        Assert.Equal(0f, players[0].transform.position.x, 3);

        players[0].transform.position = new Vector3(0, 1, 20);
        Step();
        // From z = 20, one step pulls the player back only 1 to 2 centimetres.
        Assert.InRange(players[0].transform.position.z, 19.98f, 19.99f);

        // Carried by the moving platform, so its root is the platform: it still targets the other player, and throws nothing.
        players[0].transform.position = new Vector3(8, 1, 0);
        Step();
        Assert.Same(Find<MovingPlatform>().transform, players[0].transform.parent);
        // Clearing the target forces it to be found again while the player's root is the platform.
        limit.targetObject = null;
        // Standard error is captured for one step so that any logged exception shows up in the
        // text. It is restored before the asserts, so a failure cannot leave the redirect in
        // place.
        var (stderr, log) = (System.Console.Error, new System.IO.StringWriter());
        System.Console.SetError(log);
        Step();
        System.Console.SetError(stderr);
        Assert.Same(players[1].transform, limit.targetObject);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void LocalPlayerTakesAuthorityOfItsTargetAndFreesTheBodies()
    {
        var manager = Level.Build();
        var crate = Find<NetworkRigidbodySync>().GetComponent<NetworkIdentity>();
        // Before the host starts, the crate is made kinematic and given to connection 1. StartHost
        // must move its authority to the host's connection 0 and free both the crate's body and
        // the host player's body.
        crate.GetComponent<Rigidbody>().isKinematic = true;
        crate.AssignClientAuthority(new NetworkConnectionToClient(1));
        manager.StartHost();

        Assert.Equal(0, crate.connectionToClient.connectionId);
        Assert.False(crate.GetComponent<Rigidbody>().isKinematic);
        Assert.False(NetworkServer.connections[0].identity.GetComponent<Rigidbody>().isKinematic);
    }
}
