/*
 * Produces the player's sound effects from movement events. Start subscribes to jump, land,
 * checkpoint and bounce events on components in the parent hierarchy, and FixedUpdate mutes or
 * unmutes the running source by speed and ground contact. Jump pitch rises with speed up to a cap,
 * land and bounce volume scale with speed, and a jump or checkpoint can add a random prr clip.
 */
using UnityEngine;

public class PlayerSoundManager : MonoBehaviour
{
    public static PlayerSoundManager Instance { get; private set; }

    void Awake() {
        Instance = this;
    }

    private Rigidbody2D rb;
    private CharacterMovement mv;
    private Hitting hitting;

    [SerializeField]
    private AudioSource runningSource;

    [SerializeField]
    private AudioSource jumpSource;
    [Header("Jumping")]
    [SerializeField]
    private float runningSpeedThreshold;
    [SerializeField]
    private float jumpPitchDivider;
    [SerializeField]
    private float maxJumpPitch;
    [SerializeField]
    private float baseJumpPitch;

    [SerializeField]
    private AudioSource prrSource;
    [Header("Prr")]
    [SerializeField]
    private AudioClip[] prrSounds;
    [SerializeField]
    [Range(0f, 1f)]
    private float jumpPrrChance;
    [SerializeField]
    [Range(0f, 1f)]
    private float checkpointPrrChance;

    [SerializeField]
    private AudioSource landSource;
    [Header("Land Sounds")]
    [SerializeField]
    private AudioClip[] landSounds;
    [SerializeField]
    private float maxLandVolume;
    [SerializeField]
    private float maxLandSpeed;

    [SerializeField]
    private AudioSource bounceSource;
    [Header("Bounce sounds")]
    [SerializeField]
    private AudioClip[] bounceSounds;
    [SerializeField]
    private float minBounceVol;
    [SerializeField]
    private float bounceVolMult;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponentInParent<Rigidbody2D>();
        mv = GetComponentInParent<CharacterMovement>();
        mv.onJumpWithSpeed.AddListener(OnJump);
        mv.onlandWithSpeed.AddListener(OnLand);
        GetComponentInParent<TheInevitabilityOfDeath>().onEnterCheckpoint.AddListener(HitCheckPoint);
        hitting = GetComponentInParent<Hitting>();
        hitting.onBounce.AddListener(OnBounce);
    }

    [SerializeField]
    private AudioClip runningSound;

    private void FixedUpdate() {
        // Unmute only when moving fast enough on the ground while muted. The empty middle branch
        // leaves an already audible source playing, and every other case (slow or airborne) mutes
        // it.
        if (rb.velocity.magnitude > runningSpeedThreshold && mv.IsGrounded && runningSource.mute) {
            StartRunning();
        } else if (rb.velocity.magnitude > runningSpeedThreshold && mv.IsGrounded) {
            
        } else if (!runningSource.mute) {
            StopRunning();
        }
    }

    public void StartRunning() {
        runningSource.mute = false;
    }

    public void StopRunning() {
        runningSource.mute = true;
    }

    public void OnJump(float speed) {
        
        // Example: base 1, speed -6 and divider 10 give pitch 1.6. The sign of speed is ignored,
        // and the check below caps the result at maxJumpPitch.
        jumpSource.pitch = baseJumpPitch + Mathf.Abs(speed) / jumpPitchDivider;
        
        if (jumpSource.pitch > maxJumpPitch) {
            jumpSource.pitch = maxJumpPitch;
        }
        jumpSource.PlayOneShot(jumpSource.clip);
        ChancetoPlayPrr(jumpPrrChance);
    }

    public void PlayPrrSound() {
        prrSource.PlayOneShot(prrSounds[Random.Range(0, prrSounds.Length)]);
    }

    private void HitCheckPoint() {
        ChancetoPlayPrr(checkpointPrrChance);
    }

    private void ChancetoPlayPrr(float chance) {
        // With chance 0.25, roughly one call in four plays a clip; a chance of 0 never plays one.
        if (Random.Range(0f, 1f) < chance) {
            PlayPrrSound();
        }
    }

    private void OnLand(float speed) {
        // Landing volume grows linearly with speed, clamped to 0..maxLandVolume. Speed 5 with
        // maxLandSpeed 10 and maxLandVolume 0.8 gives 0.4, and any speed of 10 or more gives 0.8.
        landSource.volume = Mathf.Clamp((speed / maxLandSpeed) * maxLandVolume, 0, maxLandVolume);
        landSource.PlayOneShot(landSounds[Random.Range(0, landSounds.Length)]);
    }

    private void OnBounce(float velocity) {
        // Bounce volume is not clamped here. Min 0.2, mult 0.05 and velocity 10 give 0.7.
        bounceSource.volume = minBounceVol + (velocity * bounceVolMult);
        bounceSource.PlayOneShot(bounceSounds[Random.Range(0, bounceSounds.Length)]);
    }
}
