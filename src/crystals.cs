/*
 * Shows the crystal count col as up to five digit sprites, filled from the left slot. Update
 * redraws only when col differs from the last drawn value, and other components change col
 * directly.
 */
using UnityEngine;

public class crystals : MonoBehaviour
{
    public int col;
    public SpriteRenderer[] numbers;
    public Sprite[] numberSprites;
    private int currCol;

    void Start()
    {
        currCol = col;
        string str = "" + col;
        // Above 99999 the display stays at 99999, since there are only five slots.
        if (col > 99999) str = "99999";
        // Clearing every slot first leaves no stale digits, e.g. 120 after 4500 shows 1, 2, 0 and
        // two empty slots.
        for (int i = 0; i < 5; i++) numbers[i].sprite = null;
        for (int i = 0; i < str.Length; i++)
        {
            int idx = (int)char.GetNumericValue(str[i]);
            numbers[i].sprite = numberSprites[idx];
        }
    }
    private void Update()
    {
        if (currCol != col)
        {
            currCol = col;
            string str = "" + col;
            if (col > 99999) str = "99999";
            for (int i = 0; i < 5; i++) numbers[i].sprite = null;
            for (int i = 0; i < str.Length; i++)
            {
                int idx = (int)char.GetNumericValue(str[i]);
                numbers[i].sprite = numberSprites[idx];
            }
        }
    }
}
