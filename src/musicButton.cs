/*
 * Toggles music mute on click. Muting drops the button to half alpha, fires the child's "silence"
 * trigger and sets this AudioSource to 0. Unmuting fires "ho" and restores 0.8, not any earlier
 * level.
 */
using UnityEngine;

public class musicButton : MonoBehaviour
{
    public bool mute;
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
            GetComponent<AudioSource>().volume = 0.8f;
        }
    }
}
