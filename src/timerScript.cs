/*
 * Drives two minute digits, two second digits, a colon and a pause button. stopTimer and runTimer
 * bracket intervals that are left out of the clock. Pause toggles Time.timeScale between 0 and the
 * last non-zero scale. After the first full minute, a back button is shown and the clock shifts
 * 0.4 units left.
 */
using UnityEngine;

/// <summary>
/// Match clock shown as MM:SS from Time.timeSinceLevelLoad minus the total stopped time; the colon blinks each
/// second.
/// </summary>
public class timerScript : MonoBehaviour
{
    public SpriteRenderer[] minutes;
    public SpriteRenderer[] seconds = new SpriteRenderer[2];
    public SpriteRenderer Dots;
    public SpriteRenderer pauseButton;

    public Sprite[] numbers;
    public Sprite dots;
    public bool paused;
    public bool stoped;

    public GameObject backButton;

    string strMin;
    string strSec;
    int checkSec;

    float currentTimeScale;
    float stopedtime;
    float deadTime;
    float fullDeadTime;

    public int min;
    public int sec;

    private void Update()
    {
        // Remembers the last non-zero scale so that Pause can restore it after setting 0.
        if(Time.timeScale > 0)
        {
            currentTimeScale = Time.timeScale;
        }
        // E.g. 135.4 s since load with 10 s stopped gives min 2 and sec 5.
        min = (int)(((Time.timeSinceLevelLoad - fullDeadTime) / 60));
        sec = (int)(Time.timeSinceLevelLoad - fullDeadTime - min * 60);

        if (!stoped)
        {
            if (checkSec != sec)
            {
                checkSec = sec;


                if (Dots.sprite == null)
                {
                    Dots.sprite = dots;
                }
                else
                {
                    Dots.sprite = null;
                }

                if (min > 9)
                    strMin = "" + min;
                else
                    strMin = "0" + min;
                // Past 99 minutes the display holds 99 while the seconds keep counting.
                if (min > 99)
                    strMin = "99";

                if (sec > 9)
                    strSec = "" + sec;
                else
                    strSec = "0" + sec;


                for (int i = 0; i < 2; i++)
                {
                    int idxMin = (int)char.GetNumericValue(strMin[i]);
                    int idxSec = (int)char.GetNumericValue(strSec[i]);
                    minutes[i].sprite = numbers[idxMin];
                    seconds[i].sprite = numbers[idxSec];
                }

            }
        }
        else
        {
            // While stopped, the digits freeze and deadTime tracks how long the stop has lasted;
            // min and sec still advance until runTimer folds deadTime into fullDeadTime.
            deadTime = Time.timeSinceLevelLoad - stopedtime;
        }

        if(min > 0)
        {
            // The activeSelf checks make the 0.4-unit shift happen only once per show or hide.
            if (!backButton.activeSelf)
            {
                transform.position = new Vector3(transform.position.x - 0.4f, transform.position.y, transform.position.z);
                backButton.SetActive(true);
            }
                
        }
        else
        {
            if (backButton.activeSelf)
            {
                transform.position = new Vector3(transform.position.x + 0.4f, transform.position.y, transform.position.z);
                backButton.SetActive(false);
            }
               
        }
    }

    private void OnMouseDown()
    {
        Pause();
    }

    public void Pause()
    {
        paused = !paused;

        if (paused)
        {
            Time.timeScale = 0;
            pauseButton.color = Color.grey;
        }   
        else
        {
            Time.timeScale = currentTimeScale;
            pauseButton.color = Color.white;
        }
    }

    public void stopTimer()
    {
        stopedtime = Time.timeSinceLevelLoad;
        stoped = true;
    }

    public void runTimer()
    {
        // Adds the just-ended stop to the total so later readings exclude it.
        fullDeadTime += deadTime;
        stoped = false;
    }
}
