using UnityEngine;

public class WindItem : MonoBehaviour
{
    public const float windSpeed = 10f;

    /// <summary>
    /// Length of the entire wave
    /// </summary>
    public const float waveLength = 10f;
    /// <summary>
    /// Length of the wind
    /// </summary>
    public const float topLength = 4f;

    Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        // Offsets the animation by time and x position over a 10-unit wave, so wind pulses travel
        // along x at 10 units a second; x 3 at load time 0 gives offset 0.3.
        animator.SetFloat("CycleOffset", (((Time.timeSinceLevelLoad * windSpeed) + transform.position.x) % waveLength) / waveLength);
    }

    void Update()
    {
        
    }

    private bool GetWindActive() {
        Debug.Log((Time.timeSinceLevelLoad * windSpeed) + transform.position.x);
        // The wind is active for the first 4 of every 10 units of the wave.
        return ((Time.timeSinceLevelLoad * windSpeed) + transform.position.x) % waveLength < topLength;
    }
}
