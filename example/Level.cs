/*
 * Builds level 1 in code, in the order a menu choice and scene load would give: scene list and
 * mode first, then camera, paddle, ball, dead zone, six coloured bricks, a wood brick and last the
 * GameManager, keeping a reference to each for a host. Each object comes from Make inactive, gets
 * its components and fields, and only then is activated. The GameManager's Start, run on the first
 * EngineLoop.Step, counts the brick controllers it finds, seven here, and arms the first launch.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part for level 1: builds in code what the level's scene holds, as a scene load would.
/// </summary>
public class Level
{
    /// <summary>
    /// Build copies this reference into EngineLoop.BuildScenes.
    /// </summary>
    public static readonly List<string> BuildScenes = new List<string> { "Splash", "MainMenu", "GameModemenu", "Load", "1", "2" };

    public GameObject camera;
    public PlayerController player;
    public BallController ball;
    public GameObject deadZone;
    public List<GameObject> bricks = new List<GameObject>();
    public GameManager gameManager;

    public int BricksLeft => bricks.FindAll(b => b != null).Count;

    /// <summary>
    /// An inactive object: the caller adds its components, fills their fields, then activates it.
    /// </summary>
    public static GameObject Make(string name, string tag, float x, float y)
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.SetActive(false);
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>
    /// Sets a private [SerializeField] field, as the scene's data would.
    /// </summary>
    public static void SetSerialized(object target, string field, object value)
    {
        // GetField with these flags finds only non-public instance fields declared on the target's
        // runtime type; a wrong name gives null, and SetValue on it then throws a
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    public static Sprite[] Sprites(string prefix)
    {
        // Suffixes run downward, so Sprites("Light") gives Light3, Light2, Light1 in that order.
        return new[] { new Sprite { name = prefix + "3" }, new Sprite { name = prefix + "2" }, new Sprite { name = prefix + "1" } };
    }

    /// <summary>
    /// Chooses the mode as the game mode menu does, loads scene 1 and builds it.
    /// </summary>
    public static Level Build(string mode)
    {
        EngineLoop.BuildScenes = BuildScenes;
        // SetMode goes through GameModeManager.Instance, which the component's Awake assigns, so
        // the object is activated before the call.
        GameObject modes = Make("GameModeManager", "Untagged", 0f, 0f);
        modes.AddComponent<GameModeManager>();
        modes.SetActive(true);
        GameModeManager.Instance.SetMode(mode);
        SceneManager.LoadScene("1");

        Level level = new Level();

        level.camera = Make("Main Camera", "MainCamera", 0f, 0f);
        level.camera.AddComponent<Camera>();
        ShakeController shake = level.camera.AddComponent<ShakeController>();
        // These are private serialized fields: a 0.2 second shake whose curve falls from 0.3 at
        // time 0 to 0 at time 1.
        SetSerialized(shake, "duration", 0.2f);
        SetSerialized(shake, "curve", new AnimationCurve(new Keyframe(0f, 0.3f), new Keyframe(1f, 0f)));
        level.camera.SetActive(true);

        GameObject paddle = Make("Player", "Player", 0f, -4f);
        Rigidbody2D paddleBody = paddle.AddComponent<Rigidbody2D>();
        paddle.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Paddle" };
        paddle.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.3f);
        level.player = paddle.AddComponent<PlayerController>();
        level.player.rigidBody2D = paddleBody;
        paddle.SetActive(true);

        GameObject ball = Make("Ball", "Ball", 0f, -3.5f);
        level.ball = ball.AddComponent<BallController>();
        level.ball.rigidBody2D = ball.AddComponent<Rigidbody2D>();
        level.ball.ballSpriteRenderer = ball.AddComponent<SpriteRenderer>();
        level.ball.ballSpriteRenderer.sprite = new Sprite { name = "Ball" };
        level.ball.animator = ball.AddComponent<Animator>();
        ball.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
        level.ball.player = level.player;
        // Only Classic gets a ball settings entry here.
        level.ball.modeSettings.Add(new BallModeSettings { modeName = "Classic", steerStrength = 30f });
        level.ball.soundSettings.Add(new BallSoundSettings { tagName = "Brick", sounds = { new AudioClip { name = "BrickHit" } }, volume = 0.8f });
        ball.SetActive(true);

        // The dead zone lies 1.5 units below the paddle at y -4 and 2 units below the ball.
        level.deadZone = Make("DeadZone", "DeadZone", 0f, -5.5f);
        level.deadZone.AddComponent<BoxCollider2D>().size = new Vector2(20f, 1f);
        level.deadZone.SetActive(true);

        // One shared object, made with new GameObject rather than Make, serves every brick as its
        // piecesPrefab.
        GameObject pieces = new GameObject("BrickPieces");
        string[] colours = { "Light", "Green", "Dark" };
        for (int i = 0; i < 6; i++)
        {
            // Index i gives colour colours[i % 3], number i / 3 + 1 and x -2.5 + i: i = 0 is Brick
            // Light 1 at x -2.5, i = 4 is Brick Green 2 at x 1.5, all on y 3.
            GameObject go = Make($"Brick {colours[i % 3]} {i / 3 + 1}", "Brick", -2.5f + i, 3f);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider2D>();
            BrickController brick = go.AddComponent<BrickController>();
            brick.brickColor = colours[i % 3];
            brick.lightSprites = Sprites("Light");
            brick.greenSprites = Sprites("Green");
            brick.darkSprites = Sprites("Dark");
            brick.lightMiniSprites = Sprites("LightMini");
            brick.greenMiniSprites = Sprites("GreenMini");
            brick.darkMiniSprites = Sprites("DarkMini");
            brick.piecesPrefab = pieces;
            go.SetActive(true);
            level.bricks.Add(go);
        }

        GameObject wood = Make("Brick Wood", "Brick", 0f, 4f);
        wood.AddComponent<SpriteRenderer>();
        wood.AddComponent<BoxCollider2D>();
        WoodBrickController woodBrick = wood.AddComponent<WoodBrickController>();
        woodBrick.Wood1 = new Sprite { name = "Wood1" };
        woodBrick.Wood2 = new Sprite { name = "Wood2" };
        woodBrick.Wood3 = new Sprite { name = "Wood3" };
        wood.SetActive(true);
        level.bricks.Add(wood);

        // Made after the bricks so its Start finds them; ball and player must be set, as ArmLaunch
        // reads ball.launchLockTime.
        GameObject manager = Make("GameManager", "Untagged", 0f, 0f);
        level.gameManager = manager.AddComponent<GameManager>();
        level.gameManager.ball = level.ball;
        level.gameManager.player = level.player;
        // Both panels start inactive; EndLevel activates one and Program stops once either is
        // activeSelf.
        level.gameManager.levelCompletePanel = Panel("LevelCompletePanel");
        level.gameManager.gameOverPanel = Panel("GameOverPanel");
        manager.SetActive(true);

        return level;
    }

    private static GameObject Panel(string name)
    {
        GameObject panel = new GameObject(name);
        panel.SetActive(false);
        return panel;
    }
}
