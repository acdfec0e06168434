using Mirror;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SpawnTests
{
    [Fact]
    public void HostedSpawnerHasSpawnedAPowerAfterThreeSeconds()
    {
        Scene scene = new Scene();
        scene.Run("host");
        scene.Frames(150);
        Assert.NotEmpty(PowerSpawner.Instance.powersInventory);
    }
}
