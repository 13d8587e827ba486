/*
 * Connects the main menu's Play and Settings buttons, found by element name in Awake, to the
 * UINavigator on the same object. That navigator shows the play or settings document and hides
 * every other child document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MenuEvents : MonoBehaviour
{
    [SerializeField]
    private UIDocument mainMenu;

    [SerializeField]
    private UIDocument settingsMenu;

    [SerializeField]
    private UIDocument playMenu;

    private Button playButton;
    private Button settingsButton;
    private Button accessibilityButton;
    private Button audioButton;
    private Button controlsButton;

    private Button homeButton;

    private UINavigator navigator;

    void Awake()
    {
        navigator = GetComponent<UINavigator>();

        playButton = mainMenu.rootVisualElement.Q("PlayButton") as Button;

        playButton.RegisterCallback<ClickEvent>(OnPlay);

        settingsButton = mainMenu.rootVisualElement.Q("SettingsButton") as Button;
        settingsButton.RegisterCallback<ClickEvent>(OnSettings);
    }

    void OnHome()
    {
        
    }

    void OnPlay(ClickEvent evt)
    {
        // Navigate only swaps which document is visible and pushes nothing onto the navigator's
        // back stack.
        navigator.Navigate(playMenu);
    }

    void OnSettings(ClickEvent evt)
    {
        navigator.Navigate(settingsMenu);
    }
}
