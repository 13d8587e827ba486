/*
 * Runs the bounce action: StartHit either does a ground bounce at once when grounded, or opens a
 * short window (TryHit) in which entering a trigger tagged "Bouncable" starts DoBounce. Both
 * bounces freeze the parent rigidbody for freezetime and then set a new velocity. tryingHit and
 * landingHit are public so animation and checkpoint code can read the current phase, and
 * contactedBouncables backs contactingBouncable. The rigidbody and CharacterMovement are looked up
 * on the parent in Start, and nothing happens unless Progression reports the bounce as unlocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Hitting : MonoBehaviour
{
    public bool tryingHit { get; private set; }
    public bool landingHit { get; private set; }

    [SerializeField] private float hitTime;

    [SerializeField] private float freezetime;

    [SerializeField] private float addedBounceVel;

    Vector2 bounceEntranceVel;

    Rigidbody2D rb;

    CharacterMovement mv;

    Coroutine tryHitRoutine;

    List<Collider2D> contactedBouncables = new List<Collider2D>();

    public bool contactingBouncable { get { return contactedBouncables.Count > 0; } }

    public class FloatEvent : UnityEvent<float> { }

    public FloatEvent onBounce = new FloatEvent();

    private void Start() {
        rb = GetComponentInParent<Rigidbody2D>();
        mv = GetComponentInParent<CharacterMovement>();
    }

    public void StartHit() {
        if (!Progression.Instance.bounceUnlocked) return;
        if (mv.IsGrounded) {
            StartCoroutine(DoGroundBounce());
            return;
        }
        // Only one window runs at a time; the new TryHit sets tryingHit true again, so restarting
        // simply extends the window to a fresh hitTime.
        if (tryHitRoutine != null) StopCoroutine(tryHitRoutine);
        tryHitRoutine = StartCoroutine(TryHit());
    }

    IEnumerator TryHit() {
        tryingHit = true;
        var timeEllapsed = 0f;
        // The window closes after hitTime seconds, on landing, or when a bounce clears tryingHit
        // from outside the loop.
        while (tryingHit && timeEllapsed < hitTime && !mv.IsGrounded) {
            timeEllapsed += Time.deltaTime;
            yield return null;
        }
        tryingHit = false;
    }

    /// <summary>
    /// Absolute value via the square root of the square, e.g. -7 gives 7.
    /// </summary>
    float PosFloat(float value) {
        return Mathf.Sqrt(value * value);
    }

    /// <summary>
    /// Reports -vy to onBounce, a positive number when falling, then after the freeze sends the
    /// body up at |vy| + addedBounceVel with the entry x kept; e.g. entry (3, -8) with
    /// addedBounceVel 4 leaves as (3, 12).
    /// </summary>
    IEnumerator DoBounce() {
        bounceEntranceVel = rb.velocity;
        onBounce.Invoke(-rb.velocity.y);
        mv.ResetWallJump();
        rb.constraints = RigidbodyConstraints2D.FreezeAll;
        tryingHit = false;
        landingHit = true;
        yield return new WaitForSeconds(freezetime);
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb.velocity = new Vector2(bounceEntranceVel.x, PosFloat(bounceEntranceVel.y) + addedBounceVel);
        landingHit = false;
    }

    IEnumerator DoGroundBounce() {
        bounceEntranceVel = rb.velocity;

        rb.constraints = RigidbodyConstraints2D.FreezeAll;
        tryingHit = false;
        landingHit = true;
        yield return new WaitForSeconds(freezetime);
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        // The ground bounce reverses horizontal speed and drops vertical speed, e.g. entry (5, 0)
        // leaves as (-5, 0).
        rb.velocity = new Vector2(-bounceEntranceVel.x, 0);
        landingHit = false;
    }

    void OnTriggerEnter2D(Collider2D collision) {
        // The bounce check runs on the entering frame only, so a Bouncable touched before the hit
        // window opens does not bounce.
        if (collision.CompareTag("Bouncable") && tryingHit) {
            StartCoroutine(DoBounce());
        }

        if(collision.CompareTag("Bouncable")) {
            contactedBouncables.Add(collision);
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.CompareTag("Bouncable")) {
            contactedBouncables.Remove(collision);
        }
    }
}
