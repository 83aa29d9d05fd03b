using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

// One class: the engine's state is static, so the tests run one after another, each on a fresh scene.
public class GameTests : IDisposable
{
    private readonly string prefs = Path.GetTempFileName();
    private readonly Scene scene;

    public GameTests()
    {
        File.Delete(prefs);
        PlayerPrefs.path = prefs;
        scene = Scene.Load();
    }

    public void Dispose() => File.Delete(prefs);

    // Runs frames until the player may fire again: the tower is built, or the walk and build are done.
    private void RunUntilPlayerActive()
    {
        for (int i = 0; i < 1000 && !scene.player.IsActive(); i++) scene.Run(0.02f);
    }

    [Fact]
    public void StartLevel()
    {
        scene.Run(0.02f);
        Assert.Single(Scene.Find<Floor>(scene.tower.transform));
        RunUntilPlayerActive();

        Assert.Equal(("Level 1", "0", "0"), (scene.ui.inLevel.text, scene.ui.inGemCount.text, scene.ui.inScore.text));

        TowerConfig first = PlayerData.GetInstance().config.towerConfig[0];
        Assert.Equal(first.floorCount, Scene.Find<Floor>(scene.tower.transform).Count());
        Vector3 standAt = scene.board.shootPositions[0] + Vector3.up * 0.1f;
        Assert.True(Vector3.Distance(standAt, scene.player.transform.position) < 1e-4f);
        Vector3 toTower = (scene.board.towerPositions[0] + Vector3.up * 0.1f - standAt).normalized;
        Assert.True(Vector3.Distance(toTower, scene.player.transform.forward) < 1e-4f);
    }
}
