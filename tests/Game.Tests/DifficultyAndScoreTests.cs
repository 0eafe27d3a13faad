/*
 * Tests difficulty steps, split-part scoring, a rocket's climb, a split explosion's fade and
 * rising balloons in a started game. Every test calls StartGame first. Several tests raise
 * EventManager events directly, such as score changes and part hits, so that a rule is checked
 * apart from input. Others run EngineHost frames and watch GameManager state and scene objects.
 * The private helpers build those events and count balloons.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class DifficultyAndScoreTests : GameTest
{
    [Fact]
    public void DifficultyFollowsTheScoreButNotBelowTheMinimum()
    {
        StartGame();
        Do("click PlayButton");
        var changes = new List<DifficultyKind>();
        EventManager.DifficultyChanged.AttachHandler((sender, e) => changes.Add(e.New.DifficultyKind));

        foreach (var score in new[] { 10, 49, 50, 120, 199, 200, 499, 500, 900, 0 })
        {
            SetScore(score);
        }
        // 10 and 49 stay at the starting kind and raise nothing, and 50 moves to Medium. 120 and
        // 199 stay in Medium, 200 gives Hard, 499 stays, 500 gives Impossible, 900 stays and 0
        // returns to Normal, so ten scores give four changes.
        Assert.Equal(new[] { DifficultyKind.Medium, DifficultyKind.Hard, DifficultyKind.Impossible, DifficultyKind.Normal }, changes);

        changes.Clear();
        // With Hard as the floor, 10 lifts Normal to Hard, and 60 (Medium by score) stays Hard and
        // raises nothing. 500 gives Impossible, and 0 falls back only as far as Hard.
        GameManager.Instance.MinDifficultyKind = DifficultyKind.Hard;
        foreach (var score in new[] { 10, 60, 500, 0 })
        {
            SetScore(score);
        }
        Assert.Equal(new[] { DifficultyKind.Hard, DifficultyKind.Impossible, DifficultyKind.Hard }, changes);
        Assert.Equal(DifficultyKind.Hard, GameManager.Instance.CurrentDifficulty.DifficultyKind);
        NoExceptions();
    }

    [Fact]
    public void AHitScoresItsAreaPointsTimesThePreviousHitsMultiplier()
    {
        StartGame();
        Do("click PlayButton");
        // Heights in world units: none below 1 (1 point, then 2 and 3 in steps of 1.5 from -3.5), low 1..4.5, high 4.5 up.
        var hits = new[]
        {
            new { Y = -5f, Points = 1, Multiplier = "x1" },
            new { Y = -3.4f, Points = 1, Multiplier = "x1" },
            new { Y = -1.9f, Points = 2, Multiplier = "x1" },
            new { Y = 1f, Points = 5, Multiplier = "x2" },
            new { Y = 6f, Points = 10 * 2, Multiplier = "x3" },
            new { Y = 4.5f, Points = 10 * 3, Multiplier = "x3" },
            new { Y = 0.9f, Points = 3 * 3, Multiplier = "x1" },
            new { Y = 4.4f, Points = 5 * 1, Multiplier = "x2" },
        };
        var expected = 0;
        // The total and the shown multiplier are checked after every hit. For example, the hit at
        // 6 scores the high area's 10 times x2, from the hit at 1, and then sets x3, so the hit at
        // 4.5 scores 30.
        foreach (var hit in hits)
        {
            PartHit(hit.Y, true);
            expected += hit.Points;
            Assert.Equal(expected, ScoreManager.Instance.Score);
            Assert.Equal(hit.Multiplier, TextOf("MultiplierText"));
        }

        // A part that faded on its own scores nothing.
        PartHit(6f, false);
        Assert.Equal(expected, ScoreManager.Instance.Score);
        NoExceptions();
    }

    [Fact]
    public void ARocketLeftAloneClimbsItsPathAndEndsTheRunAtTheTop()
    {
        StartGame();
        Do("click PlayButton");
        RocketController rocket = null;
        // Waits up to 180 frames and stops at the first rocket seen.
        for (var i = 0; i < 180 && rocket == null; i++)
        {
            EngineHost.Frame();
            rocket = Rockets().FirstOrDefault();
        }
        Assert.NotNull(rocket);
        var path = rocket.ParentPath;
        // Waypoints are offsets from the path's own position, so the world end point is the two
        // added.
        var end = path.transform.position + path.GetComponent<DOTweenPath>().wps.Last();

        var last = rocket.transform.position;
        // The rocket must never drop between frames. last ends as the position before the frame
        // that ended the run, and that value is what the range checks below read. The cap of 600
        // frames stops a run that never ends.
        for (var i = 0; i < 600 && GameManager.Instance.CurrentState == GameState.Playing; i++)
        {
            Assert.True(rocket.transform.position.y >= last.y);
            last = rocket.transform.position;
            EngineHost.Frame();
        }
        Assert.Equal(GameState.GameOver, GameManager.Instance.CurrentState);
        // The run ended as the rocket's nose (one unit below it) passed the top of the screen at y 8.
        Assert.InRange(last.y, 8.5f, 9.1f);
        Assert.InRange(last.x, end.x - 0.5f, end.x + 0.5f);
        Assert.Empty(Rockets());
        NoExceptions();
    }

    [Fact]
    public void ASplitPartFadesOverItsPathsDurationAndReportsItsEnd()
    {
        StartGame();
        // Builds the splitter prefab's first centre explosion directly, with no rocket and no Play
        // pressed, so only the parts' own fading and reporting act.
        var prefab = GameLevel.Instance.RocketPrefab.GetComponent<RocketController>().SplitExplosionsCenter[0];
        var explosion = Object.Instantiate(prefab, new Vector3(0f, 2f, 0f), Quaternion.identity);
        foreach (var path in explosion.GetComponentsInChildren<DOTweenPath>())
        {
            // A fixed 2 s makes the checks exact: at 1 s the alpha is about half, at 1.95 s no
            // part has ended, and by 2.05 s all three have.
            path.duration = 2f;
        }
        var parts = explosion.GetComponentsInChildren<SplitExplosionPartController>();
        var reports = new List<SplitterDestroyedEventArgs>();
        var ends = new List<SplitterDestroyedEventArgs>();
        EventManager.SplitterPartDestroyed.AttachHandler((sender, e) => reports.Add(e));
        EventManager.SplitterDestroyed.AttachHandler((sender, e) => ends.Add(e));

        EngineHost.Run(1f);
        Assert.All(parts, cur => Assert.InRange(cur.GetComponent<SpriteRenderer>().color.a, 0.45f, 0.65f));
        EngineHost.Run(0.95f);
        Assert.Empty(reports);
        EngineHost.Run(0.1f);

        Assert.Equal(3, reports.Count);
        Assert.All(reports, cur => Assert.False(cur.WasDestroyedByPlayer));
        Assert.All(parts, cur => Assert.False(cur.gameObject.activeSelf));
        Assert.False(Assert.Single(ends).WasDestroyedByPlayer);
        // The comparison with null holds once the explosion object has been destroyed.
        Assert.True(explosion == null);
        Assert.Equal(0, ScoreManager.Instance.Score);
        Assert.Equal(0, Balloons());
        NoExceptions();
    }

    [Fact]
    public void RisingBalloonsComeAgainInTheNextRunAtTheSameDifficulty()
    {
        StartGame();
        Do("press UI Play Impossible");
        Assert.True(RunUntil(() => Balloons() > 0, 5.5f));
        Assert.True(RunUntil(() => GameManager.Instance.CurrentState == GameState.GameOver, 10f));
        // The second run at the same difficulty must start its own rising balloons after the first
        // run's game over, again within 5.5 s.
        Do("press UI Play Impossible");
        Assert.True(RunUntil(() => Balloons() > 0, 5.5f), "no balloon rose in the second run");
    }

    private static void SetScore(int score)
    {
        // Only NewScore is filled in, with ScoreManager as the sender.
        EventManager.ScoreChanged.Raise(ScoreManager.Instance, new ScoreChangedEventArgs { NewScore = score });
    }

    /// <summary>What a split part raises when it goes at that height.</summary>
    private static void PartHit(float y, bool byPlayer)
    {
        // The sender is null and x is 0, since only the height picks the area.
        EventManager.SplitterPartDestroyed.Raise(null, new SplitterDestroyedEventArgs { Position = new Vector3(0f, y), WasDestroyedByPlayer = byPlayer });
    }

    private static int Balloons()
    {
        // Counts every scene object with a BonusCrateController, active or not.
        return EngineHost.SceneObjects.Count(cur => cur.GetComponent<BonusCrateController>() != null);
    }

}
