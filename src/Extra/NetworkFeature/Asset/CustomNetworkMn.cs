/*
 * Network manager for two-player rooms. It turns away a third player, rebuilds the shared item set
 * when the first player joins, and zeroes scores when someone leaves.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class CustomNetworkMn : NetworkManager
{
    public GameObject itemPrefab;
    public List<Transform> posList = new List<Transform>();
    public List<GameObject> items = new List<GameObject>();


    public override void OnStartServer()
    {
        base.OnStartServer();
    }
    public override void OnServerAddPlayer(NetworkConnectionToClient conn)
    {
        // numPlayers counts players already added, so a value of 2 means this would be the third.
        if (numPlayers >= 2)
        {
            conn.Disconnect();  // Disconnect 3rd player
            return;
        }

        // first player connected clear after disconnect
        if (numPlayers == 0)
        {
            // Clear the items list and destroy the GameObjects
            foreach (var item in items)
            {
                // Items from an earlier session are destroyed on the server. Null entries are
                // skipped because those objects may already be gone.
                if (item != null)
                {
                    NetworkServer.Destroy(item);
                }
            }

            items.Clear();

            // Spawn the new list
            foreach (Transform pos in posList)
            {
                if (pos != null && itemPrefab != null)
                {
                    // One itemPrefab is spawned at each position in posList, using that
                    // transform's rotation.
                    GameObject obj = Instantiate(itemPrefab, pos.position, pos.rotation);
                    NetworkServer.Spawn(obj);

                    items.Add(obj);
                }
            }
        }
        base.OnServerAddPlayer(conn);
    }
    public override void OnServerDisconnect(NetworkConnectionToClient conn)
    {
        NetworkIdentity identity = conn.identity;
        if (identity != null)
        {
            HoleControllerOn player = identity.GetComponent<HoleControllerOn>();
            if (player != null)
            {
                Debug.Log("Update for disconnecting player: " + player.name);
                player.m_yourScore = 0;
                player.m_enemyScore = 0;
                player.TargetUpdateScore(0, 0);
            }

            // Every other player's enemy score is zeroed too, while their own score is kept.
            foreach (var otherIdentity in UnityEngine.Object.FindObjectsByType<NetworkIdentity>(FindObjectsSortMode.None))
            {
                if (otherIdentity != identity)
                {
                    HoleControllerOn other = otherIdentity.GetComponent<HoleControllerOn>();
                    if (other != null)
                    {
                        other.m_enemyScore = 0;
                        other.TargetUpdateScore(other.m_yourScore, 0);
                    }
                }
            }
        }
        // Runs after the reset so the leaving player's object can still be read above.
        base.OnServerDisconnect(conn);
    }
}
