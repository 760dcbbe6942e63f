/*
 * Daily reward popup: when it first becomes active, it matches its sound volume to the sfx button
 * and adds one crystal to the counter, and a click hides it.
 */
using UnityEngine;

public class calendar : MonoBehaviour
{
    public GameObject crystals;
    public GameObject sfx;
    private crystals crystalsScript;
    private void Start()
    {
        crystalsScript = crystals.GetComponent<crystals>();
        GetComponent<AudioSource>().volume = sfx.GetComponent<AudioSource>().volume;
        crystalsScript.col++;
    }
    private void OnMouseDown()
    {
        gameObject.SetActive(false);
    }
}
