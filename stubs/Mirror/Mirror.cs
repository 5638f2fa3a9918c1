// Stand-in for Mirror (networking): one process plays the host and its clients, so a Command or an Rpc
// is a plain call and every player sees the same objects. The first connection is the host's own.
// SyncVar hooks need Mirror's weaver and are not called here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mirror
{
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    public class CommandAttribute : Attribute { }

    public class ClientRpcAttribute : Attribute { }

    public class TargetRpcAttribute : Attribute { }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkConnectionToClient connectionToClient;
        public bool isLocalPlayer => connectionToClient != null && connectionToClient == NetworkServer.localConnection;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public NetworkConnectionToClient connectionToClient => netIdentity.connectionToClient;
        public bool isLocalPlayer => netIdentity.isLocalPlayer;
    }

    public class NetworkConnectionToClient
    {
        internal NetworkManager manager;
        public NetworkIdentity identity;

        public void Disconnect() => manager.Leave(this);
    }

    public static class NetworkClient
    {
        public static Action OnDisconnectedEvent;
    }

    public static class NetworkServer
    {
        public static NetworkConnectionToClient localConnection;

        // In one process a spawned object is already in every player's scene.
        public static void Spawn(GameObject obj) { }

        public static void Destroy(GameObject obj) => UnityEngine.Object.Destroy(obj);
    }

    public class NetworkManager : MonoBehaviour
    {
        public GameObject playerPrefab;
        readonly List<NetworkConnectionToClient> connections = new List<NetworkConnectionToClient>();

        public int numPlayers => connections.Count(c => c.identity != null);

        public virtual void OnStartServer() { }

        public void StartHost()
        {
            OnStartServer();
            Connect(NetworkServer.localConnection = new NetworkConnectionToClient { manager = this });
        }

        // A client connects and asks for its player.
        public NetworkConnectionToClient ConnectClient() => Connect(new NetworkConnectionToClient { manager = this });

        NetworkConnectionToClient Connect(NetworkConnectionToClient conn)
        {
            connections.Add(conn);
            OnServerAddPlayer(conn);
            return conn;
        }

        internal void Leave(NetworkConnectionToClient conn)
        {
            if (!connections.Remove(conn)) return;
            if (conn == NetworkServer.localConnection) NetworkClient.OnDisconnectedEvent?.Invoke();
            OnServerDisconnect(conn);
        }

        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            conn.identity = Instantiate(playerPrefab).GetComponent<NetworkIdentity>();
            conn.identity.connectionToClient = conn;
        }

        public virtual void OnServerDisconnect(NetworkConnectionToClient conn)
        {
            if (conn.identity != null) NetworkServer.Destroy(conn.identity.gameObject);
        }
    }
}
