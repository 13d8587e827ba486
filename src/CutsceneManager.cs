/*
 * Tracks whether a cutscene is running in a static flag and raises start and end events. The intro
 * variant also marks the intro as finished in the save.
 */
using UnityEngine;
using UnityEngine.Events;

public class CutsceneManager : MonoBehaviour
{
    public static bool playingCutscene = false;

    public static CutsceneManager Instance { get; private set; }

    private Animator animator;

    public UnityEvent onStartCutscene;
    public UnityEvent onEndcutscene;

    [SerializeField] AudioClip oofClip;
    [SerializeField] AudioClip loserclip;

    private void Awake()
    {
        Instance = this;
        animator = GetComponent<Animator>();
    }

    private void Start()
    {
        // Switches the Animator on only when a save system exists and the intro is unfinished;
        // otherwise the Animator keeps its enabled state from the scene.
        if (SaveSystem.instance && (!SaveSystem.data.finishedIntroCutscene))
        {
            animator.enabled = true;
        }
    }

    public void StartIntroCutscene()
    {
        StartCutscene();
    }

    public void EndIntroCutscene()
    {
        // Setting and saving the flag before EndCutscene stops Start from enabling the intro again
        // on a later load.
        SaveSystem.data.finishedIntroCutscene = true;
        SaveSystem.DoSave();
        EndCutscene();
    }

    public void StartCutscene()
    {
        onStartCutscene.Invoke();
        playingCutscene = true;
    }

    public void EndCutscene()
    {
        onEndcutscene.Invoke();
        playingCutscene = false;
    }

    public void PlayOof()
    {
        GetComponent<AudioSource>().PlayOneShot(oofClip);
    }
}
