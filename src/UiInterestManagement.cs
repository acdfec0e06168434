using Mirror;
using System.Collections.Generic;
using UnityEngine;

public class UiInterestManagement : InterestManagement
{

    // OnCheckObserver is an optimization that avoid too expensive rebuilds
    public override bool OnCheckObserver(NetworkIdentity identity, NetworkConnection newObserver)
    {
        return newObserver.identity.gameObject.activeSelf;
    }

    public override void OnRebuildObservers(NetworkIdentity identity, HashSet<NetworkConnection> newObservers, bool initialize)
    {
        foreach (NetworkConnectionToClient conn in NetworkServer.connections.Values)
        {
            if (conn != null && conn.isAuthenticated && conn.identity != null)
            {
                // If the UI is active and is for a specific client
                if (identity.gameObject.activeSelf && identity.connectionToClient != null && identity.gameObject.layer == LayerMask.NameToLayer("UI" ))
                {
                    // Normally RebuildObservers only deletes disconnected observers,
                    // So we need to forcefully disable to make it unseen
                    identity.gameObject.SetActive(false);
                }
                else
                {
                    newObservers.Add(conn);
                }
            }
        }
    }
}
