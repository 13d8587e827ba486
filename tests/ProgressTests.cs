/*
 * Checks what lasts through a death or a restart: respawning after the death zone or a fall,
 * checkpoints, the cashew pickup, the JSON save file in the test's save folder, the unlock
 * triggers and the intro cutscene. It also checks small level scripts for birds, wind, updraft
 * effects, sprite rotation and collision events. Saved reads the file from disk on every call, so
 * it sees only what has been written, while SaveSystem.data is the copy in memory. Restart keeps
 * the save folder, so the StartLevel that follows shows what the game loads back.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.VFX;
using Xunit;

public class ProgressTests : Game
{
    SaveData Saved() => JsonUtility.FromJson<SaveData>(File.ReadAllText(Path.Combine(saveFolder, "SaveFile.json")));

    static bool Active(GameObject checkpoint) => checkpoint.GetComponent<Animator>().GetBool("Active");

    [Fact]
    public void DeathInTheDeathZoneOrBelowTheLevelMovesTheCatBackToTheRespawnPoint()
    {
        Level level = StartLevel();
        var death = level.cat.GetComponent<TheInevitabilityOfDeath>();
        int deaths = 0, respawns = 0;
        death.onDeath.AddListener(() => deaths++);
        death.onRespawn.AddListener(() => respawns++);

        // Dropping at x 42 from height 3 falls into the death zone: onDeath fires and the body
        // turns kinematic. Ten frames later it is between x 1 and 41 on its way back, and twenty
        // more put it on the respawn point (0, 0.5) with physics back on.
        Place(level, 42, 3);
        for (int i = 0; i < 60 && deaths == 0; i++) Host.Frame();
        Assert.True(deaths > 0);
        Assert.True(level.body.isKinematic);
        Host.Frames(10);
        Assert.InRange(level.body.position.x, 1, 41);
        Host.Frames(20);
        Assert.Equal(new Vector2(0, 0.5f), level.body.position);
        Assert.True(respawns > 0);
        Assert.False(level.body.isKinematic);

        deaths = 0;
        // Falling far below the level, to y -99, is also a death.
        Place(level, -20, -99);
        Host.Frames(60);
        Assert.True(deaths > 0);
        Assert.Equal(new Vector2(0, 0.5f), level.body.position);
    }

    [Fact]
    public void CheckpointBecomesActiveTheRespawnPointAndTheSavedStart()
    {
        Level level = StartLevel();
        int activations = 0;
        // onActivate is private, so it is read through Get.
        Get<UnityEvent>(level.checkpoints[1].GetComponent<CheckPoint>(), "onActivate").AddListener(() => activations++);
        Assert.False(Active(level.checkpoints[1]));
        // Running right from x 18 crosses checkpoint 1 once. It activates, moves the respawn point
        // to (20, 0.5), and the file records it as the last checkpoint with checkpoints 0 and 1
        // active.
        Place(level, 18, 0.5f);
        Run(30, KeyCode.D);
        Assert.Equal(1, activations);
        Assert.True(Active(level.checkpoints[1]));
        Assert.Equal(new Vector2(20, 0.5f), level.cat.GetComponent<TheInevitabilityOfDeath>().respawnPosition);
        Assert.Equal(1, Saved().lastCheckPoint);
        Assert.Equal(new List<int> { 0, 1 }, Saved().activatedCheckpoints);

        Restart();
        level = StartLevel();
        Assert.Equal(20, level.body.position.x, 1);
        Assert.True(Active(level.checkpoints[0]) && Active(level.checkpoints[1]));
    }

    [Fact]
    public void CashewFollowsGoesBackOnDeathIsBankedAtACheckpointAndHiddenNextStart()
    {
        Level level = StartLevel();
        Transform cashew = level.cashew.transform;
        // Picked up at x 10, the cashew trails the cat back left to below 9.9; a death puts it
        // back at x 10. Ninety frames of running from x 9 bank its id 0 both in memory and on
        // disk, so after a restart the cashew is inactive.
        Place(level, 9, 0.5f);
        Run(8, KeyCode.D);
        Run(10, KeyCode.A);
        Assert.True(cashew.position.x < 9.9f);

        Place(level, 42, 3);
        Host.Frames(60);
        Assert.Equal(10, cashew.position.x, 3);

        Place(level, 9, 0.5f);
        Run(90, KeyCode.D);
        Assert.Contains(0, SaveSystem.data.collectedCashews);
        Assert.Contains(0, Saved().collectedCashews);

        Restart();
        level = StartLevel();
        Assert.False(level.cashew.activeSelf);
    }

    [Fact]
    public void SaveFileIsMadeAtTheFirstStartReadAtTheNextAndClearDataResetsIt()
    {
        string file = Path.Combine(saveFolder, "SaveFile.json");
        // The file exists before any level starts. A change saved with DoSave, and an unlock
        // through Progression without DoSave, are both on disk one frame later.
        Assert.True(File.Exists(file));
        Assert.False(Saved().unlockedGlide);
        StartLevel();
        SaveSystem.data.unlockedGlide = true;
        SaveSystem.DoSave();
        Host.Frame();
        Assert.True(Saved().unlockedGlide);
        Progression.Instance.UnlockWallJump();
        Progression.Instance.UnlockBounce();
        Host.Frame();
        Assert.True(Saved().unlockedBounce);

        Restart();
        // After the restart, glideUnlocked is loaded from the file; ClearData resets the data in
        // memory.
        Assert.True(SaveSystem.data.unlockedGlide);
        Assert.True(Progression.Instance.glideUnlocked);
        SaveSystem.instance.ClearData();
        Assert.False(SaveSystem.data.unlockedGlide);
    }

    [Fact]
    public void UnlockTriggersUnlockSaveAndLoadOnTheNextStart()
    {
        Level level = StartLevel();
        // The trigger at x 10 and height 15.5 unlocks wall jump but not bounce; the loop then
        // visits x 12, 14 and 16, after which all four flags are on disk and the wall hang works
        // in play.
        Place(level, 10, 15.5f);
        Host.Frames(5);
        Assert.True(Progression.Instance.wallJumpUnlocked);
        Assert.False(Progression.Instance.bounceUnlocked);
        for (int x = 12; x <= 16; x += 2)
        {
            Place(level, x, 15.5f);
            Host.Frames(5);
        }
        Assert.True(Saved().unlockedWallJump && Saved().unlockedBounce && Saved().unlockedGlide && Saved().unlockedUpDown);
        Place(level, -6, 4, -6);
        Run(10, KeyCode.A);
        Assert.True(Movement(level).wallHanging);

        Restart();
        Progression progression = Progression.Instance;
        Assert.True(progression.wallJumpUnlocked && progression.bounceUnlocked && progression.glideUnlocked && progression.glideUpDownUnlocked);
    }

    [Fact]
    public void IntroCutsceneRunsUntilItIsFinished()
    {
        Level level = StartLevel();
        GameObject cutscene = level.cutscene;
        Collider2D hitBox = level.cat.GetComponentInChildren<Hitting>().GetComponent<Collider2D>();
        int starts = 0;
        cutscene.GetComponent<CutsceneManager>().onStartCutscene.AddListener(() => starts++);
        Assert.True(cutscene.GetComponent<Animator>().enabled);

        // The cutscene steps are called by name with SendMessage. Starting one disables the cat's
        // hit box and sets the static playingCutscene; ending it restores both, and the finished
        // flag is on disk one frame later, so on the next start the cutscene's Animator is
        // disabled.
        cutscene.SendMessage("StartIntroCutscene");
        Assert.Equal(1, starts);
        Assert.True(CutsceneManager.playingCutscene);
        Assert.False(hitBox.enabled);
        cutscene.SendMessage("PlayOof");
        Assert.Contains("Cutscene plays Oof", log);
        cutscene.SendMessage("EndIntroCutscene");
        Assert.False(CutsceneManager.playingCutscene);
        Assert.True(hitBox.enabled);
        Host.Frame();
        Assert.True(Saved().finishedIntroCutscene);

        Restart();
        Assert.False(StartLevel().cutscene.GetComponent<Animator>().enabled);
    }

    [Fact]
    public void BirdClipsPlayAtRandomDelaysVolumesAndPans()
    {
        Level level = StartLevel();
        var times = new List<float>();
        var volumes = new List<float>();
        var pans = new List<float>();
        AudioSource source = level.birds.GetComponent<AudioSource>();
        // Each "Birds plays" log line records the time, volume and pan. Over 1500 frames the first
        // clip must come between 2 and 6.05 seconds, each gap must be about 2 to 6 seconds,
        // volumes must fall in 0.2 to 0.6 and pans in -1 to 1, with more than one distinct value
        // of each and both clips heard.
        Application.logMessageReceived += (message, stack, type) => {
            if (!message.StartsWith("Birds plays ")) return;
            times.Add(Time.timeSinceLevelLoad);
            volumes.Add(source.volume);
            pans.Add(source.panStereo);
        };
        Host.Frames(1500);
        Assert.InRange(times.Count, 5, 15);
        Assert.InRange(times[0], 2, 6.05f);
        for (int i = 1; i < times.Count; i++) Assert.InRange(times[i] - times[i - 1], 1.99f, 6.05f);
        Assert.All(volumes, volume => Assert.InRange(volume, 0.2f, 0.6f));
        Assert.All(pans, pan => Assert.InRange(pan, -1, 1));
        Assert.True(new HashSet<float>(volumes).Count > 1 && new HashSet<float>(pans).Count > 1);
        Assert.Contains(log, message => message == "Birds plays Tweet");
        Assert.Contains(log, message => message == "Birds plays Chirp");
    }

    [Fact]
    public void WindOffsetFollowsTimeAndPosition()
    {
        Level level = StartLevel();
        Assert.Equal(0.3f, level.wind.GetComponent<Animator>().GetFloat("CycleOffset"), 3);
        var wind = new GameObject("Wind2");
        wind.transform.position = new Vector3(7, 0, 0);
        Animator animator = wind.AddComponent<Animator>();
        wind.AddComponent<WindItem>();
        // The offset is (t × 10 + x) mod 10, over 10, with t read before the frame; for example, x
        // 7 at t 0.5 gives 12 % 10 / 10 = 0.2.
        float time = Time.timeSinceLevelLoad;
        Host.Frame();
        Assert.Equal((time * 10 + 7) % 10 / 10, animator.GetFloat("CycleOffset"), 3);
    }

    [Fact]
    public void UpdraftParticlesAreSizedFromTheBox()
    {
        VisualEffect effect = StartLevel().updraft.GetComponent<VisualEffect>();
        // GetFloat returns 0 for a name that was never set, so each value must have been written
        // by the updraft.
        Assert.Equal(2, effect.GetFloat("Width"));
        Assert.Equal(4, effect.GetFloat("Height"));
        Assert.Equal(16, effect.GetFloat("SpawnRate"));
    }

    [Fact]
    public void SpriteKeepsItsRotationWhenTheCatTurns()
    {
        Level level = StartLevel();
        // This rotation is a quarter turn about z, and the child sprite turns with it at first;
        // one frame later the sprite is back at the identity rotation.
        level.cat.transform.rotation = new Quaternion(0, 0, 0.7071f, 0.7071f);
        Assert.Equal(0.7071f, level.sprite.transform.rotation.z, 3);
        Host.Frame();
        Assert.Equal(0, level.sprite.transform.rotation.z, 3);
        Assert.Equal(1, level.sprite.transform.rotation.w, 3);
    }

    [Fact]
    public void CollisionEventsRaiseForAnyTagOrOnlyTheRequiredTags()
    {
        Level level = StartLevel();
        var any = new GameObject("Any");
        any.transform.position = new Vector3(5, 0.5f, 0);
        any.AddComponent<BoxCollider2D>().isTrigger = true;
        var events = any.AddComponent<CollisionEvents>();
        var raised = new List<string>();
        events.onTriggerEnterEvent.AddListener(() => raised.Add("enter"));
        events.onTriggerStayEvent.AddListener(() => raised.Add("stay"));
        events.onTriggerExitEvent.AddListener(() => raised.Add("exit"));
        events.onCollisionEnterEvent.AddListener(() => raised.Add("collision"));
        // With no required tag, running through the trigger at x 5 raises enter, stay and exit;
        // once Player is required, the same run raises only a single enter.
        Place(level, 3.5f, 0.5f);
        Run(40, KeyCode.D);
        Assert.Contains("enter", raised);
        Assert.Contains("stay", raised);
        Assert.Contains("exit", raised);

        raised.Clear();
        Host.Set(events, "requiredTag", new[] { "Player" });
        Place(level, 3.5f, 0.5f);
        Run(40, KeyCode.D);
        Assert.Single(raised, "enter");

        raised.Clear();
        var untagged = new GameObject("Untagged").AddComponent<Collider>();
        var player = new GameObject("Player") { tag = "Player" }.AddComponent<Collider>();
        // Calling the 3D handlers directly, the untagged trigger adds nothing, the Player trigger
        // adds enter, and the collision from the untagged collider adds collision, giving exactly
        // that list.
        any.SendMessage("OnTriggerEnter", untagged);
        any.SendMessage("OnTriggerEnter", player);
        any.SendMessage("OnCollisionEnter", new Collision { collider = untagged });
        Assert.Equal(new List<string> { "enter", "collision" }, raised);
    }

    [Fact]
    public void CheckpointActivatedTwiceIsSavedOnce()
    {
        Level level = StartLevel();
        // Visiting checkpoint 1, then the start, then checkpoint 1 again leaves lastCheckPoint at
        // 1 and lists 1 only once in the saved checkpoints.
        Place(level, 20, 0.5f);
        Host.Frames(3);
        Place(level, 0, 0.5f);
        Host.Frames(3);
        Place(level, 20, 0.5f);
        Host.Frames(3);
        Assert.Equal(1, SaveSystem.data.lastCheckPoint);
        Assert.Equal(new List<int> { 0, 1 }, Saved().activatedCheckpoints);
    }
}
