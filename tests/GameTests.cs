/*
 * Exercises the game scene through xunit facts. Each test sets a level config, advances frames
 * with scene.Run, fires or presses buttons, then checks UI text, tower state, player pose and
 * saved prefs. The constructor points PlayerPrefs at a fresh temp path and loads a new scene, and
 * Dispose deletes that file, so saved progress never passes from one test to the next. Level,
 * RunUntilPlayerActive and ClearLevel set up a level and advance to the moment the player may
 * fire; a config only takes effect if it is assigned before the first frame runs.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// One class: the engine's state is static, so the tests run one after another, each on a fresh scene.
public class GameTests : IDisposable
{
    /// <summary>
    /// GetTempFileName creates an empty file; only its unique name is kept, for the prefs.
    /// </summary>
    private readonly string prefs = Path.GetTempFileName();
    private Scene scene;

    public GameTests()
    {
        // Removing the empty file means each test starts with no prefs file at that path.
        File.Delete(prefs);
        PlayerPrefs.path = prefs;
        scene = Scene.Load();
    }

    /// <summary>
    /// File.Delete does not throw when the file is missing, so this also works for tests that never
    /// saved.
    /// </summary>
    public void Dispose() => File.Delete(prefs);

    // A known level, set before the first frame: a floor count a tower, and the wall prefab in the
    // ring's first slot (-1 for none); the last tower holds the chest.
    private static LevelConfig Level(params (int floors, int wall)[] towers) => new LevelConfig {
        level = 1,
        towerCount = towers.Length,
        towerAngle = towers.Select(_ => 30).ToArray(),
        towerConfig = towers.Select((t, i) => new TowerConfig {
            floorCount = t.floors, isChest = i == towers.Length - 1, stage = i + 1,
            circle1 = new CircleConfig { wallIndexes = new[] { t.wall, -1, -1, -1 } }
        }).ToArray()
    };

    // Runs frames until the player may fire: the tower is built, or the walk and the build are done.
    private void RunUntilPlayerActive()
    {
        // The 1000-frame cap (20 seconds of game time) makes a stuck game fail the later asserts
        // instead of hanging.
        for (int i = 0; i < 1000 && !scene.player.IsActive(); i++) scene.Run(0.02f);
    }

    /// <summary>
    /// Reads scene.tower at each call, so after a stage passes it counts the floors of the tower
    /// now in play.
    /// </summary>
    private int Floors => Scene.Find<Floor>(scene.tower.transform).Count();
    /// <summary>
    /// Throws FormatException if the label does not hold an integer.
    /// </summary>
    private int Score => int.Parse(scene.ui.inScore.text);

    // Two one-floor towers without walls, played to the level's end.
    private void ClearLevel()
    {
        // The first tower needs 2 hits (1 floor plus 1), taken by half a second of fire; the chest
        // needs 21 (1 plus 20), hence three seconds of fire, and 0.2 seconds more lets the pass
        // screen appear.
        PlayerData.GetInstance().config = Level((1, -1), (1, -1));
        RunUntilPlayerActive();
        scene.Fire(0.5f);
        RunUntilPlayerActive();
        scene.Fire(3);
        scene.Run(0.2f);
    }

    [Fact]
    public void StartLevel()
    {
        // With no config set, the level comes from PlayerData; one frame builds only the first
        // floor, and the rest follow floor by floor.
        scene.Run(0.02f);
        Assert.Equal(1, Floors);
        RunUntilPlayerActive();

        Assert.Equal(("Level 1", "0", "0"), (scene.ui.inLevel.text, scene.ui.inGemCount.text, scene.ui.inScore.text));
        TowerConfig first = PlayerData.GetInstance().config.towerConfig[0];
        Assert.Equal(first.floorCount, Floors);
        // The board label shows the hits still needed, here the floor count plus one.
        Assert.Equal((first.floorCount + 1).ToString(), scene.board.textMeshes[0].text);
        // The player stands 0.1 above its shoot position and faces the tower point raised by the
        // same 0.1.
        Vector3 standAt = scene.board.shootPositions[0] + Vector3.up * 0.1f;
        Assert.True(Vector3.Distance(standAt, scene.player.transform.position) < 1e-4f);
        Vector3 toTower = (scene.board.towerPositions[0] + Vector3.up * 0.1f - standAt).normalized;
        Assert.True(Vector3.Distance(toTower, scene.player.transform.forward) < 1e-4f);
    }

    [Fact]
    public void Shoot()
    {
        PlayerData.GetInstance().config = Level((5, -1), (5, -1));
        scene.Run(0.02f);
        scene.Fire(0.1f);
        RunUntilPlayerActive();
        // Fire before the player is active lands nothing: the score stays 0 and 5 floors still
        // need 6 hits.
        Assert.Equal((0, 6), (Score, scene.tower.hitNeed));
        float gemHeight = scene.board.gems[0].transform.position.y;

        scene.Fire(0.3f);
        scene.Run(0.3f);
        // Three tenths of a second of fire gives 3 or 4 hits, depending on how the frames fall.
        int hits = 6 - scene.tower.hitNeed;
        Assert.InRange(hits, 3, 4);
        // Each hit takes one floor and adds one point; with 3 hits the score is 3 and 2 floors
        // remain.
        Assert.Equal((hits, 5 - hits), (Score, Floors));
        Assert.Equal(scene.tower.hitNeed.ToString(), scene.board.textMeshes[0].text);
        // The gem sinks 0.14 per hit, compared to three decimals.
        Assert.Equal(gemHeight - 0.14f * hits, scene.board.gems[0].transform.position.y, 3);
        Assert.True(scene.sound.isPlaying);
    }

    [Fact]
    public void PassStage()
    {
        PlayerData.GetInstance().config = Level((2, -1), (3, -1));
        RunUntilPlayerActive();
        scene.Fire(0.5f);
        // The stage pass gives one gem, shown and saved under "gems" straight away, and the player
        // stays inactive during the walk.
        Assert.Equal(("1", 1), (scene.ui.inGemCount.text, PlayerPrefs.GetInt("gems")));
        Assert.False(scene.player.IsActive());

        RunUntilPlayerActive();
        Vector3 standAt = scene.board.shootPositions[1] + Vector3.up * 0.1f;
        Assert.True(Vector3.Distance(standAt, scene.player.transform.position) < 1e-3f);
        Vector3 toTower = (scene.board.towerPositions[1] + Vector3.up * 0.1f - standAt).normalized;
        Assert.True(Vector3.Distance(toTower, scene.player.transform.forward) < 1e-3f);
        // The chest tower's 3 floors plus 20 make 23 hits needed.
        Assert.Equal((3, 23), (Floors, scene.tower.hitNeed));
    }

    [Fact]
    public void PassLevel()
    {
        ClearLevel();
        // Two floors taken give a score of 2, which becomes the best.
        Assert.Equal(("Level 1 Pass", "2", "Best:2"), (scene.ui.nextLevel.text, scene.ui.nextScore.text, scene.ui.nextBest.text));
        Assert.Equal(2, PlayerData.GetInstance().level);
        // The total is the stage gem plus 5 to 8 more at the level's end.
        Assert.InRange(PlayerData.GetInstance().gems, 1 + 5, 1 + 8);

        Assert.True(scene.Press("next"));
        scene.ui.nextNext.onClick.Invoke(); // a second click finds no callback left
        RunUntilPlayerActive();
        Assert.Equal("Level 2", scene.ui.inLevel.text);
        Assert.Equal(PlayerData.GetInstance().config.towerConfig[0].floorCount, Floors);
    }

    [Fact]
    public void HitAWall()
    {
        // A single 40-floor chest tower with wall prefab 0 in the ring.
        PlayerData.GetInstance().config = Level((40, 0));
        RunUntilPlayerActive();
        scene.Fire(3); // the ring turns its wall into the line of fire
        scene.Run(1.2f);
        int score = int.Parse(scene.ui.outScore.text);
        Assert.True(score > 0);
        // Dying saves the best score and resets the in-game score to 0.
        Assert.Equal(($"Best:{score}", score, "0"), (scene.ui.outBestScore.text, PlayerPrefs.GetInt("bestScore"), scene.ui.inScore.text));

        // A second wall hit while dying only removes the bullet.
        GameObject bullet = Object.Instantiate(scene.player.bullet, Scene.Find<Wall>(scene.tower.transform).First().transform.position, Quaternion.identity);
        scene.Run(1.2f);
        // Unity's bool conversion is false once the object has been destroyed.
        Assert.False(bullet);
        Assert.Equal(score.ToString(), scene.ui.outScore.text);

        Assert.True(scene.Press("restart"));
        scene.ui.outRestart.onClick.Invoke(); // a second click finds no callback left
        RunUntilPlayerActive();
        // Restart replays the same level: 40 floors and 40 + 20 = 60 hits needed.
        Assert.Equal((0, 40, 60), (Score, Floors, scene.tower.hitNeed));
        Assert.False(scene.ui.outCanvas.activeSelf);
    }

    [Fact]
    public void NearMiss()
    {
        PlayerData.GetInstance().config = Level((40, 1));
        RunUntilPlayerActive();
        Transform near = Scene.Find<NearWall>(scene.tower.transform).Single().transform;
        // Waits up to 500 frames for the near wall to swing roughly in front (|x| < 0.1, z < 1).
        for (int i = 0; i < 500 && !(Math.Abs(near.position.x) < 0.1f && near.position.z < 1); i++) scene.Run(0.02f);

        scene.Fire(0);
        scene.Run(0.2f);
        Assert.Equal(11, Score); // 10 for the near miss, then 1 for the floor the bullet takes
        Assert.Contains("Near Miss 10", scene.Screen());
    }

    [Fact]
    public void Thunder()
    {
        // The first tower is tall enough that four seconds of fire fill the energy bar; the chest
        // carries a wall.
        PlayerData.GetInstance().config = Level((30, -1), (10, 0));
        RunUntilPlayerActive();
        scene.Fire(4); // clears the first tower and fills the energy bar
        RunUntilPlayerActive();
        Transform icon = scene.ui.inThunder.transform.GetChild(0);
        float scale = icon.localScale.x;
        for (int i = 0; i < 500 && !scene.WallAhead(); i++) scene.Run(0.02f);
        // The thunder icon's scale has changed by the time a wall is ahead.
        Assert.NotEqual(scale, icon.localScale.x);
        int score = Score;

        Assert.True(scene.Press("thunder"));
        scene.Run(0.4f);
        Assert.Empty(Scene.Find<Wall>(scene.tower.transform));
        // Thunder clears the wall and takes five floors: 10 to 5 floors, 30 to 25 hits needed,
        // score up by 5; label 1 belongs to the second tower.
        Assert.Equal((5, 25, "25", score + 5), (Floors, scene.tower.hitNeed, scene.board.textMeshes[1].text, Score));
        Assert.False(scene.ui.inThunder.activeSelf);
    }

    [Fact]
    public void ProgressOutlivesTheRun()
    {
        ClearLevel();
        int gems = PlayerData.GetInstance().gems;

        // A new scene on the same prefs path reloads the saved level, gems and best score.
        scene = Scene.Load();
        scene.Run(0.02f);
        Assert.Equal(("Level 2", gems.ToString(), 2), (scene.ui.inLevel.text, scene.ui.inGemCount.text, PlayerData.GetInstance().bestScore));
    }

    [Fact]
    public void SceneryMoves()
    {
        Vector3 camera = scene.sceneryCamera.transform.position, clouds = scene.clouds.transform.position, sun = scene.sun.transform.forward;
        var light = scene.fireLight.GetComponent<Light>();
        // Fifty frames of 0.02 seconds make one second of game time.
        float[] flicker = Enumerable.Range(0, 50).Select(_ => { scene.Run(0.02f); return light.intensity; }).ToArray();

        var drift = new Vector3(scene.sceneryCamera.cameraMoveSpeed_x, scene.sceneryCamera.cameraMoveSpeed_y, scene.sceneryCamera.cameraMoveSpeed_z);
        // After one second the camera and clouds have moved by exactly one second of their speeds.
        Assert.True(Vector3.Distance(camera + drift, scene.sceneryCamera.transform.position) < 1e-3f);
        var wind = new Vector3(scene.clouds.cloudsMoveSpeed_x, 0, scene.clouds.cloudsMoveSpeed_z);
        Assert.True(Vector3.Distance(clouds + wind, scene.clouds.transform.position) < 1e-3f);
        Assert.InRange(Vector3.Distance(sun, scene.sun.transform.forward), 0.05f, 0.15f);
        Assert.All(flicker, f => Assert.InRange(f, scene.fireLight.minIntensity, scene.fireLight.maxIntensity));
        // More than 10 distinct values show the flicker changes from frame to frame.
        Assert.True(flicker.Distinct().Count() > 10);
    }

    [Fact]
    public void RandomLevelsKeepTheirRules()
    {
        // These levels lie on both sides of 9, the first level where three-tower levels appear.
        foreach (int level in new[] { 1, 8, 9, 26 }) {
            int[] counts = Enumerable.Range(0, 100).Select(_ => {
                LevelConfig config = scene.board.GenerateRandomLevelData(level);
                Assert.All(config.towerConfig, t => {
                    Assert.Equal(t == config.towerConfig.Last(), t.isChest);
                    Assert.InRange(t.floorCount, 30, 59);
                    Assert.Contains(t.circle1.wallIndexes, w => w >= 0);
                });
                return config.towerCount;
            }).Distinct().OrderBy(c => c).ToArray();
            // A hundred draws are enough to see both tower counts.
            Assert.Equal(level < 9 ? new[] { 2 } : new[] { 2, 3 }, counts);
        }
    }

    [Fact]
    public void TowerHits()
    {
        PlayerData.GetInstance().config = Level((1, -1));
        RunUntilPlayerActive();
        Assert.Equal(21, scene.tower.hitNeed); // a chest tower needs its floors plus 20
        scene.Fire(0);
        // Zero-length fire still lands a bullet, which takes the only floor: 21 to 20 hits needed,
        // score 1.
        scene.Run(0.4f);

        // Thunder on a tower with no floors left takes five of the hits still needed.
        Vector3 at = scene.tower.transform.position;
        Object.Instantiate(scene.player.thunder, at, Quaternion.identity);
        scene.Run(0.02f);
        Assert.Equal((0, 15, "15"), (Floors, scene.tower.hitNeed, scene.board.textMeshes[0].text));

        // Hits after the stage passed don't count.
        for (int i = 0; i < 3; i++) {
            // Three more thunders take 15 down to 0 and stop there, and the stray bullet adds no
            // point.
            Object.Instantiate(scene.player.thunder, at, Quaternion.identity);
            scene.Run(0.02f);
        }
        Object.Instantiate(scene.player.bullet, at, Quaternion.identity);
        scene.Run(0.02f);
        Assert.Equal((0, 1), (scene.tower.hitNeed, Score));
        Assert.True(scene.ui.nextCanvas.activeSelf);
    }
}
