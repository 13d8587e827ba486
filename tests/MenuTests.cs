/*
 * Drives the menu scene with Host clicks and key presses, then checks which UIDocument is visible,
 * how Escape steps back through menu states, how the jump key is rebound, and that repeated Start
 * clicks load scene 1 only once. Each test inherits Game, so it begins at scene 0 with its own
 * save folder and fails if any error is logged.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

public class MenuTests : Game
{
    /// <summary>
    /// A document counts as shown only while its root element's visible flag is set.
    /// </summary>
    static bool Visible(UIDocument document) => document.rootVisualElement.visible;

    /// <summary>
    /// Holds the key for exactly one frame, then runs one more frame with it released, so the next
    /// Press begins with the key up.
    /// </summary>
    static void Press(KeyCode key)
    {
        Host.Hold(key);
        Host.Frame();
        Host.Release(key);
        Host.Frame();
    }

    [Fact]
    public void MainMenuButtonsShowTheirDocuments()
    {
        Menu menu = Scenes.Menu;
        Assert.True(Visible(menu.main));
        Assert.False(Visible(menu.play) || Visible(menu.settings));

        Click(menu.main, "PlayButton");
        Assert.True(Visible(menu.play));
        Assert.False(Visible(menu.main) || Visible(menu.settings));

        // The settings click goes through the main document while it is hidden, so its buttons
        // must still answer clicks.
        Click(menu.main, "SettingsButton");
        Assert.True(Visible(menu.settings));
        Assert.False(Visible(menu.main) || Visible(menu.play));
    }

    [Fact]
    public void CancelGoesBackOneStateAndNeverBelowTheFirst()
    {
        Menu menu = Scenes.Menu;
        Click(menu.main, "SettingsButton");
        Press(KeyCode.Escape);
        Assert.True(Visible(menu.main));
        Assert.False(Visible(menu.settings));

        // Play then Settings builds the history main, play, settings; one Escape must land on
        // play.
        Click(menu.main, "PlayButton");
        Click(menu.main, "SettingsButton");
        Press(KeyCode.Escape);
        Assert.True(Visible(menu.play));
        // From play, the first press reaches main and the second press is one too many; main must
        // stay shown because the first state is never left.
        Press(KeyCode.Escape);
        Press(KeyCode.Escape);
        Assert.True(Visible(menu.main));
        Assert.False(Visible(menu.play) || Visible(menu.settings));
    }

    [Fact]
    public void RebindingJumpTakesTheNextKeyPressed()
    {
        Menu menu = Scenes.Menu;
        InputAction jump = menu.controls.Player.Jump;
        int performed = 0;
        jump.performed += context => performed++;
        var button = (Button)menu.settings.rootVisualElement.Q("JumpButton");

        Click(menu.main, "SettingsButton");
        Click(menu.settings, "JumpButton");
        // While the button waits for a key it reads "..." and the Jump action is disabled.
        Assert.Equal("...", button.text);
        Assert.False(jump.enabled);
        Host.Frame();
        Press(KeyCode.K);
        Assert.Equal("K", button.text);
        Assert.Equal("<Keyboard>/k", jump.bindings[0].effectivePath);
        Assert.True(jump.enabled);

        // Space, which jumps elsewhere in these tests, no longer performs Jump; K performs it
        // once, counted by the handler added before the rebind.
        Press(KeyCode.Space);
        Assert.Equal(0, performed);
        Press(KeyCode.K);
        Assert.Equal(1, performed);
    }

    [Fact]
    public void StartButtonLoadsTheLevelOnceAndKeepsSaveAndProgression()
    {
        // Start is clicked twice in the same frame and once more a frame later; sceneLoaded must
        // still count one load.
        int loads = 0;
        SceneManager.sceneLoaded += (scene, mode) => loads++;
        Click(Scenes.Menu.main, "PlayButton");
        Click(Scenes.Menu.play, "StartButton");
        Click(Scenes.Menu.play, "StartButton");
        Host.Frame();
        Click(Scenes.Menu.play, "StartButton");
        Host.Frames(2);

        Assert.Equal(1, loads);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(SaveSystem.instance);
        Assert.True(Progression.Instance);
        // Unity objects convert to false once destroyed, so the play document must be gone with
        // scene 0, while SaveSystem and Progression carry over into scene 1.
        Assert.False(Scenes.Menu.play);
    }
}
