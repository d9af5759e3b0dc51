using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Jobs 1 to 14 of shared/jobs.md, played on level 1 as example/ builds it, and the rules they rest on.
/// </summary>
public class GameplayTests : EngineTest
{
    [Fact]
    public void BallRidesThePaddleAndLaunchesWithSpaceOnlyOnceArmed()
    {
        Level level = Level.Build("Classic");
        level.player.transform.position = new Vector3(1f, -4f, 0f);
        Run(1f);
        // After one second the ball should still be locked, so Space does nothing: it stays at
        // rest, startYOffset above the paddle that was moved to (1, -4).
        Tap(KeyCode.Space);
        Assert.Equal(0f, level.ball.rigidBody2D.linearVelocity.magnitude);
        Assert.Equal(1f, level.ball.transform.position.x, 3);
        Assert.Equal(-4f + level.ball.startYOffset, level.ball.transform.position.y, 3);

        // By now 2.1 seconds (126 steps) have passed, so the lock is over and Space should launch
        // the ball at baseSpeed, heading 45 degrees up and to the right.
        Run(1.1f);
        Tap(KeyCode.Space);
        Assert.Equal(level.ball.baseSpeed, level.ball.rigidBody2D.linearVelocity.magnitude, 3);
        Assert.Equal(45f, Angle(level.ball.rigidBody2D.linearVelocity), 2);
    }

    [Fact]
    public void FlightSpeedsUpAndArrowsSteerByTheModeStrength()
    {
        Level level = Level.Build("Classic");
        Launch(level);
        Input.Press(KeyCode.LeftArrow);
        Run(1f);
        // Holding the left arrow for 60 steps should turn the heading 30 degrees counterclockwise
        // from 45, and the animator's TiltDirection should read -1.
        Assert.Equal(45f + 30f, Angle(level.ball.rigidBody2D.linearVelocity), 1);
        Assert.Equal(-1, level.ball.animator.GetInteger(Animator.StringToHash("TiltDirection")));

        Input.Release(KeyCode.LeftArrow);
        // This is 5.1 seconds of flight after the launch, and the speed should have risen by
        // exactly one speedIncreaseAmount.
        Run(4.1f);
        Assert.Equal(level.ball.baseSpeed + level.ball.speedIncreaseAmount, level.ball.CurrentSpeed);
    }

    [Theory]
    [InlineData("Retro", 45f)]
    [InlineData("Ice", 75f)]
    public void RetroIgnoresTheArrowsAndAModeWithNoEntryUsesTheFirst(string mode, float angle)
    {
        Level level = Level.Build(mode);
        Launch(level);
        Input.Press(KeyCode.LeftArrow);
        Run(1f);
        Assert.Equal(angle, Angle(level.ball.rigidBody2D.linearVelocity), 1);
    }

    [Fact]
    public void RetroPaddleHitSendsTheBallOffByWhereItStruck()
    {
        Level level = Level.Build("Retro");
        Launch(level);
        GameObject paddle = level.player.gameObject;
        Rigidbody2D body = level.ball.rigidBody2D;

        // A strike 0.5 right of the paddle centre should send the ball 37.5 degrees right of
        // vertical (52.5) at CurrentSpeed. A strike 3 to the left should give 75 left of vertical
        // (165) rather than 225, so the deflection should stop at 75.
        EngineLoop.Collide(level.ball.gameObject, paddle, paddle.transform.position + new Vector3(0.5f, 0f, 0f));
        Assert.Equal(90f - 37.5f, Angle(body.linearVelocity), 1);
        Assert.Equal(level.ball.CurrentSpeed, body.linearVelocity.magnitude, 3);

        EngineLoop.Collide(level.ball.gameObject, paddle, paddle.transform.position + new Vector3(-3f, 0f, 0f));
        Assert.Equal(90f + 75f, Angle(body.linearVelocity), 1);

        // A dead-centre strike must still give the ball some sideways speed rather than send it
        // straight up.
        EngineLoop.Collide(level.ball.gameObject, paddle, paddle.transform.position);
        Assert.NotEqual(0f, body.linearVelocity.x);
    }

    [Fact]
    public void GhostsTrailTheFlyingBallFadeAndAResetHidesThem()
    {
        Level level = Level.Build("Classic");
        Launch(level);
        // After 15 steps of flight there should be exactly two ghosts, each using the ball's
        // sprite and faded to below ghostStartingAlpha but not fully clear.
        Run(0.25f);
        SpriteRenderer[] ghosts = Ghosts();
        Assert.Equal(2, ghosts.Length);
        Assert.All(ghosts, g => Assert.Same(level.ball.ballSpriteRenderer.sprite, g.sprite));
        Assert.All(ghosts, g => Assert.InRange(g.color.a, 0.01f, level.ball.ghostStartingAlpha - 0.01f));

        level.ball.ResetBall();
        Assert.Empty(Ghosts());
    }

    private static SpriteRenderer[] Ghosts()
    {
        // In the stub, FindObjectsOfType skips objects that are not active in the hierarchy, so a
        // deactivated ghost drops out of this list.
        return UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name.StartsWith("BallGhost")).ToArray();
    }

    [Fact]
    public void ContactPlaysAClipOfTheOtherTagsEntryAtItsVolume()
    {
        Level level = Level.Build("Classic");
        Launch(level);
        Hit(level, level.bricks[0]);
        Hit(level, level.deadZone);
        // Only one play is expected from the two contacts: the first clip of soundSettings entry
        // 0, at volume 0.8.
        Assert.Equal((level.ball.soundSettings[0].sounds[0], 0.8f), Assert.Single(level.ball.audioSource.Played));
    }

    [Fact]
    public void DeadZoneTakesALifeAndResetsPaddleAndBallUntilNoLivesAreLeft()
    {
        Level level = Level.Build("Classic");
        level.gameManager.health = 2;
        Launch(level);
        // A long 5.1-second flight lets the speed rise, so the check below shows that a reset puts
        // it back to baseSpeed.
        Run(5.1f);
        // The paddle is moved off x 0 so that its reset position can be seen.
        level.player.transform.position = new Vector3(2f, -4f, 0f);
        EngineLoop.Collide(level.ball.gameObject, level.deadZone, Vector2.zero);
        Assert.Equal(1, level.gameManager.health);
        Assert.Equal(0f, level.player.transform.position.x);
        Assert.False(level.player.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(level.ball.baseSpeed, level.ball.CurrentSpeed);

        // After one second the paddle should be visible again and the ball back on it,
        // startYOffset above y -4, and a new launch should start at baseSpeed.
        Run(1f);
        Assert.True(level.player.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(-4f + level.ball.startYOffset, level.ball.transform.position.y, 3);
        Launch(level);
        Assert.Equal(level.ball.baseSpeed, level.ball.rigidBody2D.linearVelocity.magnitude, 3);

        // Health is now 1, so this contact should end the game: the game-over panel shows, the
        // player loses control and time stops.
        EngineLoop.Collide(level.ball.gameObject, level.deadZone, Vector2.zero);
        Assert.True(level.gameManager.gameOverPanel.activeSelf);
        Assert.False(level.player.HasControl());
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void WasdPushesThePaddleWhichSlidesFurtherOnIceAndStopsWhenDisabled()
    {
        Assert.True(Glide("Ice") > Glide("Classic"));

        Level level = Level.Build("Classic");
        // With control disabled, holding A for 30 steps should leave the paddle at x 0.
        level.player.DisableControl();
        Input.Press(KeyCode.A);
        Run(0.5f);
        Assert.Equal(0f, level.player.transform.position.x);
    }

    private static float Glide(string mode)
    {
        // Glide builds its own level, so it resets the engine first; otherwise the two levels
        // built in this test would share one engine.
        EngineLoop.Reset();
        Transform paddle = Level.Build(mode).player.transform;
        Input.Press(KeyCode.D);
        Input.Press(KeyCode.W);
        Run(0.5f);
        Input.Release(KeyCode.D);
        Input.Release(KeyCode.W);
        // Holding D and W for 30 steps should move the paddle right of 0 and up past -4.
        Assert.True(paddle.position.x > 0f && paddle.position.y > -4f);

        // The glide is the x distance covered in the 60 steps after the keys are let go; Ice
        // should give the longer one.
        float released = paddle.position.x;
        Run(1f);
        return paddle.position.x - released;
    }

    [Fact]
    public void BallHitsShakeDamageAndBreakBricksAndTheLastCompletesTheLevel()
    {
        Level level = Level.Build("Classic");
        Run(0.1f);
        GameObject brick = level.bricks[1];
        // One bare contact should both shake the camera away from its rest position and swap the
        // brick to its second green sprite.
        EngineLoop.Collide(level.ball.gameObject, brick, Vector2.zero);
        Assert.NotEqual(Vector3.zero, level.camera.transform.localPosition);
        Assert.Same(brick.GetComponent<BrickController>().greenSprites[1], brick.GetComponent<SpriteRenderer>().sprite);

        // The 0.25 s run lets the first hit settle. The two Hit calls then make three hits, which
        // should destroy the brick, so it compares equal to null through the stub's == operator,
        // and leave a BrickPieces clone behind.
        Run(0.25f);
        Hit(level, brick);
        Hit(level, brick);
        Assert.True(brick == null);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "BrickPieces(Clone)");

        // Breaking every remaining brick with three hits each should complete the level, showing
        // its panel and raising MaxUnlockedWorld to 2.
        level.bricks.Where(b => b != null).ToList().ForEach(b => Break(level, b));
        Assert.True(level.gameManager.levelCompletePanel.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("MaxUnlockedWorld"));
    }

    [Fact]
    public void TinyBricksAreTriggersWithMiniSpritesThatHitsLeaveWhole()
    {
        Level level = Level.Build("Tiny");
        Run(0.1f);
        GameObject brick = level.bricks[0];
        Assert.True(brick.GetComponent<Collider2D>().isTrigger);

        Break(level, brick);
        Assert.Same(brick.GetComponent<BrickController>().lightMiniSprites[0], brick.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void BossBricksAreNotCountedAndAnEarlierWorldNeverLowersTheUnlock()
    {
        // MaxUnlockedWorld starts at 3, so finishing world 1 must leave it at 3 rather than lower
        // it to 2.
        PlayerPrefs.SetInt("MaxUnlockedWorld", 3);
        Level level = Level.Build("Classic");
        level.bricks[0].tag = "BossBrick";
        Run(0.1f);
        // Brick 0 is now tagged BossBrick and is among the six broken here, yet the level stays
        // open. Only breaking brick 6 completes it, so a boss brick is not counted.
        level.bricks.Take(6).ToList().ForEach(b => Break(level, b));
        Assert.False(level.gameManager.levelCompletePanel.activeSelf);

        Break(level, level.bricks[6]);
        Assert.True(level.gameManager.levelCompletePanel.activeSelf);
        Assert.Equal(3, PlayerPrefs.GetInt("MaxUnlockedWorld"));
    }

    [Fact]
    public void WoodBrickChangesSpriteOnTwoHitsCountsQuickHitsOnceAndBreaksOnTheThird()
    {
        Level level = Level.Build("Classic");
        Run(0.1f);
        // The first six bricks are cleared so that the wood brick at index 6 is the last one
        // counted.
        level.bricks.Take(6).ToList().ForEach(b => Break(level, b));
        GameObject wood = level.bricks[6];
        WoodBrickController controller = wood.GetComponent<WoodBrickController>();
        SpriteRenderer renderer = wood.GetComponent<SpriteRenderer>();
        Assert.Same(controller.Wood1, renderer.sprite);

        // A bare Collide followed at once by Hit's Collide, with no time between them, should
        // count as one hit, so only Wood2 shows after both.
        EngineLoop.Collide(level.ball.gameObject, wood, Vector2.zero);
        Hit(level, wood);
        Assert.Same(controller.Wood2, renderer.sprite);
        Hit(level, wood);
        Assert.Same(controller.Wood3, renderer.sprite);
        Hit(level, wood);
        Assert.True(wood == null);
        Assert.True(level.gameManager.levelCompletePanel.activeSelf);
    }

    [Fact]
    public void ShakeMovesTheCameraThenPutsItBackEvenWhenShakesOverlap()
    {
        Level level = Level.Build("Classic");
        Transform camera = level.camera.transform;
        Vector3 rest = new Vector3(1f, 2f, -10f);
        camera.localPosition = rest;
        ShakeController shake = level.camera.GetComponent<ShakeController>();
        // A curve that is a constant 0.5 keeps the shake strength fixed throughout.
        Level.SetSerialized(shake, "curve", new AnimationCurve(new Keyframe(0f, 0.5f)));

        shake.Shake();
        Run(0.1f);
        Assert.NotEqual(rest, camera.localPosition);

        // A second shake started while the first is still running must still leave the camera
        // exactly at rest 0.25 s later, so the rest position must not be taken from a shaken one.
        shake.Shake();
        Run(0.25f);
        Assert.Equal(rest, camera.localPosition);
    }

    private static BossController MakeBoss()
    {
        GameObject go = Level.Make("Boss", "Boss", 0f, 2f);
        BossController boss = go.AddComponent<BossController>();
        boss.animator = go.AddComponent<Animator>();
        boss.hitPauseDuration = 0.5f;
        boss.deathDelay = 0.5f;
        boss.phases = new[] { Phase(-3f), Phase(3f) };
        // The fields are set before activation; in the stub, Awake reaches a component only once
        // its object is active in the hierarchy.
        go.SetActive(true);
        return boss;
    }

    private static BossController.BossPhase Phase(float x)
    {
        GameObject group = new GameObject("Boss Bricks");
        group.transform.position = new Vector3(x, 3f, 0f);
        GameObject brick = new GameObject("Boss Brick") { tag = "BossBrick" };
        // Each group sits at (x, 3) with one BossBrick child one unit to its right, so the child's
        // angle about the group starts at 0 degrees.
        brick.transform.SetParent(group.transform);
        brick.transform.localPosition = new Vector3(1f, 0f, 0f);
        return new BossController.BossPhase { movement = BossController.MovementType.Horizontal, bricks = group, fixedY = 2f };
    }

    [Fact]
    public void BossSwaysOrbitsItsBricksAdvancesAPhasePerHitAndCountsOnceWhenItDies()
    {
        Level level = Level.Build("Classic");
        BossController boss = MakeBoss();
        GameObject[] groups = { boss.phases[0].bricks, boss.phases[1].bricks };
        Run(0.1f);
        // Breaking every level brick must not complete the level while the boss lives. The boss
        // should have swayed off x 0, but by no more than moveRange.
        level.bricks.ForEach(b => Break(level, b));
        Assert.False(level.gameManager.levelCompletePanel.activeSelf);
        Assert.InRange(Mathf.Abs(boss.transform.position.x), 0.01f, boss.moveRange);

        Transform orbiting = groups[0].transform.Cast<Transform>().Single();
        float before = Angle(orbiting.localPosition);
        Run(0.5f);
        // Over 30 steps the brick should orbit 30 degrees counterclockwise about its group, which
        // is 60 degrees a second.
        Assert.Equal(30f, Angle(orbiting.localPosition) - before, 1);

        Tap(KeyCode.Space);
        EngineLoop.Collide(level.ball.gameObject, boss.gameObject, boss.transform.position);
        Assert.Equal("Hit", boss.animator.State);
        // After the 0.5 s hitPauseDuration, phase 0's bricks should be hidden and phase 1's shown,
        // and the ball should wait at rest until it is launched again.
        Run(0.6f);
        Assert.Equal(new[] { false, true }, groups.Select(g => g.activeSelf));
        Assert.Equal(0f, level.ball.rigidBody2D.linearVelocity.magnitude);
        Launch(level);
        Assert.NotEqual(0f, level.ball.rigidBody2D.linearVelocity.magnitude);

        EngineLoop.Collide(level.ball.gameObject, boss.gameObject, boss.transform.position);
        // A hit on the last phase should lead to Death. After deathDelay (0.5 s) the boss should
        // be gone and counted, completing the level.
        Run(0.6f);
        Assert.Equal("Death", boss.animator.State);
        Run(0.5f);
        Assert.True(boss == null);
        Assert.True(level.gameManager.levelCompletePanel.activeSelf);
    }

    [Fact]
    public void AHitDuringTheBossPauseIsIgnored()
    {
        Level level = Level.Build("Classic");
        BossController boss = MakeBoss();
        Run(0.1f);
        Hit(level, boss.gameObject);
        // The second hit lands 0.25 s after the first, inside the 0.5 s pause, so it is ignored:
        // even 1.5 s later the boss is still in Hit and phase 1's bricks stay active.
        Hit(level, boss.gameObject);
        Run(1.5f);
        Assert.Equal("Hit", boss.animator.State);
        Assert.True(boss.phases[1].bricks.activeSelf);
    }

    [Fact]
    public void TornadoSpinsTheBallItsSpinsThenSendsItOffAtItsSpeed()
    {
        Level level = Level.Build("Classic");
        Launch(level);
        GameObject tornado = Level.Make("Tornado", "Tornado", 0f, 0f);
        tornado.AddComponent<TornadoController>().spinDuration = 1f;
        tornado.SetActive(true);
        Rigidbody2D body = level.ball.rigidBody2D;
        float angle = Angle(body.linearVelocity);

        EngineLoop.Collide(level.ball.gameObject, tornado, Vector2.zero);
        // On contact the tornado takes the ball out of the physics simulation.
        Assert.False(body.simulated);
        // After 29 steps the ball should sit one unit right of the tornado, which is at the
        // origin.
        Run(29f / 60f);
        Assert.Equal(1f, level.ball.transform.position.x, 2);
        Assert.Equal(0f, level.ball.transform.position.y, 2);

        // Another 36 steps pass the 1 s spinDuration. The ball should then be back in the physics
        // simulation at CurrentSpeed, with a heading different from the one it came in with.
        Run(0.6f);
        Assert.True(body.simulated);
        Assert.Equal(level.ball.CurrentSpeed, body.linearVelocity.magnitude, 3);
        Assert.True(Mathf.Abs(Angle(body.linearVelocity) - angle) > 0.01f);

        // A second ball's hit during a spin gives the first ball its physics back.
        EngineLoop.Collide(level.ball.gameObject, tornado, Vector2.zero);
        // The second ball has only a BallController with its Rigidbody2D, which is enough for the
        // tornado to take it.
        GameObject second = Level.Make("Ball 2", "Ball", 3f, 0f);
        second.AddComponent<BallController>().rigidBody2D = second.AddComponent<Rigidbody2D>();
        second.SetActive(true);
        EngineLoop.Collide(second, tornado, Vector2.zero);
        Assert.True(body.simulated);
    }

    [Fact]
    public void PortalMovesAnEnteringBallOrPlayerAndIgnoresEntriesWhileWaiting()
    {
        GameObject exit = new GameObject("Exit");
        exit.transform.position = new Vector3(5f, 5f, 0f);
        GameObject portal = Level.Make("Portal", "Untagged", 0f, 0f);
        portal.AddComponent<BoxCollider2D>().isTrigger = true;
        portal.AddComponent<PortalController>().destino = exit.transform;
        portal.SetActive(true);
        GameObject ball = new GameObject("Ball") { tag = "Ball" };
        ball.AddComponent<BoxCollider2D>();
        GameObject player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<BoxCollider2D>();

        // The ball should go to the exit at x 5, while the player entering just after should be
        // ignored because the portal is waiting.
        EngineLoop.Collide(ball, portal, Vector2.zero);
        EngineLoop.Collide(player, portal, Vector2.zero);
        Assert.Equal(5f, ball.transform.position.x);
        Assert.Equal(0f, player.transform.position.x);

        // Once 66 steps have passed, the portal should take the player again, this time to the
        // exit's y of 5.
        Run(1.1f);
        EngineLoop.Collide(player, portal, Vector2.zero);
        Assert.Equal(5f, player.transform.position.y);
    }

    [Fact]
    public void OneModeManagerKeepsTheChosenModeAcrossLoads()
    {
        Level level = Level.Build("Ice");
        GameModeManager manager = GameModeManager.Instance;
        Run(0.1f);
        // In Ice mode the paddle's linearDamping should equal iceDrag.
        Assert.Equal(level.player.iceDrag, level.player.rigidBody2D.linearDamping);

        // The stub's LoadScene destroys every root object that is not marked to keep, so the
        // manager is still alive only if it was kept.
        SceneManager.LoadScene("2");
        GameObject copy = new GameObject("GameModeManager");
        copy.AddComponent<GameModeManager>();
        // The newly added manager should destroy itself, leaving the first one as Instance, still
        // in Ice mode.
        Run(0.1f);
        Assert.True(copy == null);
        Assert.Same(manager, GameModeManager.Instance);
        Assert.Equal("Ice", GameModeManager.Instance.CurrentMode);
    }
}
