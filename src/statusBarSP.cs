/*
 * Shows sp[x − 1] for a step x from 1 to 10, nothing at 0, and caps x at 10. It redraws only when
 * x differs from the last drawn step, which starts as x's value in Start.
 */
using UnityEngine;

public class statusBarSP : MonoBehaviour
{
    public byte x;
    public Sprite[] sp = new Sprite[10];
    byte currentSprite;
    void Start()
    {
        currentSprite = x;
    }
    void Update()
    {
        if(x != currentSprite)
        {
            if (x < 1)
            {
                GetComponent<SpriteRenderer>().sprite = null;
                currentSprite = 0;
            }
            else
            {
                if (x > 10)
                    x = 10;               
                GetComponent<SpriteRenderer>().sprite = sp[x - 1];
                currentSprite = x;
            }

        }
    }
}
