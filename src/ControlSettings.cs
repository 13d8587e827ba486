/*
 * Lets the player rebind keyboard controls from a UI Toolkit menu. Start finds each binding's
 * button by name and hooks its click, and a click starts an interactive rebind of the referenced
 * input action. The action is disabled while listening and re-enabled when a key is accepted, at
 * which point the button shows the new key. The object persists across scene loads and is
 * reachable through the static Instance set in Awake.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using UnityEngine.InputSystem.UI;

public class ControlSettings : MonoBehaviour
{
    public static ControlSettings Instance { get; private set; }

    [SerializeField]
    public MyInputBinding[] bindings;

    private UIDocument doc;
    private InputActionRebindingExtensions.RebindingOperation rebindingOperation;

    void Awake() {
        Instance = this;
    }

    public MyInputBinding[] InputBindings
    {
        get { return bindings; }
    }

    void Start()
    {
        doc = GetComponent<UIDocument>();
        DontDestroyOnLoad(this);

        //Setup callbacks
        
        foreach (MyInputBinding bind in bindings) {
            bind.keyboardButton = doc.rootVisualElement.Q(bind.keyboardButtonName) as Button;
            try {
                // The binding is passed as callback user data, so each button's handler receives
                // its own entry. A name that matches no Button makes the cast null, and the
                // resulting exception is logged with that name.
                bind.keyboardButton.RegisterCallback<ClickEvent, MyInputBinding>((evt, bind) => {
                    ListenForKeyboard(bind);
                }, bind);
            } catch (System.Exception e) {
                Debug.LogException(e);
                Debug.LogError(bind.keyboardButtonName);
            }
            
        }
    }

    void ListenForKeyboard(MyInputBinding binding) {
        binding.keyboardButton.text = "...";
        Debug.Log(binding.reference);
        binding.reference.action.Disable();
        rebindingOperation = binding.reference.action.PerformInteractiveRebinding()
            .OnMatchWaitForAnother(0.1f)
            .OnComplete(operation => {
                // Only the action's first binding is read, so an action with several bindings
                // displays the first one's effective path, without the device name.
                binding.keyboardButton.text = InputControlPath.ToHumanReadableString(binding.reference.action.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
                operation.Dispose();
                binding.reference.action.Enable();
        }).Start();
        
        Debug.Log("Key pressed");
    }
}

[System.Serializable]
public class MyInputBinding{
    public PlayerAction action;
    public string keyboardButtonName;
    public Button keyboardButton;
    public InputActionReference reference;
}

public enum PlayerAction{
    Move,
    Jump,
    Bounce
}
