// Unity's part: builds scene 0 (menu) and scene 1 (level) as Unity would load them from their scene files.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using UnityEngine.VFX;

public class Menu
{
    public UIDocument main, play, settings;
    public PlayerControls controls;
}

public class Level
{
    public GameObject cat, camera, cutscene, birds, wind, updraft, bouncable, cashew, sprite;
    public GameObject[] checkpoints;
    public Rigidbody2D body;
}

public static class Scenes
{
    public const int WallLayer = 8;
    public static Menu Menu;
    public static Level Level;

    /// <summary>When set, the cat of scene 1 is driven by NewInputs instead of PlayerInput.</summary>
    public static bool NewInputs;

    /// <summary>The start: scene 0 is loaded, and each load builds its scene.</summary>
    public static void Start()
    {
        SceneManager.sceneLoaded += (scene, mode) => {
            if (scene.buildIndex == 0) BuildMenu();
            else BuildLevel();
        };
        SceneManager.LoadScene(0);
        Host.Frame();
    }

    static GameObject Make(string name, Transform parent, float x, float y, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        if (parent == null) go.SetActive(false);
        else go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>Adds a component and sets its serialized fields, given as name, value pairs.</summary>
    static T Add<T>(GameObject go, params object[] fields) where T : Component, new()
    {
        T c = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Host.Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false)
        => Add<BoxCollider2D>(go, "size", new Vector2(width, height), "isTrigger", trigger);

    static UIDocument Document(Transform parent, string view)
        => Add<UIDocument>(Make(view, parent, 0, 0), "visualTreeAsset", new VisualTreeAsset { path = Path.Combine(AppContext.BaseDirectory, "UI", view + ".uxml") });

    static AudioSource Source(GameObject go, string clip = null, bool mute = false)
        => Add<AudioSource>(go, "clip", clip == null ? null : new AudioClip(clip), "mute", mute);

    static void BuildMenu()
    {
        GameObject save = Make("SaveSystem", null, 0, 0);
        Add<SaveSystem>(save);
        GameObject progression = Make("Progression", null, 0, 0);
        Add<Progression>(progression);

        GameObject root = Make("Menu", null, 0, 0);
        var menu = new Menu { controls = new PlayerControls() };
        menu.main = Document(root.transform, "MainMenu");
        menu.play = Document(root.transform, "PlayMenu");
        menu.settings = Document(root.transform, "SettingsMenu");
        SceneChanger changer = Add<SceneChanger>(root);
        var start = new ButtonData { buttonName = "StartButton", targetState = MenuState.Play, onClick = new MenuStateEvent() };
        start.onClick.AddListener(state => changer.GoToGame());
        Add<UINavigator>(root, "startMenu", menu.main, "menuStates", new[] {
            new MenuStateData { state = MenuState.Main, menuElement = menu.main, buttons = new[] {
                new ButtonData { buttonName = "PlayButton", targetState = MenuState.Play },
                new ButtonData { buttonName = "SettingsButton", targetState = MenuState.Settings } } },
            new MenuStateData { state = MenuState.Play, menuElement = menu.play, buttons = new[] { start } },
            new MenuStateData { state = MenuState.Settings, menuElement = menu.settings } });
        Add<MenuEvents>(root, "mainMenu", menu.main, "settingsMenu", menu.settings, "playMenu", menu.play);
        Add<ControlSettings>(menu.settings.gameObject, "bindings", new[] {
            new MyInputBinding { action = PlayerAction.Jump, keyboardButtonName = "JumpButton", reference = InputActionReference.Create(menu.controls.Player.Jump) },
            new MyInputBinding { action = PlayerAction.Bounce, keyboardButtonName = "BounceButton", reference = InputActionReference.Create(menu.controls.Player.Bounce) } });

        Menu = menu;
        save.SetActive(true);
        progression.SetActive(true);
        root.SetActive(true);
    }

    static void BuildLevel()
    {
        var level = new Level();
        GameObject world = Make("World", null, 0, 0);
        Box(Make("Ground", world.transform, 16, -0.5f, "Hitable"), 48, 1);
        Box(Make("Ground2", world.transform, 57, -0.5f, "Hitable"), 26, 1);
        foreach (float x in new[] { -8f, 70f })
            Box(Make("Wall", world.transform, x, 10), 1, 20).gameObject.layer = WallLayer;
        Box(Make("Pit", world.transform, 42, -6, "Death"), 4, 2, true);
        level.updraft = Make("Updraft", world.transform, 55, 5, "Updraft");
        Box(level.updraft, 4, 8, true);
        Add<VisualEffect>(level.updraft);
        Add<Updraftparticles>(level.updraft);
        level.bouncable = Make("Bouncable", world.transform, 30, 3, "Bouncable");
        Box(level.bouncable, 2, 0.5f, true);

        GameObject checkpoints = Make("Checkpoints", null, 0, 0);
        Add<CheckpointManager>(checkpoints);
        level.checkpoints = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            level.checkpoints[i] = Make("CheckPoint" + i, checkpoints.transform, i * 20, 0.5f, "CheckPoint");
            Box(level.checkpoints[i], 1, 2, true);
            Add<Animator>(level.checkpoints[i]);
            Add<CheckPoint>(level.checkpoints[i]);
        }

        GameObject collectibles = Make("Collectibles", null, 0, 0);
        Add<CollectibleManager>(collectibles);
        level.cashew = Make("Cashew", collectibles.transform, 10, 0.5f);
        Box(level.cashew, 0.5f, 0.5f, true);
        Add<Collectible>(level.cashew);

        GameObject unlocks = Make("Unlocks", null, 0, 0);
        var calls = new UnityAction[] { () => Progression.Instance.UnlockWallJump(), () => Progression.Instance.UnlockBounce(),
            () => Progression.Instance.UnlockGlide(), () => Progression.Instance.UnlockGlideUpdown() };
        for (int i = 0; i < calls.Length; i++)
        {
            GameObject trigger = Make("Unlock" + i, unlocks.transform, 10 + 2 * i, 15);
            Box(trigger, 1, 1, true);
            Add<CollisionEvents>(trigger, "requiredTag", new[] { "Player" }).onTriggerEnterEvent.AddListener(calls[i]);
        }

        level.cat = BuildCat(level);

        level.camera = Make("Camera", null, 0, 0);
        Add<CameraFollowPlayer>(level.camera, "_player", level.cat, "_cameraBaseDist", 10f, "_cameraMaxDist", 15f, "cameraDistMult", 0.5f,
            "addedDistPerUnlock", 1f, "_lerpSpeed", 0.2f, "anticipatePlayerMult", 0.5f, "relativeTargetmoveSpeed", 5f, "anticipateMaxDist", 2f);

        level.cutscene = Make("Cutscene", null, 0, 0);
        Add<Animator>(level.cutscene).enabled = false;
        Source(level.cutscene);
        CutsceneManager cutscene = Add<CutsceneManager>(level.cutscene, "oofClip", new AudioClip("Oof"), "loserclip", new AudioClip("Loser"));
        PlayerAnimationStates states = level.cat.GetComponent<PlayerAnimationStates>();
        cutscene.onStartCutscene.AddListener(states.OnStartCutscene);
        cutscene.onEndcutscene.AddListener(states.OnEndCutscene);

        level.birds = Make("Birds", null, 0, 0);
        Source(level.birds);
        Add<BirdSounds>(level.birds, "clips", new[] { new AudioClip("Tweet"), new AudioClip("Chirp") },
            "minDelay", 2f, "maxDelay", 5f, "minVol", 0.2f, "maxVol", 0.6f);

        level.wind = Make("Wind", null, 3, 4);
        Add<Animator>(level.wind);
        Add<WindItem>(level.wind);

        Level = level;
        foreach (GameObject root in new[] { world, checkpoints, collectibles, unlocks, level.cat, level.camera, level.cutscene, level.birds, level.wind })
            root.SetActive(true);
    }

    static GameObject BuildCat(Level level)
    {
        GameObject cat = Make("Cat", null, 0, 0.5f, "Player");
        level.body = Add<Rigidbody2D>(cat, "gravityScale", 3f);
        BoxCollider2D box = Box(cat, 1, 1);
        Add<CharacterMovement>(cat, "_groundNormal", 0.7f, "_jumpVel", 8f, "_extendedJumpForce", 20f, "_extendedJumpTime", 0.2f,
            "_coyoteTime", 0.1f, "_maxFallSpeed", 20f, "_addedUpGravity", 5f, "_addedDownGravity", 10f,
            "_maxSpeed", 8f, "_stopFriction", 10f, "_acceleration", 0.5f,
            "_addedWallJumpVel", 6f, "wallSlideDrag", 5f, "wallSlideSpeedDecay", 10f, "vertWallJumpMultiplier", 4f, "wallhangTime", 0.3f,
            "glideStrength", 50f, "upHorizontal", 1f, "downHorizontal", 1f, "glideLeftRightAcc", 0.3f, "upDraftForce", 5000f,
            "doNotGlideLayerMask", (LayerMask)(1 << WallLayer));
        if (NewInputs) Add<NewInputs>(cat);
        else Add<PlayerInput>(cat, "_jump1", KeyCode.Space, "_left1", KeyCode.A, "_left2", KeyCode.LeftArrow, "_right1", KeyCode.D,
            "_right2", KeyCode.RightArrow, "_hit1", KeyCode.J, "glideUp1", KeyCode.W, "glideUp2", KeyCode.UpArrow, "glideDown1", KeyCode.S, "glideDown2", KeyCode.DownArrow);
        Add<TheInevitabilityOfDeath>(cat, "respawnLerpTime", 0.5f, "respawnCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)),
            "deathEffect", Add<VisualEffect>(cat));
        Add<Animator>(cat);
        Add<SpriteRenderer>(cat);

        GameObject hit = Make("Hit", cat.transform, 0, 0);
        BoxCollider2D hitBox = Box(hit, 1.2f, 1.2f, true);
        Add<Hitting>(hit, "hitTime", 0.3f, "freezetime", 0.1f, "addedBounceVel", 3f);
        Add<PlayerAnimationStates>(cat, "idleVel", 0.1f, "runningSpeedScale", 0.2f, "maxRunningAnimationSpeed", 1.5f,
            "disableCollidersInCutscene", new Collider2D[] { hitBox });

        GameObject sounds = Make("Sounds", hit.transform, 0, 0);
        Add<PlayerSoundManager>(sounds, "runningSource", Source(sounds, "Run", true), "jumpSource", Source(sounds, "Jump"),
            "prrSource", Source(sounds), "landSource", Source(sounds), "bounceSource", Source(sounds),
            "runningSpeedThreshold", 1f, "jumpPitchDivider", 20f, "maxJumpPitch", 1.3f, "baseJumpPitch", 1f,
            "prrSounds", new[] { new AudioClip("Prr") }, "jumpPrrChance", 0f, "checkpointPrrChance", 0f,
            "landSounds", new[] { new AudioClip("Land") }, "maxLandVolume", 1f, "maxLandSpeed", 20f,
            "bounceSounds", new[] { new AudioClip("Boing") }, "minBounceVol", 0.3f, "bounceVolMult", 0.05f);

        level.sprite = Make("Sprite", cat.transform, 0, 0);
        Add<FixLocalTransform>(level.sprite, "fixRotation", true);
        return cat;
    }
}
