using UnityEngine.InputSystem;

/// <summary>
/// The Input System's wrapper of the game's input actions: Player.Move, Jump and Bounce, and UI.Cancel.
/// </summary>
public class PlayerControls
{
    public PlayerActions Player { get; } = new PlayerActions();
    public UIActions UI { get; } = new UIActions();

    public class PlayerActions
    {
        public InputAction Move { get; } = new InputAction("Move", InputActionType.Value);
        public InputAction Jump { get; } = new InputAction("Jump", InputActionType.Button);
        public InputAction Bounce { get; } = new InputAction("Bounce", InputActionType.Button);

        public PlayerActions()
        {
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/upArrow")
                .With("Down", "<Keyboard>/downArrow")
                .With("Left", "<Keyboard>/leftArrow")
                .With("Right", "<Keyboard>/rightArrow");
            Jump.AddBinding("<Keyboard>/space");
            Bounce.AddBinding("<Keyboard>/j");
        }
    }

    public class UIActions
    {
        public InputAction Cancel { get; } = new InputAction("Cancel", InputActionType.Button);

        public UIActions()
        {
            Cancel.AddBinding("<Keyboard>/escape");
        }
    }
}
