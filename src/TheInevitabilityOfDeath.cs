/*
 * Handles death and respawn: a collider or trigger tagged "Death", or falling below y -100,
 * invokes onDeath and starts DoRespawn. DoRespawn makes the body kinematic and moves it along
 * respawnCurve from where it died to respawnPosition over respawnLerpTime seconds. Entering a
 * checkpoint trigger moves respawnPosition there and activates that checkpoint. In Start the body
 * is placed at the saved checkpoint when a SaveSystem instance exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.VFX;

public class TheInevitabilityOfDeath : MonoBehaviour
{
    private string deathZoneTag = "Death";

    private string checkPointTag = "CheckPoint";
    [SerializeField] private float respawnLerpTime;

    [SerializeField] private AnimationCurve respawnCurve;

    [SerializeField] private VisualEffect deathEffect;

    public UnityEvent onDeath;

    public UnityEvent onRespawn;

    public UnityEvent onEnterCheckpoint;

    Rigidbody2D rb;

    Hitting hit;

    private void FixedUpdate() {
        // Falling below y -100 kills the player once; the body stays kinematic until it has
        // respawned.
        if(transform.position.y < -100 && !rb.isKinematic) {
            OnDeath();
        }
    }


    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        hit = GetComponentInChildren<Hitting>();

        if (SaveSystem.instance) { //Checks that the save system exists in the project, so that it doesn't break when loadTest is true
            GameObject lastCheckpoint = CheckpointManager.Instance.GetFromId(SaveSystem.data.lastCheckPoint);
            rb.position = lastCheckpoint.transform.position;
        }

        // Until a checkpoint is entered, respawns return to this starting spot, either the saved
        // checkpoint or the scene placement.
        respawnPosition = rb.position;
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        if(collision.gameObject.tag == deathZoneTag) {
            OnDeath();
        }
    }

    Transform currentCheckpoint;

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.tag == deathZoneTag) {
            OnDeath();
        }

        // Checkpoints are skipped while a hit is in progress and a Bouncable is being touched,
        // e.g. when bouncing through a checkpoint zone.
        var dontActivateCheckpoint = (hit.tryingHit || hit.landingHit) && hit.contactingBouncable;

        // Comparing with currentCheckpoint stops re-entry of the same checkpoint from activating
        // it again, while onEnterCheckpoint below still fires on every entry.
        if (collision.gameObject.tag == checkPointTag && currentCheckpoint != collision.transform && !dontActivateCheckpoint) {
            respawnPosition = collision.transform.position;
            Debug.Log("Activate checkpoint");
            collision.transform.GetComponent<CheckPoint>().Activate();
            currentCheckpoint = collision.transform;
        }

        if (collision.gameObject.tag == checkPointTag) {
            onEnterCheckpoint.Invoke();
        }
    }

    void OnDeath() {
        onDeath.Invoke();
        StartCoroutine(DoRespawn());
    }

    public Vector2 respawnPosition;

    public IEnumerator DoRespawn() {
        deathEffect.Play();

        var startPos = (Vector2)transform.position;

        var timeEllapsed = 0f;

        // Kinematic keeps gravity off during the glide back and also keeps the y -100 check in
        // FixedUpdate from firing again.
        rb.isKinematic = true;

        while (timeEllapsed < respawnLerpTime)
        {

            timeEllapsed += Time.deltaTime;

            // The curve is sampled at elapsed over total time; e.g. with respawnLerpTime 2, after
            // 0.5 seconds it is evaluated at 0.25.
            rb.position = Vector2.Lerp(startPos, respawnPosition,
                respawnCurve.Evaluate(timeEllapsed / respawnLerpTime));

            yield return null;
        }

        // The last loop step can pass t = 1 or the curve may not end at 1, so the position is
        // snapped exactly before physics resumes.
        rb.position = respawnPosition;
        rb.isKinematic = false;

        onRespawn.Invoke();

        deathEffect.Play();
    }
}
