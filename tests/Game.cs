using System;
using System.IO;
using Mirror;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the example's scene with its own commands
static class Game
{
    // Hosted, and joined unless asked otherwise; seat 0 played
    public static Scene Start(bool join = true)
    {
        Scene scene = new Scene();
        scene.Do("host", "frames 2");
        if (join) scene.Do("join", "frames 2", "seat 0", "frames 1");
        return scene;
    }

    public static void Do(this Scene scene, params string[] lines)
    {
        foreach (string line in lines) scene.Run(line);
    }

    public static PlayerController Player(this Scene scene, int seat) => scene.Players()[seat];

    // Left clicks from seat 0, a frame each
    public static void Hit(this Scene scene, int times)
    {
        for (int i = 0; i < times; i++) scene.Do("click 0", "frames 1");
    }

    // Seat 1 is emptied, respawns, and is put back in front of seat 0
    public static void Score(this Scene scene)
    {
        scene.Hit(20);
        scene.Do("seat 1", "frames 1", "seat 0");
        scene.Player(1).transform.position = new Vector3(0, 0, 5);
        scene.Do("frames 1");
    }

    // A power placed as the spawner places one
    public static Power Drop(this Scene scene, GameObject prefab, Vector3 at)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab, at, Quaternion.identity);
        PowerSpawner.Instance.powersInventory.Add(go);
        NetworkServer.Spawn(go);
        return go.GetComponent<Power>();
    }

    // Powers dropped on seat 0's player and grabbed
    public static Power[] Grab(this Scene scene, params GameObject[] prefabs)
    {
        Power[] powers = Array.ConvertAll(prefabs, p => scene.Drop(p, scene.Player(0).transform.position + new Vector3(0, 1.3f, 0)));
        scene.Do("hold I", "frames 1", "release I");
        return powers;
    }

    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }
}
