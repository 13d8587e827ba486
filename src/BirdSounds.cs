/*
 * Plays ambient bird calls forever from one coroutine started in Start. After each random wait it
 * picks a random clip, volume and stereo pan, and fires the clip on this object's AudioSource.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirdSounds : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] clips;
    [SerializeField]
    private float minDelay;
    [SerializeField]
    private float maxDelay;
    [SerializeField]
    private float minVol;
    [SerializeField]
    private float maxVol;

    private AudioSource source;

    // Start is called before the first frame update
    void Start()
    {
        source = GetComponent<AudioSource>();
        StartCoroutine(PlayBirdSounds());
    }

    private IEnumerator PlayBirdSounds() {
        while (true) {
            // The +1 widens the upper bound. With minDelay 2 and maxDelay 5, waits fall between 2
            // and 6 seconds.
            yield return new WaitForSeconds(Random.Range(minDelay, maxDelay + 1));
            source.volume = Random.Range(minVol, maxVol);
            source.panStereo = Random.Range(-1f, 1f);
            AudioClip clip = clips[Random.Range(0, clips.Length)];
            source.PlayOneShot(clip);
        }
        
    }
}
