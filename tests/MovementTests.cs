/*
 * Plays the level by holding keys for counted frames, then checks the cat's body, the
 * CharacterMovement flags and events, animator states, the camera and sounds against the movement
 * rules: run speed and friction, jump height, coyote time, wall hang and kick, gliding and the
 * updraft, bounce hits, and what Progression unlocks allow. The positions passed to Place are
 * level spots these tests depend on: x -6 moving left reaches a wall, x 68 moving right reaches
 * another, x 40.3 is just before a ledge, x 30 at height 4.5 is above a bouncable, and x 53.5 is
 * in an updraft. Most tests start with StartLevel, so they run in scene 1 after the menu clicks
 * and five settling frames.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MovementTests : Game
{
    /// <summary>Runs right on the ground, hits, and gives the speed after the turnaround bounce.</summary>
    static float HitWhileRunning(Level level, KeyCode right)
    {
        Run(20, right);
        Run(1, right, KeyCode.J);
        Host.Frames(6);
        return level.body.velocity.x;
    }

    /// <summary>
    /// Only animator layer 0 is checked.
    /// </summary>
    static bool Playing(Level level, string state) => level.cat.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

    /// <summary>Runs frames until the cat stands again, and gives the highest point on the way.</summary>
    static float Peak(Level level)
    {
        float peak = level.body.position.y;
        // The loop always runs at least three frames, so the cat has left the ground before
        // IsGrounded can end it, and it stops after 200 frames at most.
        for (int i = 0; i < 200 && (i < 3 || !Movement(level).IsGrounded); i++)
        {
            Host.Frame();
            peak = System.Math.Max(peak, level.body.position.y);
        }
        // Two more frames pass after landing before the caller reads landing counts.
        Host.Frames(2);
        return peak;
    }

    [Fact]
    public void RunSpeedsUpToMaxSpeedThenSlowsByStopFriction()
    {
        Level level = StartLevel();
        Run(10, KeyCode.D);
        // After ten frames the cat is still speeding up; after thirty the speed is held at the cap
        // of 8.
        Assert.InRange(level.body.velocity.x, 3f, 7.9f);
        Run(20, KeyCode.D);
        Assert.Equal(8f, level.body.velocity.x, 3);

        Host.Frames(2);
        float before = level.body.velocity.x;
        Host.Frame();
        // Once the key is released, each frame keeps 0.99 to the tenth power, about 0.904, of the
        // previous frame's speed; for example 8 becomes about 7.24 one frame later.
        Assert.Equal(Mathf.Pow(.99f, 10), level.body.velocity.x / before, 3);
        Assert.True(level.body.velocity.x < 7.5f);
    }

    [Fact]
    public void JumpLeavesAtJumpVelocityHoldingGoesHigherAndLandingRaisesItsEvents()
    {
        Level level = StartLevel();
        var landings = new List<float>();
        int lands = 0, leaves = 0;
        Movement(level).onLand.AddListener(() => lands++);
        Movement(level).onLeaveGround.AddListener(() => leaves++);
        Movement(level).onlandWithSpeed.AddListener(landings.Add);

        // A single frame of Space must leave the ground at between 7 and 8 upward. The 0.5 taken
        // off each peak is the y the cat stands at, as used by Place and the respawn point, so
        // tapped and held are heights gained.
        Run(1, KeyCode.Space);
        Assert.InRange(level.body.velocity.y, 7f, 8f);
        float tapped = Peak(level) - 0.5f;
        // The held Space also starts the second jump, since no separate tap is sent; that jump
        // must climb at least 0.3 higher than the tapped one.
        Host.Hold(KeyCode.Space);
        float held = Peak(level) - 0.5f;
        Host.Release(KeyCode.Space);

        Assert.True(held > tapped + 0.3f, $"held {held}, tapped {tapped}");
        // Two jumps must give exactly two leave events and two landings, each landing reporting a
        // speed above 5.
        Assert.Equal(2, lands);
        Assert.Equal(2, leaves);
        Assert.Equal(2, landings.Count);
        Assert.All(landings, speed => Assert.True(speed > 5));
    }

    [Fact]
    public void CoyoteJumpJustAfterLeavingALedge()
    {
        Level level = StartLevel();
        // Moving right at 8 from x 40.3, the cat runs off the ledge; the loop stops on its first
        // frame in the air, and a jump there must still leave at more than 6 upward.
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
        // Moving left from x -6 with A held for eight frames, the cat reaches the wall and hangs;
        // its y stays fixed to four places for five frames, then within fifteen more frames it has
        // slid down by more than 0.05.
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

        // Two frames of Space end the hang and kick right at more than 6 and up at more than 4;
        // one frame later, another Space must leave the x speed below the kick.
        Run(2, KeyCode.Space);
        Assert.False(Movement(level).wallHanging);
        Assert.True(level.body.velocity.x > 6);
        Assert.True(level.body.velocity.y > 4);
        float kicked = level.body.velocity.x;
        Host.Frame();
        Run(1, KeyCode.Space);
        Assert.True(level.body.velocity.x < kicked);

        // The right wall is tested with glide unlocked: the kick there goes left faster than -6
        // and must not start a glide, even though Space is pressed in the air.
        Progression.Instance.UnlockGlide();
        Place(level, 68, 4, 6);
        Run(8, KeyCode.D);
        Host.Frames(20);
        Run(2, KeyCode.A);
        Run(1, KeyCode.Space);
        kicked = level.body.velocity.x;
        Assert.True(kicked < -6);
        Assert.False(Movement(level).isGliding);
        Host.Frame();
        Run(1, KeyCode.Space);
        Assert.True(level.body.velocity.x > kicked);
    }

    [Fact]
    public void GlideFlattensTheFallIsSteeredAndPushedUpByTheUpdraft()
    {
        Level level = StartLevel();
        Progression.Instance.UnlockGlide();
        // The same start, at (20, 10) moving right at 4, runs twice: a plain twenty-frame fall
        // gives a reference y speed, then the glide must fall at less than a third of it. For
        // example, a fall at -9 allows a glide no faster than -3, while x stays above 3.
        Place(level, 20, 10, 4);
        Host.Frames(20);
        float falling = level.body.velocity.y;
        Place(level, 20, 10, 4);
        Host.Hold(KeyCode.Space);
        Host.Frames(20);
        Assert.True(Movement(level).isGliding);
        Assert.True(level.body.velocity.y > falling / 3, $"gliding {level.body.velocity.y}, falling {falling}");
        Assert.True(level.body.velocity.x > 3);

        // Run releases its keys, so Space is held again after each Run to keep gliding; once
        // up-down is unlocked, W must give a y speed more than 1 above S.
        Progression.Instance.UnlockGlideUpdown();
        Run(10, KeyCode.Space, KeyCode.W);
        Host.Hold(KeyCode.Space);
        float up = level.body.velocity.y;
        Run(10, KeyCode.Space, KeyCode.S);
        Host.Hold(KeyCode.Space);
        Assert.True(up > level.body.velocity.y + 1, $"up {up}, down {level.body.velocity.y}");

        // Falling at -2 inside the updraft, ten frames must turn the y speed upward; releasing
        // Space ends the glide within one frame.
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
        // A J hit above the bouncable must raise onBounce exactly once within 20 frames. The
        // position then holds still for two frames, and once the cat moves up its y speed equals
        // the reported bounce plus 3; for example, a bounce of 4 leaves at 7.
        Place(level, 30, 4.5f);
        Host.Frames(3);
        Run(1, KeyCode.J);
        for (int i = 0; i < 20 && bounces.Count == 0; i++) Host.Frame();
        Assert.Single(bounces);
        Assert.True(bounces[0] > 2);
        Vector2 frozen = level.body.position;
        Host.Frames(2);
        Assert.Equal(frozen, level.body.position);
        for (int i = 0; i < 10 && level.body.velocity.y <= 0; i++) Host.Frame();
        Assert.Equal(bounces[0] + 3, level.body.velocity.y, 2);

        // Thirty frames let the cat settle on the ground at the start before the running hit,
        // which must turn it back to below -5.
        Place(level, 0, 0.5f);
        Host.Frames(30);
        Assert.True(HitWhileRunning(level, KeyCode.D) < -5);
    }

    [Fact]
    public void CameraFollowsFartherBackWithSpeedAndEachUnlockUpToItsCap()
    {
        Level level = StartLevel();
        Transform camera = level.camera.transform;
        Host.Frames(30);
        // Standing still, the camera rests at z -10 above x 0; after 40 frames at full speed it
        // has pulled back to -14 and leads the cat by 1 to 2 on x.
        Assert.Equal(-10, camera.position.z, 1);
        Assert.Equal(0, camera.position.x, 1);
        Run(40, KeyCode.D);
        Assert.Equal(-14, camera.position.z, 1);
        Assert.InRange(camera.position.x - level.body.position.x, 1f, 2f);

        Host.Frames(60);
        // After all four unlocks, the cat at rest gets the same z of -14 it had at full speed,
        // with the camera centred on its x; placed high at (-20, 60), the camera settles at -19.
        Progression.Instance.UnlockWallJump();
        Progression.Instance.UnlockBounce();
        Progression.Instance.UnlockGlide();
        Progression.Instance.UnlockGlideUpdown();
        Host.Frames(30);
        Assert.Equal(-14, camera.position.z, 1);
        Assert.Equal(level.body.position.x, camera.position.x, 1);

        Place(level, -20, 60);
        Host.Frames(60);
        Assert.Equal(-19, camera.position.z, 1);
    }

    [Fact]
    public void AnimatorPlaysTheStateTheMovementCallsFor()
    {
        Level level = StartLevel();
        Animator animator = level.cat.GetComponent<Animator>();
        SpriteRenderer sprite = level.cat.GetComponent<SpriteRenderer>();
        // Running left plays Running at animator speed 1.5 and flips the sprite; running right and
        // then standing gives Idle unflipped. The blocks after that reuse the wall, bouncable and
        // glide placements to reach WallHang, TryHit then LandHit, and the glide state chosen by
        // no key, W or S.
        Assert.True(Playing(level, "Idle"));
        Run(30, KeyCode.A);
        Assert.True(Playing(level, "Running"));
        Assert.Equal(1.5f, animator.speed);
        Assert.True(sprite.flipX);
        Run(30, KeyCode.D);
        Host.Frames(60);
        Assert.True(Playing(level, "Idle"));
        Assert.False(sprite.flipX);

        Run(2, KeyCode.Space);
        Assert.True(Playing(level, "Jumping"));
        Host.Frames(15);
        Assert.True(Playing(level, "Falling"));

        Progression.Instance.UnlockWallJump();
        Place(level, -6, 4, -6);
        Run(10, KeyCode.A);
        Assert.True(Playing(level, "WallHang"));

        Progression.Instance.UnlockBounce();
        Place(level, 30, 4.5f);
        Host.Frames(3);
        Run(1, KeyCode.J);
        Assert.True(Playing(level, "TryHit"));
        Host.Frames(8);
        Assert.True(Playing(level, "LandHit"));

        Progression.Instance.UnlockGlide();
        Progression.Instance.UnlockGlideUpdown();
        Place(level, 20, 10, 4);
        Host.Hold(KeyCode.Space);
        Host.Frames(3);
        Assert.True(Playing(level, "GlideNeutral"));
        Run(2, KeyCode.Space, KeyCode.W);
        Assert.True(Playing(level, "GlideUp"));
        Run(2, KeyCode.Space, KeyCode.S);
        Assert.True(Playing(level, "GlideDown"));
    }

    [Fact]
    public void PlayerSoundsFollowRunningJumpsLandingsBouncesAndPurrByChance()
    {
        Level level = StartLevel();
        PlayerSoundManager sounds = PlayerSoundManager.Instance;
        // The private AudioSources are read by field name; the running source is unmuted only
        // while the cat runs.
        AudioSource running = Get<AudioSource>(sounds, "runningSource"), jump = Get<AudioSource>(sounds, "jumpSource");
        Assert.True(running.mute);
        Host.Hold(KeyCode.D);
        Host.Frames(5);
        Assert.False(running.mute);
        Host.Frames(25);
        Host.Release(KeyCode.D);
        Host.Frames(60);
        Assert.True(running.mute);

        Run(1, KeyCode.Space);
        // A jump from standing has pitch 1, and a running jump has 1 plus the x speed over 20. Six
        // frames of speeding up give 1.1 to 1.25, and the full speed of 8 gives 1.3. A landing
        // from a standing jump sets the land volume to 7.5 / 20, about 0.375, checked to one
        // place.
        Assert.Equal(1f, jump.pitch, 2);
        Assert.Contains("Sounds plays Jump", log);
        Host.Frames(40);
        Assert.Equal(7.5f / 20, Get<AudioSource>(sounds, "landSource").volume, 1);
        Run(6, KeyCode.D);
        Run(1, KeyCode.D, KeyCode.Space);
        Assert.Equal(1 + level.body.velocity.x / 20, jump.pitch, 2);
        Assert.InRange(jump.pitch, 1.1f, 1.25f);
        Host.Frames(40);
        Run(30, KeyCode.D);
        Run(1, KeyCode.D, KeyCode.Space);
        Assert.Equal(1.3f, jump.pitch, 3);

        Progression.Instance.UnlockBounce();
        float bounce = 0;
        level.cat.GetComponentInChildren<Hitting>().onBounce.AddListener(speed => bounce = speed);
        Place(level, 30, 4.5f);
        Host.Frames(3);
        Run(1, KeyCode.J);
        Host.Frames(10);
        Assert.True(bounce > 5);
        // Bounce volume is 0.3 plus 0.05 for each unit of bounce speed; for example, a bounce of 6
        // gives 0.6.
        Assert.Equal(0.3f + bounce * 0.05f, Get<AudioSource>(sounds, "bounceSource").volume, 3);
        Assert.Contains("Sounds plays Boing", log);

        Assert.DoesNotContain("Sounds plays Prr", log);
        // No purr has been logged up to this point; setting jumpPrrChance to 1 makes the next jump
        // purr, once 60 frames have let the cat land.
        Host.Set(sounds, "jumpPrrChance", 1f);
        Host.Frames(60);
        Run(1, KeyCode.Space);
        Assert.Contains("Sounds plays Prr", log);
    }

    [Fact]
    public void NewInputsMoveJumpAndBounceThroughPlayerControls()
    {
        // NewInputs is set before StartLevel, so the cat gets the NewInputs component and no
        // PlayerInput. After disabling and enabling it, one Space press must still give exactly
        // one onJump, and RightArrow must work as a run key for the hit.
        Scenes.NewInputs = true;
        Level level = StartLevel();
        Assert.Null(level.cat.GetComponent<PlayerInput>());
        Run(30, KeyCode.D);
        Assert.Equal(8f, level.body.velocity.x, 3);
        Host.Frames(60);
        int jumps = 0;
        Movement(level).onJump.AddListener(() => jumps++);
        level.cat.GetComponent<NewInputs>().enabled = false;
        level.cat.GetComponent<NewInputs>().enabled = true;
        Run(1, KeyCode.Space);
        Assert.True(level.body.velocity.y > 6);
        Assert.Equal(1, jumps);
        Host.Frames(40);

        Progression.Instance.UnlockBounce();
        Assert.True(HitWhileRunning(level, KeyCode.RightArrow) < -5);
    }

    [Fact]
    public void QwopKeysTurnEachLegsMotorEitherWay()
    {
        // The body stays inactive until the legs and the strength have been set through Host.Set.
        // Q and P drive the back leg at -100 and the front at +100, W and O the reverse, and a
        // frame with no keys sets both motors to 0.
        var body = new GameObject("Body");
        body.SetActive(false);
        HingeJoint2D back = new GameObject("Back").AddComponent<HingeJoint2D>(), front = new GameObject("Front").AddComponent<HingeJoint2D>();
        back.transform.parent = body.transform;
        front.transform.parent = body.transform;
        QWOPController controller = body.AddComponent<QWOPController>();
        Host.Set(controller, "backLeg", back);
        Host.Set(controller, "frontLeg", front);
        Host.Set(controller, "muscleStrength", 100f);
        body.SetActive(true);

        Run(1, KeyCode.Q, KeyCode.P);
        Assert.Equal(-100, back.motor.motorSpeed);
        Assert.Equal(100, front.motor.motorSpeed);
        Run(1, KeyCode.W, KeyCode.O);
        Assert.Equal(100, back.motor.motorSpeed);
        Assert.Equal(-100, front.motor.motorSpeed);
        Host.Frame();
        Assert.Equal(0, back.motor.motorSpeed);
        Assert.Equal(0, front.motor.motorSpeed);
    }

    [Fact]
    public void AbilitiesDoNothingBeforeTheirUnlock()
    {
        Level level = StartLevel();
        // With nothing unlocked, the wall, glide and hit placements do nothing: no hang, no glide,
        // J sets no tryingHit, and no bounce is raised. Once only glide is unlocked, W while
        // gliding leaves vertDir at 0.
        Place(level, -6, 4, -6);
        Run(10, KeyCode.A);
        Assert.False(Movement(level).wallHanging);

        Place(level, 20, 10, 4);
        Run(10, KeyCode.Space);
        Assert.False(Movement(level).isGliding);

        int bounces = 0;
        level.cat.GetComponentInChildren<Hitting>().onBounce.AddListener(speed => bounces++);
        Place(level, 30, 4.5f);
        Host.Frames(3);
        Run(1, KeyCode.J);
        Assert.False(level.cat.GetComponentInChildren<Hitting>().tryingHit);
        Host.Frames(10);
        Assert.Equal(0, bounces);

        Progression.Instance.UnlockGlide();
        Place(level, 20, 10, 4);
        Run(10, KeyCode.Space, KeyCode.W);
        Assert.True(Movement(level).isGliding);
        Assert.Equal(0, Movement(level).vertDir);
    }

    [Fact]
    public void SameWallAgainNeedsAGroundTouchOrTheOtherWall()
    {
        Level level = StartLevel();
        Progression.Instance.UnlockWallJump();
        Place(level, -6, 4, -6);
        Run(10, KeyCode.A);
        Run(2, KeyCode.Space);
        Assert.True(level.body.velocity.x > 6);

        // Coming back to the left wall after kicking off it, without touching the ground, gives no
        // hang, while the right wall still hangs. After forty frames standing at x 60, that same
        // right wall hangs again.
        Place(level, -6, 4, -6);
        Run(10, KeyCode.A);
        Assert.False(Movement(level).wallHanging);

        Place(level, 68, 4, 6);
        Run(10, KeyCode.D);
        Assert.True(Movement(level).wallHanging);
        Run(2, KeyCode.Space);

        Place(level, 60, 4, 6);
        Host.Frames(40);
        Place(level, 68, 4, 6);
        Run(10, KeyCode.D);
        Assert.True(Movement(level).wallHanging);
    }

    [Fact]
    public void NoCoyoteJumpOnceCoyoteTimeHasPassed()
    {
        Level level = StartLevel();
        Place(level, 40.3f, 0.5f, 8);
        while (Movement(level).IsGrounded) Host.Frame();
        // Six more frames in the air before Space and the jump is refused, so the y speed stays
        // below zero.
        Host.Frames(6);
        Run(1, KeyCode.Space);
        Assert.True(level.body.velocity.y < 0);
    }
}
