/*
 * Drives the built level frame by frame in the mode named by the first argument, Classic by
 * default, for at most 1800 steps of 1/60 s, that is 30 s. While the ball stands still it taps
 * Space to launch; once the ball moves, every 20th frame it reports a contact with a brick, the
 * paddle or the dead zone through EngineLoop.Collide and prints the outcome. It returns as soon as
 * either end panel is active.
 */
using System;
using UnityEngine;

/// <summary>
/// Plays level 1 on the engine stand-in: waits out the launch lock, launches, steers and reports the
/// contacts the level's physics would make until a panel shows or the frame limit is reached.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string mode = args.Length > 0 ? args[0] : "Classic";
        Level level = Level.Build(mode);
        GameObject ball = level.ball.gameObject;
        Rigidbody2D ballBody = level.ball.rigidBody2D;
        Console.WriteLine($"Mode {mode}: {level.BricksLeft} bricks, {level.gameManager.health} lives");

        int contacts = 0;
        int launches = 0;
        for (int frame = 1; frame <= 1800; frame++)
        {
            bool waiting = ballBody.linearVelocity.magnitude == 0f;
            string hit = null;

            if (waiting)
            {
                // Space is released after each Step, so the next waiting frame presses it anew and
                // GetKeyDown sees a fresh press.
                Input.Press(KeyCode.Space);
            }
            else if (frame % 20 == 0)
            {
                contacts++;
                // Contacts 4, 9, 14 and so on hit the paddle, the sixth hits the dead zone, and
                // all others hit the first remaining brick.
                GameObject target = contacts == 6 ? level.deadZone
                    : contacts % 5 == 4 ? level.player.gameObject
                    : level.bricks.Find(b => b != null);
                hit = target.name;
                EngineLoop.Collide(ball, target, target.transform.position + new Vector3(0.5f, 0f, 0f));
            }

            EngineLoop.Step(1f / 60f);
            Input.Release(KeyCode.Space);

            if (waiting && ballBody.linearVelocity.magnitude > 0f)
            {
                Console.WriteLine($"frame {frame}: launched at speed {level.ball.CurrentSpeed:F2}, velocity {ballBody.linearVelocity}");
                // Only after the first launch is the left arrow held, until the next frame that is
                // a multiple of 60.
                if (++launches == 1)
                {
                    Input.Press(KeyCode.LeftArrow);
                }
            }

            if (launches == 1 && Input.GetKey(KeyCode.LeftArrow) && frame % 60 == 0)
            {
                Input.Release(KeyCode.LeftArrow);
                Console.WriteLine($"frame {frame}: steered left, velocity {ballBody.linearVelocity}");
            }

            if (hit != null)
            {
                Console.WriteLine($"frame {frame}: ball hit {hit}; speed {level.ball.CurrentSpeed:F2}, velocity {ballBody.linearVelocity}, " +
                    $"lives {level.gameManager.health}, bricks left {level.BricksLeft}");
            }

            foreach (GameObject panel in new[] { level.gameManager.levelCompletePanel, level.gameManager.gameOverPanel })
            {
                if (panel.activeSelf)
                {
                    Console.WriteLine($"frame {frame}: {panel.name} shows; MaxUnlockedWorld {PlayerPrefs.GetInt("MaxUnlockedWorld", 1)}");
                    return;
                }
            }
        }

        Console.WriteLine($"frame limit reached: lives {level.gameManager.health}, bricks left {level.BricksLeft}");
    }
}
