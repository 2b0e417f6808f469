// Tests of the game's jobs, through the example's scene and commands on the stand-in engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private PlayerController Player => Program.Player;
    /// <summary>
    /// The heading the test believes the player has; it starts as the zero vector, so Steer's first
    /// tap sets it to forward.
    /// </summary>
    private Vector3 direction;

    // A fresh scene as the game loads one, with no saved settings and a repeatable path.
    public GameTests()
    {
        // Static engine and game state outlive each test, so saved settings are wiped and the seed
        // reset before the scene is built or restarted.
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(1);
        // The first test builds the scene; later ones, finding GameManager.Instance set, restart
        // instead.
        if (GameManager.Instance == null) Program.Start(); else Program.Run("restart");
    }

    private static List<T> Active<T>() where T : Component =>
        Host.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null).ToList();

    /// <summary>
    /// Path blocks rest at height 3; exact comparison means a block that has begun to fall no
    /// longer counts.
    /// </summary>
    private static bool HasBlock(float x, float z) => Active<Block>().Any(b => b.transform.position == new Vector3(x, 3, z));

    // How far along the path a place is: each block is one step left or forward of the one before.
    private static float Step(GameObject g) => g.transform.position.z - g.transform.position.x;

    // Plays until done or the time is up, tapping at each turn of the path; answers the taps.
    private int Steer(Func<bool> done, float seconds)
    {
        int taps = 0;
        // The loop counts frames, and a tap also uses one, because Run advances a frame after
        // clicking.
        for (int frame = (int)MathF.Round(seconds / Time.deltaTime); frame > 0 && !done(); frame--)
        {
            var p = Player.transform.position;
            float x = MathF.Round(p.x), z = MathF.Round(p.z);
            // The next turn is read from the blocks: left if a block sits one cell left of the
            // player's rounded cell, else forward.
            var next = HasBlock(x - 1, z) ? Vector3.left : Vector3.forward;
            // How far the player is past the centre of its cell along the current heading,
            // negative before it.
            float past = direction == Vector3.left ? x - p.x : p.z - z;
            // Taps once the player is within half a frame's travel of the centre: at speed 5 and a
            // 0.02 s delta, from 0.05 before it.
            if (next != direction && past >= -Player.Speed * Time.deltaTime / 2)
            {
                direction = direction == Vector3.forward ? Vector3.left : Vector3.forward;
                taps++;
                Program.Run("tap");
            }
            else Host.Frame();
        }
        return taps;
    }

    [Fact]
    public void StartScreenShowsInstructionsMusicAndAPathOfFiftyBlocks()
    {
        Assert.StartsWith("tap to start | music on |", Program.Screen());
        // The active block count depends on Block.speedUpSpawned: 51 when it is zero, five more
        // for each.
        Assert.Equal(51 + 5 * Block.speedUpSpawned, Active<Block>().Count);
        var start = Player.transform.position;
        Program.Run("wait 1");
        Assert.Equal(start, Player.transform.position);
    }

    [Fact]
    public void FirstTapStartsTheGameForwardAndEachTapTurns()
    {
        Assert.StartsWith("score 1 |", Program.Run("tap"));
        Program.Run("wait 0.1");
        var p = Player.transform.position;
        Assert.True(p.x == 0 && p.z > 0.5f);
        Assert.StartsWith("score 2 |", Program.Run("tap"));
        Program.Run("wait 0.1");
        Assert.True(Player.transform.position.x < -0.5f && Player.transform.position.z == p.z);
    }

    [Fact]
    public void PlayerRunsAtItsSpeedAndTheScoreTextFollowsTheScore()
    {
        Program.Run("tap");
        Player.score = 7;
        var z = Player.transform.position.z;
        Program.Run("wait 1");
        // One second of running moves z by 5, the starting speed, checked to three decimals.
        Assert.Equal(z + 5, Player.transform.position.z, 3);
        Assert.StartsWith("score 7 |", Program.Screen());
    }

    [Fact]
    public void LeftBlockDropsFallsGoesAndIsReusedAtTheFarEnd()
    {
        var start = Active<Block>().Single(b => b.transform.position == new Vector3(0, 3, 0)).gameObject;
        var path = Active<Block>().Count;
        Program.Run("tap");
        // Times add up from the tap: in place at 0.6 s, dropping by 0.8 s, still active at 1.6 s,
        // and by 1.8 s back at height 3 past step 50 with an unchanged count, so it was moved, not
        // replaced.
        Program.Run("wait 0.6");
        Assert.Equal(3, start.transform.position.y);
        Program.Run("wait 0.2");
        Assert.True(start.transform.position.y < 3);
        Program.Run("wait 0.8");
        Assert.True(start.activeSelf);
        Program.Run("wait 0.2");
        Assert.True(start.transform.position.y == 3 && Step(start) > 50);
        Assert.Equal(path, Active<Block>().Count);
    }

    [Fact]
    public void GemAddsThreePointsAndLeavesAReusedSparkle()
    {
        var gem = Active<GemPickup>().MinBy(g => Step(g.gameObject));
        // Each Steer tap scores one point, so the gem's three points come on top of the taps.
        Assert.Equal(Steer(() => !gem.gameObject.activeSelf, 20) + 3, Player.score);
        var sparkle = Active<SparcleTimeout>().Single();
        Assert.Equal(gem.transform.position, sparkle.transform.position);
        Steer(() => false, 0.98f);
        Assert.True(sparkle.gameObject.activeSelf);
        Steer(() => false, 0.02f);
        Assert.False(sparkle.gameObject.activeSelf);
        int score = Player.score;
        Steer(() => Player.score >= score + 3, 20);
        Assert.Same(sparkle, Active<SparcleTimeout>().Single());
    }

    [Fact]
    public void SpeedUpsRaiseTheSpeedShowTheTrailAndAText()
    {
        var straight = Enumerable.Range(1, 5);
        foreach (var p in Active<SpeedUp>().Select(s => s.transform.position))
            Assert.True(straight.All(k => HasBlock(p.x - k, p.z)) || straight.All(k => HasBlock(p.x, p.z + k)));
        Steer(() => Player.Speed != 5, 30);
        var screen = Program.Screen();
        Assert.Contains("speed 8 | trail on", screen);
        Assert.Contains(new[] { "Faster!", "Speed up!", "Extra speed!", "Higher velocity!" }, text => screen.Contains(text + " |"));
        // The message lasts between 1.46 and 1.5 seconds after the first speed-up.
        Steer(() => false, 1.46f);
        Assert.Contains("!", Program.Screen());
        Steer(() => false, 0.04f);
        Assert.DoesNotContain("!", Program.Screen());
        var speeds = new List<float>();
        Steer(() => { speeds.Add(Player.Speed); return Player.Speed == 18; }, 60);
        // Distinct keeps first-seen order, so this also checks that the speeds rise in that order.
        Assert.Equal(new float[] { 8, 10, 12, 15, 18 }, speeds.Distinct());
    }

    [Fact]
    public void FallShowsTheGameOverPanelHalfASecondLaterAndSavesTheBest()
    {
        Program.Run("tap");
        // Waits in small steps until the camera is unparented, the first sign of the fall seen
        // here.
        while (Camera.main.transform.parent != null)
            Program.Run("wait 0.02");
        var eye = Camera.main.transform.position;
        Assert.DoesNotContain("game over", Program.Run("wait 0.48"));
        // Game over shows 0.5 s after that point, and the saved best equals this run's score.
        Assert.Contains($"game over: score {Player.score}, best {Player.score} |", Program.Run("wait 0.02"));
        Assert.Equal(Player.score, PlayerPrefs.GetInt("Highscore"));
        Assert.Equal(eye, Camera.main.transform.position);
    }

    [Fact]
    public void CancelEndsAGameInPlayAndQuitsFromTheOtherScreens()
    {
        int quits = 0;
        Application.quitting += () => quits++;
        // The first cancel, on the start screen, quits; a cancel in play ends the game without
        // quitting; one on the game-over screen quits again.
        Program.Run("cancel");
        Program.Run("tap");
        Assert.Contains("game over: score 1", Program.Run("cancel"));
        Assert.Equal(1, quits);
        Program.Run("cancel");
        Assert.Equal(2, quits);
    }

    [Fact]
    public void RestartLoadsANewPathAndKeepsTheBestScore()
    {
        Program.Run("tap");
        Program.Run("wait 2");
        var best = Player.highScore;
        var oldPath = Active<Block>();
        Assert.StartsWith("tap to start | music on |", Program.Run("restart"));
        Assert.Equal(0, Player.score);
        Assert.Equal(best, Player.highScore);
        Assert.Empty(Active<Block>().Intersect(oldPath));
    }

    [Fact]
    public void MusicToggleIsSavedAndHoldsAfterARestart()
    {
        Assert.Contains("music off", Program.Run("music"));
        Assert.Equal(0, PlayerPrefs.GetInt(Tags.MusicOn));
        Assert.Contains("music off", Program.Run("restart"));
        Assert.Contains("music on", Program.Run("music"));
        Assert.Equal(1, PlayerPrefs.GetInt(Tags.MusicOn));
    }

    [Fact]
    public void BlockColourBlendsToAPaletteColourEveryEightSecondsUntilGameOver()
    {
        var palette = Program.Palette;
        // Steer keeps the player alive so the colour timer runs on; times are cumulative: 4.9,
        // 8.1, 12.9 and 14.1 s.
        Steer(() => false, 4.9f);
        Assert.Equal(palette[0], Program.BlockMaterial.color);
        Steer(() => false, 3.2f);
        var first = Program.BlockMaterial.color;
        Assert.Contains(first, palette.Skip(1));
        Steer(() => false, 4.8f);
        Assert.Equal(first, Program.BlockMaterial.color);
        Steer(() => false, 1.2f);
        var blended = Program.BlockMaterial.color;
        Assert.DoesNotContain(blended, palette);
        Program.Run("cancel");
        Program.Run("wait 3");
        Assert.Equal(blended, Program.BlockMaterial.color);
    }

    [Fact]
    public void TapsInTheTopTenthAndAfterTheFallChangeNothing()
    {
        // 1728 is 0.9 of 1920, the first height of the top tenth, so only 1727 starts the game.
        Assert.StartsWith("tap to start", Program.Run("tap 1728"));
        Assert.StartsWith("score 1 |", Program.Run("tap 1727"));
        // Without steering the player falls within two seconds, after which taps change neither
        // score nor position.
        Program.Run("wait 2");
        var x = Player.transform.position.x;
        Assert.StartsWith($"score {Player.score} |", Program.Run("tap"));
        Assert.Equal(x, Player.transform.position.x);
    }

    [Fact]
    public void TheSixthSpeedUpOfARunIsNeverShown()
    {
        Block.speedUpSpawned = 5;
        var shown = Active<SpeedUp>().Count;
        for (int i = 0; i < 200; i++)
            Program.Manager.Spawn();
        Assert.Equal(shown, Active<SpeedUp>().Count);
    }

    [Fact]
    public void PoolHandsBackTheFirstInactiveObjectOrNull()
    {
        var pool = new ObjectPool();
        Assert.Null(pool.GetAvailable());
        var objects = new[] { new GameObject("a"), new GameObject("b"), new GameObject("c") };
        Array.ForEach(objects, pool.Add);
        Assert.Null(pool.GetAvailable());
        objects[1].SetActive(false);
        objects[2].SetActive(false);
        // The first inactive object in adding order is returned, so b comes before c.
        Assert.Same(objects[1], pool.GetAvailable());
    }
}
