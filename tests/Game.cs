using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean stand-in and its own save folder, starts the game as the example does,
/// and fails when a script logged an error or an exception.
/// </summary>
public abstract class Game : IDisposable
{
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());
    protected readonly List<string> log = new List<string>();
    readonly List<string> errors = new List<string>();

    protected Game()
    {
        Scenes.NewInputs = false;
        Restart();
    }

    /// <summary>A new start of the program: a clean stand-in that keeps the save folder, then scene 0.</summary>
    protected void Restart()
    {
        Host.Reset(saveFolder);
        Application.logMessageReceived += (message, stack, type) => {
            log.Add(message);
            if (type == LogType.Error || type == LogType.Exception) errors.Add(message);
        };
        Scenes.Start();
        Host.Frame();
    }

    protected static void Click(UIDocument document, string button) => Host.Click((Button)document.rootVisualElement.Q(button));

    /// <summary>From the menu into scene 1, as a player starts the game, and a few frames to settle.</summary>
    protected Level StartLevel()
    {
        Click(Scenes.Menu.main, "PlayButton");
        Click(Scenes.Menu.play, "StartButton");
        Host.Frames(5);
        return Scenes.Level;
    }

    /// <summary>Holds the keys for the given number of frames, then lets go.</summary>
    protected static void Run(int frames, params KeyCode[] keys)
    {
        Host.Hold(keys);
        Host.Frames(frames);
        Host.Release(keys);
    }

    protected static void Place(Level level, float x, float y, float vx = 0, float vy = 0)
    {
        level.body.position = new Vector2(x, y);
        level.body.velocity = new Vector2(vx, vy);
    }

    protected static CharacterMovement Movement(Level level) => level.cat.GetComponent<CharacterMovement>();

    protected static T Get<T>(object target, string field)
        => (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    public void Dispose()
    {
        Host.Reset(saveFolder);
        if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
        Assert.Empty(errors);
    }
}
