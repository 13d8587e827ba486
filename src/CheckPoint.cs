/*
 * Shows a checkpoint as active, either at load when its ID is in the saved list or when Activate
 * fires its event and reports the ID to SaveSystem.
 */
using UnityEngine;
using UnityEngine.Events;

public class CheckPoint : MonoBehaviour
{

    Animator anim;

    [SerializeField] private UnityEvent onActivate;

    void Start()
    {
        anim = GetComponent<Animator>();
        if (SaveSystem.instance)
        {
            // The ID is this checkpoint's child index under CheckpointManager.
            if (SaveSystem.data.activatedCheckpoints.Contains(CheckpointManager.Instance.GetID(gameObject)))
            {
                anim.SetBool("Active", true);
            }
        }
    }

    public void Activate()
    {

        onActivate.Invoke();
        anim.SetBool("Active", true);
        if (SaveSystem.instance)
        {
            SaveSystem.instance.OnActivateCheckpoint(CheckpointManager.Instance.GetID(gameObject));
        }
    }
}
