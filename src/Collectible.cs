/*
 * A pickup that trails the first Player-tagged collider to touch it and is kept only once that
 * player reaches a checkpoint; if the player dies first, it goes back to its start. Activate
 * subscribes to the player's TheInevitabilityOfDeath events to catch either outcome, and each
 * outcome removes both listeners.
 */
using UnityEngine;
using UnityEngine.Events;

public class Collectible : MonoBehaviour
{
    float followSpeed = 4;

    public UnityEvent onCollected;

    Vector3 startPosition;

    Transform follow;

    CollectibleManager collectibleManager;

    // Start is called before the first frame update
    void Start()
    {
        startPosition = transform.position;

        collectibleManager = GetComponentInParent<CollectibleManager>();
        // Items already saved as collected are hidden at load, keyed by their child index under
        // the parent CollectibleManager.
        if (SaveSystem.data.collectedCashews.Contains(collectibleManager.GetID(gameObject)))
        {
            gameObject.SetActive(false);
        }
    }

    void Activate()
    {
        TheInevitabilityOfDeath t = follow.GetComponentInParent<TheInevitabilityOfDeath>();
        t.onDeath.AddListener(OnPlayerDeath);
        t.onEnterCheckpoint.AddListener(Collect);
    }

    void Collect()
    {
        onCollected.Invoke();

        collectibleManager.AddCollected(this);
        TheInevitabilityOfDeath t = follow?.GetComponentInParent<TheInevitabilityOfDeath>();
        t?.onDeath.RemoveListener(OnPlayerDeath);
        t?.onEnterCheckpoint.RemoveListener(Collect);

        // Clearing follow stops the movement in Update and lets a later trigger pick the item up
        // again.
        follow = null;
    }

    void OnPlayerDeath()
    {
        transform.position = startPosition;
        TheInevitabilityOfDeath t = follow.GetComponentInParent<TheInevitabilityOfDeath>();
        t.onDeath.RemoveListener(OnPlayerDeath);
        t.onEnterCheckpoint.RemoveListener(Collect);
        follow = null;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The !follow check ignores further triggers while the item is already following someone.
        if (!follow && collision.CompareTag("Player"))
        {
            follow = collision.transform;
            Activate();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (follow)
        {
            // Covers deltaTime times followSpeed of the gap each frame, so the item eases in
            // behind the player.
            transform.position = Vector3.Lerp(transform.position, follow.position, Time.deltaTime * followSpeed);
        }
    }
}
