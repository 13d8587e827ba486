/*
 * Keeps the camera over the player on x and y, and pulls it back on z as the player speeds up and
 * as abilities unlock. It also shifts the camera ahead along x in the direction of horizontal
 * motion. Each Update builds a target from the Progression flags and the player's Rigidbody2D
 * velocity, then closes part of the gap to it.
 */
using UnityEngine;

public class CameraFollowPlayer : MonoBehaviour
{
    [SerializeField] private GameObject _player;
    private Rigidbody2D _playerRb;

    [SerializeField] private float _cameraBaseDist;
    [SerializeField] private float _cameraMaxDist;
    [SerializeField] private float cameraDistMult;
    [SerializeField] private float addedDistPerUnlock;

    [SerializeField] private float _lerpSpeed;
    [SerializeField] private float zLerpSpeed;
    [SerializeField] private float maxOffset;
    [SerializeField] private float anticipatePlayerMult;
    [SerializeField] private float anticipateMaxDist;
    [SerializeField] private float relativeTargetmoveSpeed;

    /// <summary>
    /// Holds one addedDistPerUnlock for each unlocked ability, so it has at most four steps; it is
    /// rebuilt from zero every frame.
    /// </summary>
    private float progressionAddedDist;

    private Vector3 vel;
    private Vector3 relativeTargetPos;

    void Start()
    {
        _playerRb = _player.GetComponent<Rigidbody2D>();

        Vector3 targetPos = new Vector3(_player.transform.position.x, _player.transform.position.y, -_cameraBaseDist);

        transform.position = targetPos;
    }

    void Update()
    {
        progressionAddedDist = 0;

        if (Progression.Instance.bounceUnlocked)
        {
            progressionAddedDist += addedDistPerUnlock;
        }

        if (Progression.Instance.glideUnlocked)
        {
            progressionAddedDist += addedDistPerUnlock;
        }

        if (Progression.Instance.wallJumpUnlocked)
        {
            progressionAddedDist += addedDistPerUnlock;
        }

        if (Progression.Instance.glideUpDownUnlocked)
        {
            progressionAddedDist += addedDistPerUnlock;
        }



        // Example: speed 5, mult 0.5, base 10 and two unlocks of 1 give 2.5 + 10 + 2 = 14.5. With
        // a max of 12 the cap is 12 + 2 = 14, so the unlock bonus raises the ceiling as well.
        float cameraDist = _playerRb.velocity.magnitude * cameraDistMult + _cameraBaseDist + progressionAddedDist;
        if (cameraDist > _cameraMaxDist + progressionAddedDist)
            cameraDist = _cameraMaxDist + progressionAddedDist;

        Vector3 targetPos = new Vector3(_player.transform.position.x, _player.transform.position.y, -cameraDist);

        Vector3 relativeTargetPosTarget = new Vector3(anticipatePlayerMult * _playerRb.velocity.x, 0, 0);

        // Moves the look-ahead offset toward velocity.x times anticipatePlayerMult, by at most
        // relativeTargetmoveSpeed units per second.
        relativeTargetPos = ClampedLerp(relativeTargetPos, relativeTargetPosTarget, relativeTargetmoveSpeed * Time.deltaTime);

        if (relativeTargetPos.magnitude > anticipateMaxDist)
        {
            relativeTargetPos = relativeTargetPos.normalized * anticipateMaxDist;
        }

        // Covers the fraction _lerpSpeed of the remaining gap each frame; a value of 0.1 with a
        // gap of 10 moves the camera by 1.
        vel = (relativeTargetPos + targetPos - transform.position) * _lerpSpeed;

        transform.position += vel;
    }

    Vector3 ClampedLerp(Vector3 origin, Vector3 target, float maxChange)
    {
        // Steps maxChange toward target, or snaps to target when it is closer than that; origin 0,
        // target 10 and maxChange 2 give t = 0.2 and a result of 2.
        if ((origin - target).magnitude < maxChange)
            return target;
        else
        {
            return Vector3.Lerp(origin, target, maxChange / (target - origin).magnitude);
        }
    }

    void OnDrawGizmos()
    {
    }
}
