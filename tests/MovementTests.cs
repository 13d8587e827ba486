using UnityEngine;
using Xunit;

public class MovementTests : Game
{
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
}
