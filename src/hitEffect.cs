/*
 * Plays hitSound once at the desk volume minus 0.7 (a desk volume of 1.0 gives 0.3), or silently
 * when the desk is muted, then destroys itself after lifetime seconds.
 */
using UnityEngine;

public class hitEffect : MonoBehaviour
{
    public float lifetime;

    public AudioClip hitSound;

    AudioSource auso;
    AudioSource deskAuso;

    void Start()
    {
        deskAuso = GameObject.Find("desk").GetComponent<AudioSource>();
        auso = GetComponent<AudioSource>();

        if (deskAuso.volume > 0)
            auso.volume = deskAuso.volume - 0.7f;
        else
            auso.volume = 0;

        auso.clip = hitSound;
        auso.Play();

        Destroy(gameObject, lifetime);
    }
}
