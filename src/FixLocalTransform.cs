using UnityEngine;

/*
This script is used when the player is gliding and when animations are playing.
The sprite is a child of the main GameObject, so we need to make sure it doesn't rotate when the player rotates.
 */
public class FixLocalTransform : MonoBehaviour
{
    [SerializeField] private bool fixRotation;
    private Quaternion startRotation;

    // Start is called before the first frame update
    void Start()
    {
        // Stores the world rotation, so the sprite keeps it even when the parent turns.
        startRotation = transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        if (fixRotation) transform.rotation = startRotation;
    }
}
