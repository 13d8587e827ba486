/*
 * Picks one animator state each physics step from CharacterMovement, the child Hitting component
 * and the rigidbody velocity, and flips the sprite toward horizontal motion. The same object also
 * switches a list of colliders off and on for cutscenes through OnStartCutscene and OnEndCutscene.
 */
using UnityEngine;

public class PlayerAnimationStates : MonoBehaviour
{
    [SerializeField] private float idleVel;

    [SerializeField] private float runningSpeedScale;

    [SerializeField] private float maxRunningAnimationSpeed;

    private CharacterMovement characterMovement;

    private Rigidbody2D rb;

    private Animator animator;

    private SpriteRenderer spriteRenderer;

    Hitting hit;

    [SerializeField] Collider2D[] disableCollidersInCutscene;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        characterMovement = GetComponent<CharacterMovement>();
        hit = GetComponentInChildren<Hitting>();
    }

    void FixedUpdate() {
        // The first matching case wins: wall hang, then hit landing, then hit attempt, then
        // rising, falling, running and idle; e.g. a rising player trying a hit shows TryHit, not
        // Jumping.
        if(!characterMovement.isGliding) {
            if (characterMovement.wallHanging) {
                animator.Play("WallHang");
                animator.speed = 1;
            } else if (hit.landingHit) {
                animator.Play("LandHit");
                animator.speed = 1;
            } else if (hit.tryingHit) {
                animator.Play("TryHit");
                animator.speed = 1;
            } else if (rb.velocity.y > 0) {
                animator.Play("Jumping");
                animator.speed = 1;
            } else if (rb.velocity.y < -.2f && !characterMovement.IsGrounded) {
                animator.Play("Falling");
                animator.speed = 1;
            } else if (rb.velocity.x > idleVel) {
                // Animation speed follows total velocity, capped; e.g. magnitude 10 with
                // runningSpeedScale 0.2 gives 2, clamped to maxRunningAnimationSpeed if that is
                // lower.
                animator.speed = rb.velocity.magnitude * runningSpeedScale;
                if (animator.speed > maxRunningAnimationSpeed) animator.speed = maxRunningAnimationSpeed;
                animator.Play("Running");
            } else if (rb.velocity.x < -idleVel) {
                animator.speed = rb.velocity.magnitude * runningSpeedScale;
                if (animator.speed > maxRunningAnimationSpeed) animator.speed = maxRunningAnimationSpeed;
                animator.Play("Running");
            } else {
                animator.Play("Idle");
                animator.speed = 1;
            }
        } else {
            animator.speed = 1;
            // Glide poses use a dead zone of 0.1 on vertDir, matching the thresholds
            // CharacterMovement uses when gliding.
            if (characterMovement.vertDir > .1f) {
                animator.Play("GlideUp");
            } else if(characterMovement.vertDir < -.1f) {
                animator.Play("GlideDown");
            } else {
                animator.Play("GlideNeutral");
            }
        }

        // Between -idleVel and idleVel flipX is left untouched, so the sprite keeps its last
        // facing when stopped.
        if (rb.velocity.x < -idleVel) spriteRenderer.flipX = true;
        else if (rb.velocity.x > idleVel) spriteRenderer.flipX = false;
    }

    public void OnStartCutscene() {
        foreach (Collider2D c in disableCollidersInCutscene) c.enabled = false;
    }

    public void OnEndCutscene() {
        foreach (Collider2D c in disableCollidersInCutscene) c.enabled = true;
    }
}
