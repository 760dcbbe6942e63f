/*
 * Mirrors the knight's exp and lvl on a level counter of up to three digit sprites and a 100-step
 * fill bar, redrawing only when either value changes from the one last seen.
 */
using UnityEngine;

public class expBarController : MonoBehaviour
{
    SpriteRenderer barSprite;
    knightController knight;
    public Sprite[] bar = new Sprite[100];
    public Sprite[] numbers = new Sprite[10];

    /// <summary>
    /// Children 2 to 4, filled left to right from the level's decimal digits.
    /// </summary>
    SpriteRenderer[] number = new SpriteRenderer[3];
    int exp;
    int lvl;
    int maxExp;
    string str;
    
    void Start()
    {
        barSprite = transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>();
        number[0] = transform.GetChild(2).gameObject.GetComponent<SpriteRenderer>();
        number[1] = transform.GetChild(3).gameObject.GetComponent<SpriteRenderer>();
        number[2] = transform.GetChild(4).gameObject.GetComponent<SpriteRenderer>();

        knight = GameObject.Find("knight").GetComponent<knightController>();
        exp = knight.exp;
        lvl = knight.lvl;
        maxExp = knight.maxExp;

        // Capped at 999 so the level string never needs more than the three digit slots.
        if (lvl > 999)
            lvl = 999;

        str = lvl + "";

        for(int i = 0; i < str.Length; i++)
        {
            int num = (int)char.GetNumericValue(str[i]);
            number[i].sprite = numbers[num];
        }

        barSprite.sprite = bar[Mathf.CeilToInt((knight.exp * 100f) / (knight.lvl * knight.lvl * 10))];
    }
    
    void Update()
    {
        if(knight.exp != exp || knight.lvl != lvl)
        {
            exp = knight.exp;
            lvl = knight.lvl;        
            if (lvl > 999)
                lvl = 999;

            str = lvl + "";

            // All three slots are visited, so a one-digit level sets slots 1 and 2 to null.
            for(int i = 0; i < 3; i++)
            {
                if (i < str.Length)
                {
                    int num = (int)char.GetNumericValue(str[i]);
                    number[i].sprite = numbers[num];
                }
                else
                {
                    number[i].sprite = null;
                }
            }

            maxExp = knight.maxExp;
            // E.g. exp 45 of maxExp 60 gives ceil(75.0) = 75; a fill of 100 or more keeps the
            // previous sprite.
            int fill = Mathf.CeilToInt((exp * 100f) / maxExp);
            if (fill < 100)
                barSprite.sprite = bar[fill];
        }
    }
}
