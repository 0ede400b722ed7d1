using System;
using System.Collections.Generic;
using Mirror;
using RopeToolkit;
using SickscoreGames.HUDNavigationSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the level and the prefabs in code as a loaded scene would, starts the host and
/// joins a second player. Public so that the tests start the game the same way.
/// </summary>
public static class Level
{
    public const int GrappleLayer = 6;

    static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = position;
        return go;
    }

    public static GameObject Box(string name, Vector3 position, Vector3 scale, bool trigger = false)
    {
        var go = Make(name, position);
        go.transform.localScale = scale;
        go.AddComponent<Collider>().isTrigger = trigger;
        return go;
    }

    static GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        Engine.Prefab(go);
        go.AddComponent<NetworkIdentity>();
        return go;
    }

    public static CustomNetworkManager Build()
    {
        Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        Box("Wall", new Vector3(0, 5, 45), new Vector3(40, 10, 10)).layer = GrappleLayer;

        var crate = Box("Crate", new Vector3(0, 2, -10), new Vector3(2, 4, 2));
        crate.layer = GrappleLayer;
        crate.AddComponent<Rigidbody>();
        crate.AddComponent<NetworkIdentity>();
        crate.AddComponent<NetworkRigidbodySync>();

        var sphere = Box("ChainSphere", new Vector3(1, 1, 0), new Vector3(6, 4, 6), true);
        sphere.AddComponent<NetworkIdentity>();
        var chain = sphere.AddComponent<ChainSphere>();
        chain.rope = sphere.AddComponent<Rope>();
        chain.connection1 = sphere.AddComponent<RopeConnection>();
        chain.connection2 = sphere.AddComponent<RopeConnection>();
        chain.rope.enabled = chain.connection1.enabled = chain.connection2.enabled = false;

        var pad = Box("JumpPad", new Vector3(-8, 0.05f, 0), new Vector3(3, 0.1f, 3), true);
        pad.AddComponent<NetworkIdentity>();
        pad.AddComponent<JumpPlatform>().chainSphere = chain;

        var platform = Box("MovingPlatform", new Vector3(8, 0.25f, 0), new Vector3(4, 0.5f, 4), true);
        platform.tag = "Platform";
        platform.AddComponent<Animator>().enabled = false;
        platform.AddComponent<Rigidbody>().isKinematic = true;
        platform.AddComponent<NetworkIdentity>();
        platform.AddComponent<MovingPlatform>();

        var spawner = Make("RigSpawner", new Vector3(0, 0.5f, 5));
        spawner.AddComponent<NetworkIdentity>();
        spawner.AddComponent<CreateRigObjecty>().objectPrefab = Prefab("RigObject");

        Make("HUD", Vector3.zero).AddComponent<HUDNavigationSystem>();
        var manager = Make("NetworkManager", Vector3.zero).AddComponent<CustomNetworkManager>();
        manager.playerPrefab = Player(crate.GetComponent<NetworkIdentity>());
        return manager;
    }

    /// <summary>
    /// The player prefab with its scripts wired as they expect; the local-only parts start disabled and
    /// the body kinematic, as a remote copy keeps them.
    /// </summary>
    public static GameObject Player(NetworkIdentity ownershipTarget)
    {
        var root = new GameObject("Player");
        Engine.Prefab(root);
        var t = root.transform;
        root.tag = "Player";
        t.position = new Vector3(0, 1, 0);
        root.AddComponent<Collider>().size = new Vector3(1, 2, 1);
        root.AddComponent<Rigidbody>().isKinematic = true;
        root.AddComponent<NetworkIdentity>();

        var cam = Make("Camera", new Vector3(0, 1.3f, 0), t);
        cam.SetActive(false);
        var camera = cam.AddComponent<Camera>();
        cam.AddComponent<CameraZoom>();
        var gunPos = Make("GunPos", new Vector3(0.3f, -0.3f, 0.6f), cam.transform).transform;
        var rig = Make("RigFollowPos", new Vector3(0, 1.3f, 0), t);
        Make("HookPoint", new Vector3(0.3f, -0.3f, 1f), rig.transform);
        var gun = Make("Gun", new Vector3(0.3f, 1f, 0.6f), t);

        var gm = root.AddComponent<GameManager>();
        gm.status = Status.none;
        gm.playerCam = gm.camParent = cam.transform;
        gm.playerCamControll = root.AddComponent<PlayerCamControll>();
        gm.playerCamControll.camParent = cam.transform;
        gm.rigFollowPos = rig.transform;
        gm.gunPos = gunPos;
        gm.gun = gun.transform;
        gm.gunSway = gun.AddComponent<GunSway>();
        gm.followPos = rig.AddComponent<FollowPos>();
        gm.followPos.pos = cam.transform;
        gm.followPos2 = Make("LeftHand", Vector3.zero, t).AddComponent<FollowPos>();
        gm.followPos3 = Make("RightHand", Vector3.zero, t).AddComponent<FollowPos>();
        gm.followPos2.pos = gm.followPos3.pos = gun.transform;

        gm._AllManager = Make("_AllManager", Vector3.zero, t);
        gm._AllManager.SetActive(false);
        gm._AllManager.AddComponent<Animator>();
        gm.animationManager = gm._AllManager.AddComponent<AnimationManager>();
        gm.animationManager.FirstPersonController = root.AddComponent<FirstPersonController>();
        gm.animationManager.PlayerCamControll = gm.playerCamControll;
        gm.inputManager = gm._AllManager.AddComponent<InputManager>();
        gm.inputManager.animationManager = gm.animationManager;
        gm.inputManager.playerCamControll = gm.playerCamControll;

        gm.playerNameUi = Make("NameLabel", new Vector3(0, 2.3f, 0), t).AddComponent<TextMeshProUGUI>();
        gm.playerIcon = Make("Icon", Vector3.zero, t).AddComponent<Image>();
        for (int i = 0; i < 2; i++)
        {
            var sprite = Make("Sprite" + i, Vector3.zero, t).AddComponent<Image>();
            sprite.sprite = new Sprite { name = "Icon" + i };
            gm.sprites.Add(sprite);
        }
        var body = Make("Body", Vector3.zero, t);
        gm.playerRend = body.AddComponent<SkinnedMeshRenderer>();
        gm.localOutline = body.AddComponent<Outline>();
        gm.navPlayer = root.AddComponent<HUDNavigationElement>();
        gm.clientCube = Make("ClientCube", Vector3.zero, t);
        gm.clientCube.AddComponent<MeshRenderer>();
        gm.matField = new Material { name = "Field" };
        gm.localCube = Make("LocalCube", Vector3.zero, t);
        gm.wallMakerMesh = Make("WallMarkerMesh", Vector3.zero, t);
        gm.localCube.SetActive(false);
        gm.wallMakerMesh.SetActive(false);
        gm.localGun = Make("LocalGun", Vector3.zero, t);
        gm.localFeetVfx1 = Make("FeetVfx1", Vector3.zero, t);
        gm.localFeetVfx2 = Make("FeetVfx2", Vector3.zero, t);

        var hook = gm.grapplingHook = root.AddComponent<GrapplingHook>();
        hook.playerCamera = camera;
        hook.grappleLayer = hook.grappleSurfaceLayer = 1 << GrappleLayer;
        hook.normalRopeScale = new Vector3(0.05f, 0.05f, 1f);
        hook.rope = Make("Rope", Vector3.zero, t).transform;
        hook.clientRope = Make("ClientRope", Vector3.zero, t).transform;
        hook.clientPoint = Make("ClientPoint", new Vector3(0.3f, 1f, 0.6f), t).transform;
        hook.grapInfo = Make("GrapInfo", Vector3.zero, t);
        hook.releaseInfo = Make("ReleaseInfo", Vector3.zero, t);
        hook.gunVfx = Make("GunVfx", Vector3.zero, gun.transform);
        var spike = Prefab("Spike");
        var spikeScript = spike.AddComponent<HookSpikeDestroy>();
        spikeScript.startpoint = Make("StartPoint", Vector3.zero, spike.transform).transform;
        spikeScript.windFloat = spikeScript.startpoint.gameObject.AddComponent<WindFloat>();
        hook.spawnPrefab = spike;

        gm.objectSpawner = root.AddComponent<ObjectSpawner>();
        gm.objectSpawner.playerCamera = camera;
        gm.objectSpawner.objectPrefab = Prefab("Marker");
        gm.objectSpawner.objectPrefab.AddComponent<SelfDestroy>().childObject = Make("Blink", Vector3.zero, gm.objectSpawner.objectPrefab.transform);

        gm.wasd = root.AddComponent<TransformWASD>();
        gm.wallMarkerColor = root.AddComponent<WallMarkerColor>();
        root.AddComponent<Activator>().player1 = true;
        root.AddComponent<ChainedPlayer>();
        root.AddComponent<PlayerCheck>();
        root.AddComponent<PlayerDistanceLimit>();
        root.AddComponent<PlayerPlatformInteraction>();
        root.AddComponent<NetworkRigidbodySync>();
        root.AddComponent<OwnershipManager>().targetObject = ownershipTarget;

        foreach (Behaviour local in new Behaviour[] { gm.gunSway, gm.followPos, gm.followPos2, gm.followPos3, gm.animationManager.FirstPersonController,
            hook, gm.objectSpawner, gm.wasd, gm.wallMarkerColor, spikeScript.windFloat })
            local.enabled = false;
        return root;
    }

    /// <summary>
    /// Builds the level, starts the host, steps once, joins a second player two metres to the right and
    /// names both on the server as a lobby would. Returns the host's player and the second one.
    /// </summary>
    public static GameObject[] Start()
    {
        var manager = Build();
        manager.StartHost();
        Engine.Step();
        var guest = new NetworkConnectionToClient(1);
        manager.OnServerAddPlayer(guest);
        guest.identity.transform.position = new Vector3(2, 1, 0);
        var players = new[] { NetworkServer.connections[0].identity.gameObject, guest.identity.gameObject };
        for (int i = 0; i < players.Length; i++)
        {
            var gm = players[i].GetComponent<GameManager>();
            gm.playerName = "Player " + (i + 1);
            gm.picIndex = 1;
        }
        return players;
    }
}

/// <summary>
/// Reads lines of "held-names [frames]" from standard input, holds them for the frames (default 1) and
/// prints one state line per input line.
/// </summary>
public static class Program
{
    static readonly string[] Flags = { "forward", "back", "left", "right", "sprint", "crouch", "stand", "jump", "point", "bikeSit" };

    public static void Main()
    {
        var players = Level.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = new List<string>(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            int frames = 1;
            if (words.Count > 0 && int.TryParse(words[^1], out var count))
            {
                frames = count;
                words.RemoveAt(words.Count - 1);
            }
            Input.Hold(string.Join(" ", words));
            for (int i = 0; i < frames; i++) Engine.Step();
            Console.WriteLine(State(players[0], players[1]));
        }
    }

    static string Name(Transform t) => t == null ? "-" : t.name;

    static string State(GameObject player, GameObject other)
    {
        var rb = player.GetComponent<Rigidbody>();
        var fpc = player.GetComponent<FirstPersonController>();
        var anim = player.GetComponent<GameManager>().animationManager.anim;
        var cam = player.transform.GetChild(0);
        var spawned = new List<string>();
        foreach (var identity in NetworkServer.spawned.Values)
            if (identity.gameObject != player && identity.gameObject != other)
            {
                var moving = identity.GetComponent<Rigidbody>();
                spawned.Add(moving == null || moving.isKinematic ? identity.name : identity.name + " " + identity.transform.position);
            }
        return FormattableString.Invariant(
            $"frame {Time.frameCount} pos {player.transform.position} vel {rb.linearVelocity} walk {fpc.walkSpeed} grounded {fpc.isGrounded} kinematic {rb.isKinematic} parent {Name(player.transform.parent)} anim [{string.Join(",", Array.FindAll(Flags, anim.GetBool))}] fov {cam.GetComponent<Camera>().fieldOfView:F1} camY {cam.localPosition.y:F2} | p2 pos {other.transform.position} parent {Name(other.transform.parent)} | spawned {string.Join(",", spawned)}");
    }
}
