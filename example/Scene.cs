// The engine's part that a Unity scene would play: it builds the scene from the project's classes with
// the values an inspector would set, runs frames, takes the player's clicks and taps, and prints what a
// renderer would show.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// TileSize is the scale of a tile on x and z; TileHeight is the y of the start tile, and
    /// Describe marks a tile as rising when it sits more than 0.01 below it.
    /// </summary>
    public const float TileSize = 20, TileHeight = 20;

    /// <summary>Empties the engine and builds the game's scene; nothing runs until Run.</summary>
    public static void Build()
    {
        // Reset clears every component, delayed destroy and coroutine and zeroes the clock, so
        // Build can be called again for each new scene.
        Engine.Reset();
        // A template and its children are never activeInHierarchy, so they get no Awake, Start,
        // physics or collisions; Instantiate does not copy the flag, so copies of it take part.
        var tile = Tile(new GameObject("Tile") { template = true });
        var gem = new GameObject("Gem") { template = true };
        gem.AddComponent<Diamond>();
        // A child of the gem template, so each copy of the gem carries its own shard; Describe
        // counts a gem only while this shard's FracturedObject survives.
        var shard = Object("Diamond", Vector3.zero, gem.transform);
        // Rigidbody.Step ignores triggers when testing for ground, so the ball cannot rest on a
        // gem.
        shard.AddComponent<BoxCollider>().isTrigger = true;
        shard.AddComponent<FracturedObject>();

        // At y 21 the ball's 0.5 radius just reaches the start tile's top at 20.5 (gap 0.5, 0.5² ≤
        // 0.5²), so it rests from the first frame.
        var ball = Ball<BallMovement>(new Vector3(0, TileHeight + 1, 0));
        ball.active = false;
        ball.LeftClickSound = new AudioClip { name = "click-left" };
        ball.RightClickSound = new AudioClip { name = "click-right" };
        var follow = Object("Camera", new Vector3(0, TileHeight + 20, -30)).AddComponent<SimpleCameraFolow>();
        follow.gameObject.AddComponent<Camera>();
        follow.objectToFolow = ball.transform;
        // Matches the camera's starting z offset of -30 from the ball.
        follow.distance = -30;

        // All three managers share this object; AddComponent sends Awake at once because it is
        // active, so what each Awake sets is in place before the next line.
        var game = new GameObject("Gameplay").AddComponent<GameplayManager>();
        game.ballMovement = ball;
        game.dropBallFrom = new Vector3(0, 3, 0);
        game.GameOverSound = new AudioClip { name = "game-over" };
        var path = game.gameObject.AddComponent<PathGenerator>();
        path.StartBlock = Tile(Object("StartTile", new Vector3(0, TileHeight, 0)));
        path.StartPos = path.StartBlock.transform.position;
        path.SingleBlockPrefab = tile;
        path.DiamondPrefab = gem;
        path.diamondSpawnPosOffset = new Vector3(0, 1, 0);
        path.Player = ball.transform;
        // In world units: remove at 15, spawn within 80, stray at most 50 from the middle.
        path.distanceToRemoveLastBlock = TileSize * 0.75f;
        path.distanceToSpawnNewBlock = TileSize * 4;
        path.maxDistanceFromMiddle = TileSize * 2.5f;

        var ui = game.gameObject.AddComponent<UIManager>();
        ui.StartGameButton = Object("StartButton", Vector3.zero);
        ui.CurrentScoreTxt = Object("CurrentScore", Vector3.zero).AddComponent<Text>();
        ui.GameOverView = Object("GameOverView", Vector3.zero);
        ui.ScoreTxt = Object("Score", Vector3.zero, ui.GameOverView.transform).AddComponent<Text>();
        ui.BestScoreTxt = Object("Best", Vector3.zero, ui.GameOverView.transform).AddComponent<Text>();
        ui.IsHighScoreObj = Object("NewBest", Vector3.zero, ui.GameOverView.transform);
    }

    /// <summary>A ball as the scene has it: a body that falls, a sphere collider and the mover T.</summary>
    public static T Ball<T>(Vector3 position) where T : MonoBehaviour, new()
    {
        var ball = Object("Ball", position);
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>();
        // Added last so that T's Awake, sent during AddComponent, already finds the body and the
        // collider.
        return ball.AddComponent<T>();
    }

    private static GameObject Object(string name, Vector3 position, Transform parent = null)
    {
        var obj = new GameObject(name);
        obj.transform.position = position;
        // The parent setter keeps the world position, so position is always given in world
        // coordinates.
        obj.transform.parent = parent;
        return obj;
    }

    private static GameObject Tile(GameObject tile)
    {
        tile.transform.localScale = new Vector3(TileSize, 1, TileSize);
        // Turned 45° about y, so the square's corners point along x and z.
        tile.transform.rotation = Quaternion.Euler(0, 45, 0);
        tile.AddComponent<BoxCollider>();
        return tile;
    }

    /// <summary>Advances the game by that many seconds at 60 frames a second.</summary>
    public static void Run(float seconds)
    {
        // Rounds to whole frames: 0.2 s is 12 frames, 0.01 s is 1, and 0.008 s is none.
        for (int i = 0; i < Math.Round(seconds * 60); i++) Engine.Frame(1 / 60f);
    }

    /// <summary>The start button, with its two listeners.</summary>
    public static void ClickStart()
    {
        UIManager.instance.StartGameClick();
        GameplayManager.instance.StartGame();
    }

    public static void Tap() => GameplayManager.instance.ballMovement.ChangeDirection();

    public static string Describe()
    {
        var ball = GameplayManager.instance.ballMovement;
        var ui = UIManager.instance;
        // The d && test drops gem objects already destroyed; the stub's Explode destroys the
        // shard, so a gem that has been reached drops out too.
        var gems = PathGenerator.instance.DiamondObjects.Where(d => d && d.GetComponentInChildren<FracturedObject>()).ToList();
        var tiles = PathGenerator.instance.BlockObjects.Select(b => FormattableString.Invariant($"{b.transform.position.x:F1},{b.transform.position.z:F1}")
            + (b.transform.position.y < TileHeight - 0.01f ? "^" : "")
            + (gems.Any(g => Mathf.Abs(g.transform.position.x - b.transform.position.x) + Mathf.Abs(g.transform.position.z - b.transform.position.z) < 1) ? "*" : ""));
        var text = FormattableString.Invariant($"t={Time.time:F2} ball={ball.transform.position} speed={ball.currentSpeed:F2} score={ui.CurrentScoreTxt.text} camera={Camera.main.transform.position}")
            + "\ntiles (x,z; ^ rising, * gem): " + string.Join(" ", tiles);
        // Counts as shown once the view's y has fallen below half of moveGameOverViewBy.
        if (ui.GameOverView.transform.position.y < ui.moveGameOverViewBy / 2)
            text += $"\nGAME OVER score {ui.ScoreTxt.text} best {ui.BestScoreTxt.text}" + (ui.IsHighScoreObj.activeSelf ? " NEW BEST" : "");
        return text;
    }
}
