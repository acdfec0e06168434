/*
 * Extends Mirror's network manager to run a match. Each player added on the server gets a numbered
 * name and a random colour, joins a list, and the game is unpaused. Every frame, the list drops
 * destroyed players and copies up to two player transforms into a fixed two-slot list, which is
 * handed to every player as opponent positions. The first player found at the winning score
 * without a win flag is marked winner. Every player then gets a win or lose popup, and the game
 * pauses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;


public class GameNetworkManager : NetworkManager
{
    [SerializeField]
    private GameObject powerSpawnerGo = null;

    [SerializeField]
    List<PlayerController> players = new List<PlayerController>();
    List<Transform> playersTransforms = new List<Transform>();

    public static int p1_score = 0;
    public static int p2_score = 0;

    const int MAX_SCORE = 2;

    private bool aPlayerWin = false;
    public override void OnClientConnect(NetworkConnection conn)
    {
        base.OnClientConnect(conn);
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        base.OnClientDisconnect(conn);
        Debug.Log("Client disconnected");
    }

    public override void OnServerAddPlayer(NetworkConnection conn)
    {
        base.OnServerAddPlayer(conn);

        PlayerController player = conn.identity.GetComponent<PlayerController>();
        // Once the base call has added this connection's player, numPlayers already counts it, so
        // the first player is named "Player 1".
        player.SetDisplayName($"Player {numPlayers}");
        player.SetDisplayColor(new Color(
            UnityEngine.Random.value,
            UnityEngine.Random.value,
            UnityEngine.Random.value
            ));
        players.Add(player);
        
        if (NetworkServer.active) {
            players[0].UnPauseGame();
        }
    }

    public override void Awake()
    {
        base.Awake();
        // Two null placeholders fix the list length at two. This lets Update assign by index, and
        // means only the first two players are tracked as transforms.
        playersTransforms.Add(null);
        playersTransforms.Add(null);

    }


    public override void OnServerSceneChanged(string sceneName)
    {
        GameObject obj = Instantiate(powerSpawnerGo, powerSpawnerGo.transform.position, Quaternion.identity);
        NetworkServer.Spawn(obj);
    }
    // Update is called once per frame
    void Update()
    {
        // Destroyed Unity objects compare equal to null, so this keeps the indices used below
        // aligned with live players.
        players.RemoveAll(player => player == null);
        for (int i = 0; i < players.Count && i < playersTransforms.Count; i++)
        {
            if (players[i] != null) 
                playersTransforms[i] = players[i].transform;
        }

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] != null && NetworkServer.active)
                players[i].SetOpponentsTransform(playersTransforms);
        }

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] != null)
            {
                // Checking the first winner flag stops a player who is already marked winner from
                // re-triggering the popups on later frames.
                if (players[i].score == MAX_SCORE && !players[i].isWinner[0])
                {
                    SetWinner(players[i]);
                    aPlayerWin = true;
                    break;
                }
            }
        }

        if (aPlayerWin)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].isWinner[0] && NetworkServer.active)
                {
                    players[i].SrvShowPopup("You win!");
                }
                if (!players[i].isWinner[0] && NetworkServer.active)
                {
                    players[i].SrvShowPopup("You lose!");
                }
            }
            if (NetworkServer.active)
            {
                players[0].PauseGame();
            }
            aPlayerWin = false;
        }

    }

    public override void OnStopHost()
    {
        base.OnStopHost();
    }

    public override void OnStartHost()
    {
        base.OnStartHost();
    }

    // called on server only
    public void SetWinner(PlayerController player)
    {
        player.isWinner[0] = true;
    }
}
