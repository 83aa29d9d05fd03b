/*
 * Plays the hit sound through a static instance; Tower calls it on every scoring hit.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    private AudioSource audioSource;

    private void Awake()
    {
        instance = this;
    }

    public void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void PlayHitSound() {
        // Play restarts the clip if it is already playing.
        audioSource.Play();
    }
}
