/*
 * Polls keyboard keys with the legacy Input class every physics step and drives CharacterMovement
 * and the child Hitting component; each action accepts either of two keys. Jump and hit use
 * was-flags so a held key fires once per press, while movement and glide direction are sent every
 * step.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
    [Header("Jumpbtns")]
    [SerializeField]
    private KeyCode _jump1;
    [SerializeField]
    private KeyCode _jump2;

    [Header("LeftBtns")]
    [SerializeField]
    private KeyCode _left1;
    [SerializeField]
    private KeyCode _left2;

    [Header("RightBtns")]
    [SerializeField]
    private KeyCode _right1;
    [SerializeField]
    private KeyCode _right2;

    [Header("HitBtns")]
    [SerializeField]
    private KeyCode _hit1;
    [SerializeField]
    private KeyCode _hit2;

    [Header("Gliding")]
    [SerializeField]
    private KeyCode glideUp1;
    [SerializeField]
    private KeyCode glideUp2;
    [SerializeField]
    private KeyCode glideDown1;
    [SerializeField]
    private KeyCode glideDown2;


    CharacterMovement _cm;
    Hitting hit;

    private bool _wasJumping;
    
    void Start()
    {
        _cm = GetComponent<CharacterMovement>();
        hit = GetComponentInChildren<Hitting>();
    }

    private bool wasHitting;

    void FixedUpdate()
    {
        // Press edge calls Jump once; every step with both keys up calls ReleaseJump; every later
        // step while held calls InitExtendedJump, keeping the extended jump flag set.
        if ((Input.GetKey(_jump1) || Input.GetKey(_jump2)) && !_wasJumping)
        {
            _cm.Jump();
            _wasJumping = true;
        }
        else if(!Input.GetKey(_jump1) && !Input.GetKey(_jump2))
        {
            _wasJumping = false;
            
            _cm.ReleaseJump();
        }
        else
        {
            _cm.InitExtendedJump();
        }

        // Y direction movement

        float vertDir = 0;

        // Holding up and down together cancels to 0; while glide steering is locked no value is
        // sent, so vertDir keeps whatever it last held.
        if (Progression.Instance.glideUpDownUnlocked) {

            if (Input.GetKey(glideUp1) || Input.GetKey(glideUp2)) {
                vertDir++;
            }
            if (Input.GetKey(glideDown1) || Input.GetKey(glideDown2)) {
                vertDir--;
            }

            _cm.ChangeVertDir(vertDir);
        }

        // Both directions held call both methods, which add to zero net target direction in
        // CharacterMovement.
        if (Input.GetKey(_left1) || Input.GetKey(_left2)) {
            _cm.MoveLeft();
        }
        if (Input.GetKey(_right1) || Input.GetKey(_right2)) {
            _cm.MoveRight();
        }

        if (Input.GetKey(_hit1) || Input.GetKey(_hit2)) {
            // wasHitting is only raised when the hit actually starts, so while bounce is locked a
            // held key is not latched.
            if (Progression.Instance.bounceUnlocked && !wasHitting) {
                hit.StartHit();
                wasHitting = true;
            }
        } else if (!Input.GetKey(_hit1) && !Input.GetKey(_hit2)) {
            wasHitting = false;
        }
    }
}
