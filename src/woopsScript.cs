/*
 * Closes the popup's parent object on click unless the game is paused.
 */
using UnityEngine;

public class woopsScript : MonoBehaviour
{
    timerScript timer;

    void Start()
    {
        timer = GameObject.Find("timer").GetComponent<timerScript>();
    }

    private void OnMouseDown()
    {
        if (!timer.paused)
            transform.parent.gameObject.SetActive(false);
    }
}
