// Stand-in for Mirror networking, host mode only: this process is the server and the local client
// (connection 0); other players are connections without a transport. Commands and RPCs are plain calls,
// and SyncVar hooks run with (old, new) after the message in which the value changed. Written for this project.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public bool requiresAuthority = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerAttribute : Attribute { }

    public class NetworkConnectionToClient
    {
        public readonly int connectionId;
        public NetworkIdentity identity;

        public NetworkConnectionToClient(int networkConnectionId) { connectionId = networkConnectionId; }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        internal NetworkBehaviour[] behaviours = new NetworkBehaviour[0];

        public uint netId { get; internal set; }
        public bool isServer { get; internal set; }
        public NetworkConnectionToClient connectionToClient { get; internal set; }

        public bool AssignClientAuthority(NetworkConnectionToClient conn)
        {
            connectionToClient = conn;
            return true;
        }

        public void RemoveClientAuthority()
        {
            if (connectionToClient == null) return;
            connectionToClient = null;
            foreach (var b in behaviours) b.OnStopAuthority();
        }

        internal override void Cloned()
        {
            base.Cloned();
            netId = 0;
            isServer = false;
            connectionToClient = null;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        internal object[] synced;

        public NetworkIdentity netIdentity => GetComponentInParent<NetworkIdentity>();
        public bool isServer => netIdentity?.isServer ?? false;
        public NetworkConnectionToClient connectionToClient => netIdentity?.connectionToClient;
        public bool isOwned => connectionToClient?.connectionId == 0;
        public bool isLocalPlayer => isOwned && connectionToClient.identity == netIdentity;

        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStopAuthority() { }

        internal override void Cloned()
        {
            base.Cloned();
            synced = null;
        }
    }

    public static class NetworkServer
    {
        static uint lastNetId;
        static bool syncing;
        static readonly Dictionary<Type, FieldInfo[]> syncVars = new Dictionary<Type, FieldInfo[]>();

        public static bool active { get; internal set; }
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null)
        {
            var identity = obj.GetComponent<NetworkIdentity>();
            if (ownerConnection != null) identity.connectionToClient = ownerConnection;
            identity.netId = ++lastNetId;
            identity.isServer = true;
            spawned[identity.netId] = identity;
            var found = new List<NetworkBehaviour>();
            foreach (var go in obj.Tree())
                foreach (var c in go.components)
                    if (c is NetworkBehaviour b && b.netIdentity == identity) found.Add(b);
            identity.behaviours = found.ToArray();
            foreach (var b in found) b.synced = Array.ConvertAll(SyncVars(b.GetType()), f => f.GetValue(b));
            foreach (var b in found) b.OnStartClient();
            foreach (var b in found)
                if (b.isLocalPlayer) b.OnStartLocalPlayer();
            Sync();
        }

        public static void Destroy(GameObject obj)
        {
            spawned.Remove(obj.GetComponent<NetworkIdentity>().netId);
            UnityEngine.Object.Destroy(obj);
        }

        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            connections[conn.connectionId] = conn;
            conn.identity = player.GetComponent<NetworkIdentity>();
            Spawn(player, conn);
            return true;
        }

        static FieldInfo[] SyncVars(Type type)
        {
            if (!syncVars.TryGetValue(type, out var fields))
            {
                var found = new List<FieldInfo>();
                foreach (var f in UnityEngine.Object.Fields(type))
                    if (f.IsDefined(typeof(SyncVarAttribute))) found.Add(f);
                syncVars[type] = fields = found.ToArray();
            }
            return fields;
        }

        // What a client does when changed SyncVars arrive: store them and call their hooks with (old, new).
        internal static void Sync()
        {
            if (!active || syncing) return;
            syncing = true;
            foreach (var identity in new List<NetworkIdentity>(spawned.Values))
                foreach (var b in identity.behaviours)
                {
                    var fields = SyncVars(b.GetType());
                    for (int i = 0; i < fields.Length && UnityEngine.Object.Alive(b); i++)
                    {
                        var value = fields[i].GetValue(b);
                        if (Equals(value, b.synced[i])) continue;
                        var old = b.synced[i];
                        b.synced[i] = value;
                        var hook = fields[i].GetCustomAttribute<SyncVarAttribute>().hook;
                        if (hook != null) Engine.Send(b, hook, old, value);
                    }
                }
            syncing = false;
        }

        internal static void Reset()
        {
            active = false;
            lastNetId = 0;
            connections.Clear();
            spawned.Clear();
        }
    }

    public static class NetworkClient
    {
        public static Dictionary<uint, NetworkIdentity> spawned => NetworkServer.spawned;
        public static NetworkIdentity localPlayer => NetworkServer.connections.TryGetValue(0, out var host) ? host.identity : null;
    }

    public class NetworkManager : MonoBehaviour
    {
        public GameObject playerPrefab;

        public void StartHost()
        {
            NetworkServer.active = true;
            foreach (var identity in FindObjectsByType<NetworkIdentity>(FindObjectsSortMode.None))
                if (identity.netId == 0) NetworkServer.Spawn(identity.gameObject);
            OnServerAddPlayer(new NetworkConnectionToClient(0));
        }

        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            var player = Instantiate(playerPrefab, playerPrefab.transform.position, playerPrefab.transform.rotation);
            player.name = $"{playerPrefab.name} [connId={conn.connectionId}]";
            NetworkServer.AddPlayerForConnection(conn, player);
        }
    }
}
