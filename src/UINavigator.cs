/*
 * Keeps a stack of menu states for a UI Toolkit menu tree. Awake collects every child UIDocument,
 * shows the first configured state, and hooks each configured button so a click pushes its target
 * state. Showing a state hides all child documents and reveals that state's document, and the
 * Cancel action pops back to the previous state without removing the first one. OnEnable reads the
 * PlayerControls created in Awake, which runs first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class UINavigator : MonoBehaviour
{
    private UIDocument[] children;

    [SerializeField]
    private UIDocument startMenu;

    private Stack<MenuState> menuStateStack = new Stack<MenuState>();
    [SerializeField]
    private MenuStateData[] menuStates;

    private InputAction cancel;
    private PlayerControls playerControls;

    void Awake() {
        children = GetComponentsInChildren<UIDocument>();
        NavigateAndPush(menuStates[0].state);
        RegisterButtons();

        playerControls = new PlayerControls();
    }

    private void OnEnable() {
        Debug.Log(playerControls);
        cancel = playerControls.UI.Cancel;
        cancel.Enable();
        cancel.performed += GoBack;
    }

    private void OnDisable() {
        cancel.performed -= GoBack;
    }

    void RegisterButtons() {
        foreach (MenuStateData state in menuStates) {
            foreach (ButtonData data in state.buttons) {
                Button button = state.menuElement.rootVisualElement.Q(data.buttonName) as Button;
                // ButtonData is a struct, so the click delegate holds a copy. Its onClick field
                // still refers to the same event object, so the listener added on the next line
                // fires on click.
                button.RegisterCallback<ClickEvent>(data.OnClick);
                data.onClick.AddListener(NavigateAndPush);
            }
        }
    }

    public void Navigate(UIDocument navigateTo) {
        for (int x = 0; x < children.Length; x++) {
            children[x].rootVisualElement.visible = false;
        }

        navigateTo.rootVisualElement.visible = true;
    }

    public void NavigateAndPush(MenuState navigateTo) {
        menuStateStack.Push(navigateTo);
        Navigate(GetStateData(navigateTo).menuElement);
    }

    /// <summary>
    /// Called when the cancel button is pressed.
    /// </summary>
    void GoBack(InputAction.CallbackContext callbackContext) {
        // The state pushed in Awake stays at the bottom of the stack, so Cancel on the first menu
        // does nothing.
        if (menuStateStack.Count > 1) {
            menuStateStack.Pop();
            Debug.Log(menuStateStack.Count);
            Navigate(GetStateData(menuStateStack.Peek()).menuElement);
        }
    }

    private MenuStateData GetStateData(MenuState state) {
        foreach (MenuStateData data in menuStates) {
            if (data.state == state) return data;
        }

        Debug.LogError(string.Format("Menu state of type {0} was called but is not registered", state));
        // An unregistered state yields null here, so callers that read menuElement from the result
        // throw.
        return default;
    }
}

[System.Serializable]
public struct ButtonData {
    public string buttonName;
    public MenuState targetState;

    public MenuStateEvent onClick;

    public void OnClick(ClickEvent evt) {
        onClick.Invoke(targetState);
    }
}

public enum MenuState {
    Main,
    Play,
    Settings
}

[System.Serializable]
public class MenuStateData {
    public MenuState state;
    public UIDocument menuElement;
    public ButtonData[] buttons;
}

[System.Serializable]
public class MenuStateEvent : UnityEvent<MenuState> {}
