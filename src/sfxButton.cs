/*
 * Plays ambient bubble sounds in an endless loop and toggles sound-effect mute on click. Other
 * scripts copy this AudioSource's volume as the shared sfx level.
 */
using System;
using System.Collections;
using UnityEngine;

public class sfxButton : MonoBehaviour
{
    public AudioClip[] bubles;
    public bool mute;
    private float time;
    private AudioSource aud;

    void Start()
    {
        aud = GetComponent<AudioSource>();
        StartCoroutine(bubleplay());
    }
    private IEnumerator bubleplay()
    {
        // Runs for the object's lifetime; muting only zeroes the volume, so clips keep playing
        // silently.
        while (true)
        {
            // Integer Random.Range excludes its upper bound, so only bubles[0] and bubles[1] are
            // picked.
            aud.clip = bubles[UnityEngine.Random.Range(0, 2)];
            aud.Play();
            // Random pause of 0.5 to 2.5 s before the next clip.
            time = UnityEngine.Random.Range(0.5f, 2.5f);
            yield return new WaitForSeconds(time);
        }
    }
    private void OnMouseDown()
    {
        mute = !mute;
        if (mute == true)
        {
            Color alpha = Color.white;
            alpha.a = 0.5f;
            GetComponent<SpriteRenderer>().color = alpha;
            transform.GetChild(0).GetComponent<Animator>().SetTrigger("silence");
            GetComponent<AudioSource>().volume = 0f;
        }
        else
        {
            GetComponent<SpriteRenderer>().color = Color.white;
            transform.GetChild(0).GetComponent<Animator>().SetTrigger("ho");
            // Unmuting restores full volume 1, the sfx default.
            GetComponent<AudioSource>().volume = 1;
        }
    }
}
