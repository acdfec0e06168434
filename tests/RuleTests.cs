/*
 * Checks the edge cases the job tests rest on: a join with no host, bad script commands, a wall
 * between players, the three-slot grab limit, and expiry only for powers left lying. Each test
 * builds its own Scene or Game.Start session and asserts on network, HUD and spawner state.
 */
using System;
using Mirror;
using UnityEngine;
using Xunit;

// The rules, branches and error paths that the jobs rest on
public class RuleTests
{
    [Fact]
    public void JoinWithoutHostDisconnects()
    {
        Scene scene = new Scene();
        // With nothing hosting, join prints a disconnect within a frame and leaves no client and
        // no player.
        Assert.Contains("Client disconnected", Game.Output(() => scene.Do("join", "frames 1")));
        Assert.False(NetworkClient.active);
        Assert.Empty(scene.Players());
    }

    [Fact]
    public void UnknownCommandOrWrongArgumentsPrintOneLineEachAndGoOn()
    {
        Scene scene = new Scene();
        // An unknown command, a non-number frame count, an out-of-range seat and a move with no
        // player each print exactly one line, and the run goes on so host still works.
        string output = Game.Output(() => scene.Do("fly", "frames x", "seat 3", "move 0 1"));
        Assert.Equal(4, output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
        scene.Do("host");
        Assert.True(NetworkServer.active);
    }

    [Fact]
    public void WallBetweenHidesMarkerAndBlocksHit()
    {
        Scene scene = Game.Start();
        PlayerController player = scene.Player(0), opponent = scene.Player(1);
        player.transform.position = new Vector3(3, 0, 0);
        player.transform.forward = new Vector3(1, 0, 0);
        opponent.transform.position = new Vector3(9, 0, 0);
        scene.Do("frames 1");
        // The light reaches the opponent from x 3 to x 9, yet the wall between them hides the
        // marker and the hit leaves life at 1.
        Assert.True(player.flashLightObject.GetComponent<FlashLight>().ReachOpponent(player.netIdentity));
        scene.Hit(1);
        Assert.False(player.cubeUI.activeSelf);
        Assert.Equal(1, opponent.lifeValueToPass);
    }

    [Fact]
    public void AtMostThreePowersAreGrabbed()
    {
        Scene scene = Game.Start(join: false);
        // The fourth grab is refused; the ghost lands in slot 1, so slots fill in grab order.
        Power[] powers = scene.Grab(scene.birdPower, scene.ghostPower, scene.birdPower, scene.birdPower);
        Assert.Equal(3, scene.Player(0).powerSyncList.Count);
        Assert.False(powers[3].isGrabbed);
        Assert.Equal("Ghost", scene.huds[0].powerSlots[1].GetComponentInChildren<Label>().GetComponent<TMPro.TMP_Text>().text);
    }

    [Fact]
    public void GrabbedPowerOutlivesOneThatExpires()
    {
        Scene scene = Game.Start(join: false);
        Power grabbed = scene.Grab(scene.birdPower)[0];
        Power lying = scene.Drop(scene.birdPower, new Vector3(15, 1.3f, 15));
        // After 510 frames the lying power has expired and left the inventory, while the grabbed
        // one is kept.
        scene.Do("frames 510");
        Assert.True(lying == null);
        Assert.DoesNotContain(lying.gameObject, PowerSpawner.Instance.powersInventory);
        Assert.True(grabbed != null);
        Assert.Contains(grabbed.gameObject, PowerSpawner.Instance.powersInventory);
    }
}
