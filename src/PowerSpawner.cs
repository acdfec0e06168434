/*
 * Server-side singleton that spawns a random power every one or two seconds somewhere in a square
 * around the origin. It tracks spawned powers in a synced list and ages unheld ones each frame.
 * Any power whose life has run out is removed from the list and network-destroyed.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class PowerSpawner : NetworkBehaviour
{
    /// <summary>
    /// Set in Awake. The Instance getter falls back to a scene search if it is called before that.
    /// </summary>
    private static PowerSpawner instance;
    [SerializeField]
    private GameObject birdPowerPrefab = null;

    [SerializeField]
    private GameObject teleportationPowerPrefab = null;

    /// <summary>
    /// Server changes to this list are synchronised to clients.
    /// </summary>
    [SerializeField]
    public readonly SyncList<GameObject> powersInventory = new SyncList<GameObject>();

    public static PowerSpawner Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<PowerSpawner>();
            }

            return instance;
        }
    }
    void Awake()
    {
        instance = this;
        // The integer overload excludes its maximum, so the delay is 1 or 2 seconds.
        timeToSpawn = Random.Range(1, 3);
    }

    [Command(requiresAuthority = false)]
    private void RandomSpawnPower()
    {
        if (!NetworkClient.active) { return; }

        // objects can only be placed when client is ready
        if (!NetworkClient.ready) { return; }

        // Integer ranges give x and z from -20 to 19, at 1.3 above the spawner's height.
        Vector3 position = new Vector3(Random.Range(-20, 20), transform.position.y + 1.3f, Random.Range(-20, 20));
        // Values 0 to 99: 0–24 give a teleportation power (25%), and the rest give a bird power.
        int chance = Random.Range(0, 100);
        GameObject powerObject = null;

        if (chance < 25)
        {
            powerObject = Instantiate(teleportationPowerPrefab, position, Quaternion.identity);
        }
        else if(chance >= 25)
        {
            powerObject = Instantiate(birdPowerPrefab, position, Quaternion.identity);
        }

        powersInventory.Add(powerObject);

        NetworkServer.Spawn(powerObject);
    }

    private float timer = 0;
    private float timeToSpawn;
    [ServerCallback]
    void Update()
    {
        if (!NetworkServer.active)
            return;
        timer += Time.deltaTime;
        if (timer > timeToSpawn)
        {
            timer = 0;
            RandomSpawnPower();
            timeToSpawn = Random.Range(1, 3);

        }

        // Loops over a copy, because RemoveFromListAndDelete removes entries from powersInventory
        // mid-loop, and changing the list being enumerated would throw.
        foreach (GameObject go in new List<GameObject>(powersInventory))
        {
            Power power = go.GetComponent<Power>();
            power.UpdateLife();
            if (power.remaining_life_time <= 0)
            {
                RemoveFromListAndDelete(power);
            }
        }
    }

    /// <summary>
    /// Drops the entry from the synced list first, then destroys the object on the server and all
    /// clients.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void RemoveFromListAndDelete(Power power)
    {
        powersInventory.Remove(power.gameObject);
        SrvDeletePower(power);
    }

    [Server]
    public void SrvDeletePower(Power power)
    {
        NetworkServer.Destroy(power.gameObject);
    }
}
