// Stand-in for Mirror (networking), written from what src/ and the example call. There is no weaver and
// no transport: [Command], [ClientRpc] and [TargetRpc] methods run where they are called, in this one
// process, which is the server and every client started on this machine. Each client is a seat;
// NetworkClient.connection is the seat being played. The other attributes are markers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    public class CommandAttribute : Attribute { public bool requiresAuthority = true; }
    public class ClientRpcAttribute : Attribute { }
    public class TargetRpcAttribute : Attribute { }
    public class ServerAttribute : Attribute { }
    public class ServerCallbackAttribute : Attribute { }
    public class ClientCallbackAttribute : Attribute { }
    public class SyncVarAttribute : Attribute { public string hook; }

    public class NetworkConnection
    {
        public readonly int connectionId;
        public NetworkIdentity identity;

        public NetworkConnection(int connectionId) { this.connectionId = connectionId; }
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        public bool isAuthenticated = true;

        public NetworkConnectionToClient(int connectionId) : base(connectionId) { }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public readonly HashSet<NetworkConnection> observers = new HashSet<NetworkConnection>();

        // The owner
        public NetworkConnectionToClient connectionToClient { get; internal set; }

        // As the object's own client sees it: the server runs here and the object is not a remote client's
        public bool isServer => NetworkServer.active && (connectionToClient == null || connectionToClient.connectionId == 0);
        public bool isClientOnly => NetworkClient.active && !isServer;

        public void AssignClientAuthority(NetworkConnection conn) => connectionToClient = (NetworkConnectionToClient)conn;
        public void RemoveClientAuthority() => connectionToClient = null;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        readonly Dictionary<FieldInfo, object> syncVarValues = new Dictionary<FieldInfo, object>();

        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public bool isServer => netIdentity.isServer;
        public bool isLocalPlayer => NetworkClient.connection != null && NetworkClient.connection.identity == netIdentity;
        public bool hasAuthority => connectionToClient != null && connectionToClient == NetworkClient.connection;
        public NetworkConnectionToClient connectionToClient => netIdentity.connectionToClient;
        public NetworkConnection connectionToServer => NetworkClient.connection;

        // Calls the hook of each [SyncVar(hook = ...)] field whose value changed since it was last seen
        internal void SyncHooks()
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (FieldInfo field in GetType().GetFields(all))
            {
                string hook = field.GetCustomAttribute<SyncVarAttribute>()?.hook;
                if (hook == null) continue;
                object value = field.GetValue(this);
                if (syncVarValues.TryGetValue(field, out object old) && !Equals(old, value))
                    GetType().GetMethod(hook, all).Invoke(this, new[] { old, value });
                syncVarValues[field] = value;
            }
        }
    }

    // A list whose foreach goes by index, so that a removal inside a foreach does not throw
    public class SyncList<T> : IEnumerable<T>
    {
        readonly List<T> objects = new List<T>();

        public int Count => objects.Count;
        public T this[int index] { get => objects[index]; set => objects[index] = value; }

        public void Add(T item) => objects.Add(item);
        public bool Remove(T item) => objects.Remove(item);
        public bool Contains(T item) => objects.Contains(item);

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < objects.Count; i++) yield return objects[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class NetworkServer
    {
        public static bool active { get; internal set; }
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        internal static readonly List<NetworkIdentity> spawned = new List<NetworkIdentity>();
        internal static InterestManagement aoi;

        public static void Spawn(GameObject obj)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            spawned.Add(identity);
            aoi?.OnRebuildObservers(identity, identity.observers, true);
            foreach (NetworkBehaviour b in identity.GetComponentsInChildren<NetworkBehaviour>()) b.SyncHooks();
        }

        public static void Destroy(GameObject obj)
        {
            spawned.Remove(obj.GetComponent<NetworkIdentity>());
            UnityEngine.Object.Destroy(obj);
        }

        internal static void AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            conn.identity = player.GetComponent<NetworkIdentity>();
            conn.identity.connectionToClient = conn;
            foreach (NetworkIdentity identity in spawned)
                if (aoi != null && aoi.OnCheckObserver(identity, conn)) identity.observers.Add(conn);
            Spawn(player);
        }

        internal static void Shutdown()
        {
            active = false;
            connections.Clear();
            spawned.Clear();
            NetworkClient.active = false;
            NetworkClient.ready = false;
            NetworkClient.connection = null;
        }
    }

    public static class NetworkClient
    {
        public static bool active { get; internal set; }
        public static bool ready { get; internal set; }

        // The seat being played; the host may switch it
        public static NetworkConnection connection { get; set; }
    }

    public abstract class InterestManagement : MonoBehaviour
    {
        void Awake() => NetworkServer.aoi = this;

        public abstract bool OnCheckObserver(NetworkIdentity identity, NetworkConnection newObserver);
        public abstract void OnRebuildObservers(NetworkIdentity identity, HashSet<NetworkConnection> newObservers, bool initialize);
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public string onlineScene = "Game";
        public GameObject playerPrefab;
        public List<Transform> startPositions = new List<Transform>();
        int startPositionIndex;

        public int numPlayers
        {
            get
            {
                int count = 0;
                foreach (NetworkConnectionToClient conn in NetworkServer.connections.Values)
                    if (conn.identity != null) count++;
                return count;
            }
        }

        public virtual void Awake() => singleton = this;

        // The next one in turn
        public Transform GetStartPosition() => startPositions[startPositionIndex++ % startPositions.Count];

        public void StartHost()
        {
            NetworkServer.active = true;
            NetworkClient.active = true;
            NetworkConnectionToClient conn = Connect();
            OnStartHost();
            OnServerSceneChanged(onlineScene);
            OnClientConnect(conn);
        }

        // Reaches only a server running in this process
        public void StartClient()
        {
            if (NetworkServer.active && networkAddress == "localhost")
            {
                NetworkClient.active = true;
                OnClientConnect(Connect());
            }
            else
            {
                NetworkClient.active = false;
                OnClientDisconnect(new NetworkConnectionToClient(-1));
            }
        }

        static NetworkConnectionToClient Connect()
        {
            NetworkConnectionToClient conn = new NetworkConnectionToClient(NetworkServer.connections.Count);
            NetworkServer.connections[conn.connectionId] = conn;
            NetworkClient.connection = conn;
            return conn;
        }

        public void StopHost()
        {
            OnStopHost();
            foreach (NetworkIdentity identity in NetworkServer.spawned) Destroy(identity.gameObject);
            NetworkServer.Shutdown();
        }

        public virtual void OnStartHost() { }
        public virtual void OnStopHost() { }
        public virtual void OnServerSceneChanged(string sceneName) { }
        public virtual void OnClientDisconnect(NetworkConnection conn) { }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            NetworkClient.ready = true;
            OnServerAddPlayer(conn);
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn)
        {
            Transform start = GetStartPosition();
            GameObject player = Instantiate(playerPrefab, start.position, Quaternion.identity);
            NetworkServer.AddPlayerForConnection((NetworkConnectionToClient)conn, player);
        }

        void LateUpdate()
        {
            foreach (NetworkIdentity identity in NetworkServer.spawned.ToArray())
                foreach (NetworkBehaviour b in identity.GetComponentsInChildren<NetworkBehaviour>()) b.SyncHooks();
        }
    }
}

// Named by a `using` line in src/, nothing in it is used
namespace Mirror.Discovery { public class Placeholder { } }
