/*
 * Drives the scene Scene builds through xunit facts that play the game: starting, the ball's run
 * and speed-up, taps, the path laid ahead and sunk behind, gems, game over with the saved best,
 * the camera, the score text and the second ball class. Each fact first calls Load, then sends
 * input with Scene.ClickStart and Scene.Tap or calls manager methods directly, advances time with
 * Scene.Run, and reads state through the managers' static instance fields. Because PlayerPrefs
 * here lives in a file in the working folder, each Load writes the best it wants before the scene
 * runs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is shared state, so these run one after another, each from a new scene.
public class GameTests
{
    static BallMovement Ball => GameplayManager.instance.ballMovement;
    static PathGenerator Path => PathGenerator.instance;
    static UIManager UI => UIManager.instance;
    /// <summary>
    /// Counts from the oldest tile still on the path, so Tile(0) moves on as tiles are removed.
    /// </summary>
    static Vector3 Tile(int i) => Path.BlockObjects.ElementAt(i).transform.position;

    /// <summary>The program's scene, loaded as the start loads it, with a saved best, a gem chance and a gap.</summary>
    static void Load(int best = 0, float gems = 0, float gap = 0)
    {
        Scene.Build();
        // Written before Scene.Run, so whatever reads the best when the scene starts already finds
        // this value.
        PlayerPrefs.SetInt(UIManager.HighScoreSavePath, best);
        Path.spawnDiamondProbability = gems;
        Path.extraGapBetweenBlocks = gap;
        // 0.2 s is 12 frames, the same settling time the program gives the scene before the first
        // command.
        Scene.Run(0.2f);
    }

    static StringWriter Listen()
    {
        var console = new StringWriter();
        Console.SetOut(console);
        return console;
    }

    [Fact]
    public void StartingAGameResetsTheScoreAndHeadsForTheSecondTile()
    {
        Load();
        GameplayManager.instance.CurrentScore = 9;
        Scene.ClickStart();
        Assert.Equal(0, GameplayManager.instance.CurrentScore);
        Assert.True(Ball.active && Path.active);
        Scene.Run(0.1f);
        // A positive product means the ball has moved along x in the same direction as the step
        // from the first tile to the second.
        Assert.True((Ball.transform.position.x - Tile(0).x) * (Tile(1).x - Tile(0).x) > 0);
    }

    [Fact]
    public void TheBallRunsDiagonallyByItsSpeedAndSpeedsUp()
    {
        Load();
        Scene.ClickStart();
        var from = Ball.transform.position;
        Scene.Run(0.5f);
        var moved = Ball.transform.position - from;
        Assert.Equal(moved.z, moved.x * Ball.dirMult, 3);
        // Both bounds use the same factor over the same 0.5 s, so the distance must lie between
        // the start speed's and the speed reached by the end.
        Assert.InRange(moved.z, 0.5f * 25 * Ball.startSpeed, 0.5f * 25 * Ball.currentSpeed);
        Assert.True(Ball.currentSpeed > Ball.startSpeed);
    }

    [Fact]
    public void ATapTurnsTheBallScoresOneAndClicks()
    {
        Load();
        Scene.ClickStart();
        var console = Listen();
        var dir = Ball.dirMult;
        Scene.Tap();
        Assert.Equal(-dir, Ball.dirMult);
        Assert.Equal(1, GameplayManager.instance.CurrentScore);
        Assert.Contains("sound: click", console.ToString());
    }

    [Fact]
    public void ThePathIsLaidAheadAndSunkBehind()
    {
        Load();
        Scene.ClickStart();
        var first = Path.BlockObjects.First.Value;
        Scene.Run(0.8f);
        // Tiles are 20 wide and turned 45°, so neighbours meet corner to corner, offset by half
        // the diagonal on each axis: 20 · 1.4142 / 2 ≈ 14.142.
        var step = Scene.TileSize * Mathf.Sqrt(2) / 2;
        for (int i = 1; i < Path.BlockObjects.Count; i++)
        {
            Assert.Equal(step, Math.Abs(Tile(i).x - Tile(i - 1).x), 3);
            Assert.Equal(step, Tile(i).z - Tile(i - 1).z, 3);
        }
        Assert.True(Path.BlockObjects.Last.Value.transform.position.z > Ball.transform.position.z + Scene.TileSize * 3);
        Assert.DoesNotContain(first, Path.BlockObjects);
        Assert.True(first.transform.position.y < Scene.TileHeight);
        Scene.Run(0.5f);
        // A destroyed object compares equal to null through the overloaded ==, so this holds once
        // the removed tile has been destroyed.
        Assert.True(first == null);
    }

    [Fact]
    public void AGemReachedScoresTwoOnceAndIsGone()
    {
        Load(gems: 1);
        Scene.ClickStart();
        var gem = Path.DiamondObjects.First.Value;
        Scene.Run(0.7f);
        Assert.Equal(2, GameplayManager.instance.CurrentScore);
        Assert.Null(gem.GetComponentInChildren<FracturedObject>());
    }

    [Fact]
    public void FallingOffThePathEndsTheRoundAndSavesTheBest()
    {
        Load(best: 0);
        Scene.ClickStart();
        // With no tile laid in the new direction yet, the one tap both scores 1 and sends the ball
        // off the path.
        Scene.Tap();
        var console = Listen();
        Scene.Run(2);
        Assert.True(Ball.transform.position.y < GameplayManager.instance.MinBallYPos);
        Assert.False(Ball.active || Path.active);
        Assert.Contains("sound: game-over", console.ToString());
        Assert.Equal("1", UI.ScoreTxt.text);
        Assert.Equal("1", UI.BestScoreTxt.text);
        Assert.Equal(1, PlayerPrefs.GetInt(UIManager.HighScoreSavePath));
        // Taken after game over; the half second that follows must change neither the ball's x nor
        // the tile count.
        var (x, tiles) = (Ball.transform.position.x, Path.BlockObjects.Count);
        Scene.Run(0.5f);
        Assert.Equal((x, tiles), (Ball.transform.position.x, Path.BlockObjects.Count));
    }

    [Fact]
    public void TheScoreTextCameraAndGemsFollowTheGame()
    {
        Load(gems: 1);
        Scene.ClickStart();
        GameplayManager.instance.CurrentScore = 7;
        Scene.Run(0.5f);
        Assert.Equal("7", UI.CurrentScoreTxt.text);
        var camera = Camera.main.transform.position;
        Assert.InRange(camera.z, Ball.transform.position.z - 30 - 3, Ball.transform.position.z - 30);
        Assert.Equal((0f, Scene.TileHeight + 20), (camera.x, camera.y));
        var gem = Path.DiamondObjects.Last.Value.transform;
        Scene.Run(2);
        var turned = gem.rotation.y;
        Scene.Run(0.1f);
        Assert.NotEqual(turned, gem.rotation.y);
    }

    [Fact]
    public void TheOtherBallMovesAlikeButNeverScores()
    {
        Load();
        // A second ball added beside the scene's own, with no ClickStart; it needs both clips set,
        // and the score must stay 0 because this class never scores.
        var ball = Scene.Ball<BallMovementDG>(new Vector3(0, Scene.TileHeight + 1, 0));
        ball.LeftClickSound = ball.RightClickSound = new AudioClip();
        Scene.Run(0.5f);
        ball.ChangeDirection();
        var from = ball.transform.position;
        Scene.Run(0.2f);
        var moved = ball.transform.position - from;
        Assert.Equal(-1, ball.dirMult);
        Assert.Equal(moved.z, -moved.x, 3);
        Assert.InRange(moved.z, 0.2f * 25 * ball.startSpeed, 0.2f * 25 * ball.currentSpeed);
        Assert.Equal(0, GameplayManager.instance.CurrentScore);
    }

    [Fact]
    public void TheSecondSpeedStageRisesWithTheScoreUpToMaxSpeed2()
    {
        Load();
        Scene.ClickStart();
        Ball.speedMult = 0;
        Ball.currentSpeed = Ball.maxSpeed;
        // Zeroing speedMult and pinning currentSpeed at maxSpeed isolates the score-driven stage;
        // a score of 120 is expected to give three extra increases.
        GameplayManager.instance.CurrentScore = 120;
        Scene.Run(0.2f);
        Assert.Equal(3, Ball.extraSpeedIncreaseCount);
        Assert.Equal(Ball.maxSpeed + 3 * Ball.speedIncreaseFactor2, Ball.currentSpeed, 3);
        GameplayManager.instance.CurrentScore = 1000;
        Scene.Run(0.5f);
        var top = Ball.currentSpeed;
        // The top may overshoot maxSpeed2 by at most one increase, and the speed must then stay
        // put.
        Assert.InRange(top, Ball.maxSpeed2, Ball.maxSpeed2 + Ball.speedIncreaseFactor2);
        Scene.Run(0.1f);
        Assert.Equal(top, Ball.currentSpeed);
    }

    [Fact]
    public void TheNewBestMarkerShowsOnATieOrBetterAndTheBestIsTheLarger()
    {
        // Covers a tie, a better score and a worse one, each from a fresh scene.
        foreach (var (best, score) in new[] { (5, 5), (5, 8), (5, 3) })
        {
            Load(best);
            GameplayManager.instance.CurrentScore = score;
            GameplayManager.instance.GameOver();
            Assert.Equal(score >= best, UI.IsHighScoreObj.activeSelf);
            Assert.Equal(Math.Max(best, score).ToString(), UI.BestScoreTxt.text);
            Assert.Equal(Math.Max(best, score), PlayerPrefs.GetInt(UIManager.HighScoreSavePath));
        }
    }

    [Fact]
    public void StartingDropsTheBallBackOnlyWhenItHasFallen()
    {
        Load();
        var standing = new Vector3(3, Scene.TileHeight + 1, 2);
        Ball.transform.position = standing;
        GameplayManager.instance.StartGame();
        Assert.Equal(standing, Ball.transform.position);
        Ball.transform.position = new Vector3(3, 0, 2);
        GameplayManager.instance.StartGame();
        // A ball below the path is put back at the first tile plus dropBallFrom, here 3 above it;
        // a standing ball is left where it is.
        Assert.Equal(Tile(0) + GameplayManager.instance.dropBallFrom, Ball.transform.position);
    }

    [Fact]
    public void TilesNeverStrayPastTheMaxDistanceFromTheMiddle()
    {
        Load();
        // With the spawn distance at float.MaxValue, 20 s (1200 frames) must lay more than 150
        // tiles, each within maxDistanceFromMiddle (2.5 tiles, 50) of x = 0.
        Path.distanceToSpawnNewBlock = float.MaxValue;
        Scene.Run(20);
        Assert.True(Path.BlockObjects.Count > 150);
        Assert.All(Path.BlockObjects, b => Assert.InRange(Math.Abs(b.transform.position.x), 0, Path.maxDistanceFromMiddle));
    }

    [Fact]
    public void AGemSinksWithItsTileWithOrWithoutAGap()
    {
        foreach (var gap in new[] { 0f, 2f })
        {
            Load(gems: 1, gap: gap);
            Scene.Run(0.5f);
            var gem = Path.DiamondObjects.First.Value;
            var tile = Path.BlockObjects.First.Next.Value;
            // Jumping the ball two tiles (40) ahead puts the second tile further behind it than
            // distanceToRemoveLastBlock (15), so that tile starts sinking.
            Ball.transform.position += new Vector3(0, 0, Scene.TileSize * 2);
            Scene.Run(0.4f);
            Assert.True(tile.transform.position.y < Scene.TileHeight - 1);
            // The gem must keep exactly its spawn offset from the sinking tile, whatever the gap
            // between tiles.
            Assert.InRange((gem.transform.position - tile.transform.position - Path.diamondSpawnPosOffset).sqrMagnitude, 0, 1e-6f);
            Scene.Run(0.5f);
            Assert.True(gem == null && tile == null);
            Assert.DoesNotContain(gem, Path.DiamondObjects);
        }
    }

    [Fact]
    public void ABallBelowHeightToStopMovementStopsFalling()
    {
        Load();
        // Started one unit above HeightToStopMovement; once it has fallen below that height, its y
        // must not change.
        Ball.transform.position = new Vector3(0, Ball.HeightToStopMovement + 1, 0);
        Scene.Run(0.5f);
        var y = Ball.transform.position.y;
        Assert.True(y < Ball.HeightToStopMovement);
        Scene.Run(0.2f);
        Assert.Equal(y, Ball.transform.position.y);
    }
}
