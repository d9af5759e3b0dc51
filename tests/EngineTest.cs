using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with a new save.
/// </summary>
public abstract class EngineTest
{
    protected EngineTest()
    {
        EngineLoop.Reset();
        PlayerPrefs.DeleteAll();
    }

    protected static void Run(float seconds)
    {
        for (int i = 0; i < (int)(seconds * 60f + 0.5f); i++)
        {
            EngineLoop.Step(1f / 60f);
        }
    }

    protected static void Tap(KeyCode key)
    {
        Input.Press(key);
        EngineLoop.Step(1f / 60f);
        Input.Release(key);
    }

    /// <summary>
    /// Waits out the launch lock and launches the ball.
    /// </summary>
    protected static void Launch(Level level)
    {
        Run(level.ball.launchLockTime + 0.1f);
        Tap(KeyCode.Space);
    }

    protected static void Hit(Level level, GameObject target)
    {
        EngineLoop.Collide(level.ball.gameObject, target, target.transform.position);
        Run(0.25f);
    }

    protected static void Break(Level level, GameObject brick)
    {
        for (int i = 0; i < 3; i++)
        {
            Hit(level, brick);
        }
    }

    protected static float Angle(Vector2 v) => Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
}
