/*
 * Holds a jump AudioClip assigned in the Inspector under a Jump header.
 */
using UnityEngine;

public class PlayerAudio : MonoBehaviour
{
    [Header("Jump")]
    [SerializeField] private AudioClip jumpSound;
}
