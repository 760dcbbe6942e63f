/*
 * Restart button: when the game is not paused and the woops popup is hidden, a click zeroes the
 * knight's exp, calls quitLevel and removes the parent panel.
 */
using UnityEngine;

public class gameoverScript : MonoBehaviour
{
    public GameObject woops;

    knightController knight;
    timerScript timer;


    void Start()
    {
        knight = GameObject.Find("knight").GetComponent<knightController>();
        timer = GameObject.Find("timer").GetComponent<timerScript>();
    }

    private void OnMouseDown()
    {
        if (!timer.paused && !woops.activeSelf)
        {
            knight.exp = 0;
            knight.quitLevel();
            Destroy(transform.parent.gameObject);
        }
    }
}
