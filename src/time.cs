/*
 * Shows t seconds as MM:SS digit sprites, e.g. t 125.7 gives min 2 and sec 5, drawn as 0 2 and 0
 * 5.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

public class time : MonoBehaviour
{
    public float t;
    public Sprite[] numbers;
    public SpriteRenderer[] minutes;
    public SpriteRenderer[] seconds = new SpriteRenderer[2];
    int min;
    int sec;
    string strMin;
    string strSec;

    private void Start()
    {
        min = (int)(t / 60);
        sec = (int)(t - min * 60);
        // Single digits get a leading zero and minutes above 99 show as 99. Two-digit values
        // append to a string that starts null, giving just the number.
        if (min > 9) strMin += min;
        else strMin = "0"+min;
        if (min > 99) strMin = "99";

        if (sec > 9) strSec += sec;
        else strSec = "0" + sec;

        for (int i = 0; i < 2; i++)
        {
            int idxMin = (int)char.GetNumericValue(strMin[i]);
            int idxSec = (int)char.GetNumericValue(strSec[i]);
            minutes[i].sprite = numbers[idxMin];
            seconds[i].sprite = numbers[idxSec];
        }
    }
}
