using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MovementTests : Game
{
    static void Place(Level level, float x, float y, float vx = 0, float vy = 0)
    {
        level.body.position = new Vector2(x, y);
        level.body.velocity = new Vector2(vx, vy);
    }

    static CharacterMovement Movement(Level level) => level.cat.GetComponent<CharacterMovement>();

    /// <summary>Runs frames until the cat stands again, and gives the highest point on the way.</summary>
    static float Peak(Level level)
    {
        float peak = level.body.position.y;
        for (int i = 0; i < 200 && (i < 3 || !Movement(level).IsGrounded); i++)
        {
            Host.Frame();
            peak = System.Math.Max(peak, level.body.position.y);
        }
        Host.Frames(2);
        return peak;
    }

    [Fact]
    public void RunSpeedsUpToMaxSpeedThenSlowsByStopFriction()
    {
        Level level = StartLevel();
        Run(10, KeyCode.D);
        Assert.InRange(level.body.velocity.x, 3f, 7.9f);
        Run(20, KeyCode.D);
        Assert.Equal(8f, level.body.velocity.x, 3);

        Host.Frames(2);
        float before = level.body.velocity.x;
        Host.Frame();
        Assert.Equal(Mathf.Pow(.99f, 10), level.body.velocity.x / before, 3);
        Assert.True(level.body.velocity.x < 7.5f);
    }

    [Fact]
    public void JumpLeavesAtJumpVelocityHoldingGoesHigherAndLandingRaisesItsEvents()
    {
        Level level = StartLevel();
        var landings = new List<float>();
        int lands = 0;
        Movement(level).onLand.AddListener(() => lands++);
        Movement(level).onlandWithSpeed.AddListener(landings.Add);

        Run(1, KeyCode.Space);
        Assert.InRange(level.body.velocity.y, 7f, 8f);
        float tapped = Peak(level) - 0.5f;
        Host.Hold(KeyCode.Space);
        float held = Peak(level) - 0.5f;
        Host.Release(KeyCode.Space);

        Assert.True(held > tapped + 0.3f, $"held {held}, tapped {tapped}");
        Assert.Equal(2, lands);
        Assert.Equal(2, landings.Count);
        Assert.All(landings, speed => Assert.True(speed > 5));
    }

    [Fact]
    public void CoyoteJumpJustAfterLeavingALedge()
    {
        Level level = StartLevel();
        Place(level, 40.3f, 0.5f, 8);
        while (Movement(level).IsGrounded) Host.Frame();
        Run(1, KeyCode.Space);
        Assert.True(level.body.velocity.y > 6);
    }

    [Fact]
    public void WallJumpHangsThenSlidesThenKicksAwayFromTheWall()
    {
        Level level = StartLevel();
        Progression.Instance.UnlockWallJump();
        Place(level, -6, 4, -6);
        Host.Hold(KeyCode.A);
        Host.Frames(8);
        Host.Release(KeyCode.A);
        Assert.True(Movement(level).wallHanging);
        Vector2 hanging = level.body.position;
        Host.Frames(5);
        Assert.Equal(hanging.y, level.body.position.y, 4);
        Host.Frames(15);
        Assert.True(level.body.position.y < hanging.y - 0.05f);

        Run(2, KeyCode.Space);
        Assert.False(Movement(level).wallHanging);
        Assert.True(level.body.velocity.x > 6);
        Assert.True(level.body.velocity.y > 4);
    }

    [Fact]
    public void GlideFlattensTheFallIsSteeredAndPushedUpByTheUpdraft()
    {
        Level level = StartLevel();
        Progression.Instance.UnlockGlide();
        Place(level, 20, 10, 4);
        Host.Frames(20);
        float falling = level.body.velocity.y;
        Place(level, 20, 10, 4);
        Host.Hold(KeyCode.Space);
        Host.Frames(20);
        Assert.True(Movement(level).isGliding);
        Assert.True(level.body.velocity.y > falling / 3, $"gliding {level.body.velocity.y}, falling {falling}");
        Assert.True(level.body.velocity.x > 3);

        Progression.Instance.UnlockGlideUpdown();
        Run(10, KeyCode.Space, KeyCode.W);
        Host.Hold(KeyCode.Space);
        float up = level.body.velocity.y;
        Run(10, KeyCode.Space, KeyCode.S);
        Host.Hold(KeyCode.Space);
        Assert.True(up > level.body.velocity.y + 1, $"up {up}, down {level.body.velocity.y}");

        Place(level, 53.5f, 4, 2, -2);
        Host.Frames(10);
        Assert.True(level.body.velocity.y > 0);
        Host.Release(KeyCode.Space);
        Host.Frame();
        Assert.False(Movement(level).isGliding);
    }

    [Fact]
    public void HitInTheAirBouncesOffABouncableAndOnTheGroundTurnsAround()
    {
        Level level = StartLevel();
        Progression.Instance.UnlockBounce();
        var bounces = new List<float>();
        level.cat.GetComponentInChildren<Hitting>().onBounce.AddListener(bounces.Add);
        Place(level, 30, 4.5f);
        Host.Frames(3);
        Run(1, KeyCode.J);
        for (int i = 0; i < 20 && bounces.Count == 0; i++) Host.Frame();
        Assert.Single(bounces);
        Assert.True(bounces[0] > 2);
        Host.Frames(2);
        Assert.Equal(Vector2.zero, level.body.velocity);
        for (int i = 0; i < 10 && level.body.velocity.y <= 0; i++) Host.Frame();
        Assert.Equal(bounces[0] + 3, level.body.velocity.y, 2);

        Place(level, 0, 0.5f);
        Host.Frames(30);
        Run(20, KeyCode.D);
        Run(1, KeyCode.D, KeyCode.J);
        Host.Frames(6);
        Assert.True(level.body.velocity.x < -5);
    }
}
