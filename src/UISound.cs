/*
 * Plays UI sounds from one AudioSource. The validation sound waits for whatever is playing to
 * finish, while the alert cuts in at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISound : MonoBehaviour
{
    private AudioSource uiSound_Source;
    public AudioClip validationSoundClip;
    public AudioClip alertSoundClip;

    void Awake()
    {
        uiSound_Source = GetComponent<AudioSource>();
    }

    public void PlayValidationSound()
    { 
        StartCoroutine(WaitIfSoundIsPlaying());
    }

    /// <summary>
    /// Checks once per frame until the source is silent, then swaps in the validation clip. Each
    /// PlayValidationSound call starts its own wait.
    /// </summary>
    IEnumerator WaitIfSoundIsPlaying()
    {
        while (uiSound_Source.isPlaying)
        {
            yield return null;
        }
        uiSound_Source.clip = validationSoundClip;
        uiSound_Source.Play();
    }

    internal void PlayAlertSound()
    {
        uiSound_Source.clip = alertSoundClip;
        uiSound_Source.Play();
    }
}
