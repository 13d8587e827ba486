/*
 * Connects the Input System PlayerControls actions to the player: jump press and release and
 * bounce press arrive as callbacks, while the move stick is polled every physics step. Actions are
 * enabled and callbacks subscribed in OnEnable and undone in OnDisable, which relies on Awake
 * having already created playerControls.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class NewInputs : MonoBehaviour
{
    PlayerControls playerControls;

    InputAction move;
    InputAction jump;
    InputAction bounce;

    CharacterMovement mv;
    Hitting hitting;

    private void Awake() {
        playerControls = new PlayerControls();

        mv = GetComponent<CharacterMovement>();
        hitting = GetComponentInChildren<Hitting>();
    }

    private void OnEnable() {
        move = playerControls.Player.Move;
        move.Enable();

        jump = playerControls.Player.Jump;
        jump.Enable();
        jump.performed += Jump;
        jump.canceled += ReleaseJump;

        bounce = playerControls.Player.Bounce;
        bounce.Enable();
        bounce.performed += Bounce;
    }

    private void OnDisable() {
        move.Disable();
        jump.Disable();
        jump.performed -= Jump;
        jump.canceled -= ReleaseJump;
        bounce.Disable();
        bounce.performed -= Bounce;
    }

    void Jump(InputAction.CallbackContext callbackContext) {
        mv.Jump();
    }

    void ReleaseJump(InputAction.CallbackContext context) {
        mv.ReleaseJump();
    }

    void Bounce(InputAction.CallbackContext context) {
        hitting.StartHit();
    }

    /// <summary>
    /// Polled every step because CharacterMovement clears its target direction after each
    /// FixedUpdate; only the sign of x matters, and y is passed through raw as the glide direction.
    /// </summary>
    void FixedUpdate() {
        //Moving
        var moveVec = move.ReadValue<Vector2>();
        if (moveVec.x < 0) {
            mv.MoveLeft();
        } else if (moveVec.x > 0) {
            mv.MoveRight();
        }

        mv.ChangeVertDir(moveVec.y);
    }
}
