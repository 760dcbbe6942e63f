/*
 * Builds a one-second floating label from fields its spawner sets. Child 0 shows the icon chosen
 * by sign, and child 1 an arrow that is flipped when negative and tinted with that sign's positive
 * or negative colour. Children 2 onward show the digits of amount in the same colour.
 */
using UnityEngine;

public class points : MonoBehaviour
{
    public string sign;
    public bool negative;
    public int amount;

    public Color shieldPositive;
    public Color shieldNegative;

    public Color heartPositive;
    public Color heartNegative;

    public Color bottlePositive;
    public Color bottleNegative;

    public Color powerPositive;
    public Color powerNegative;

    public Sprite shield;
    public Sprite heart;
    public Sprite pow;
    public Sprite bottle;
    public Sprite arrow;
    public Sprite[] numbers = new Sprite[10];

    string strAmount;

    

    void Start()
    {
        // Capped at five digits, so children 2 through 6 are the most that are ever used.
        if (amount > 99999)
            amount = 99999;

        SpriteRenderer sprite = transform.GetChild(0).GetComponent<SpriteRenderer>();
        SpriteRenderer arr= transform.GetChild(1).GetComponent<SpriteRenderer>();
        arr.sprite = arrow;
        arr.flipY = negative;

        // An unknown sign leaves the icon unset and the arrow in its default colour.
        switch (sign)
        {
            case "shield":
                sprite.sprite = shield;
                if (negative)
                    arr.color = shieldNegative;
                else
                    arr.color = shieldPositive;
                break;
            case "heart":
                sprite.sprite = heart;
                if (negative)
                    arr.color = heartNegative;
                else
                    arr.color = heartPositive;
                break;
            case "bottle":
                sprite.sprite = bottle;
                if (negative)
                    arr.color = bottleNegative;
                else
                    arr.color = bottlePositive;
                break;
            case "power":
                sprite.sprite = pow;
                if (negative)
                    arr.color = powerNegative;
                else
                    arr.color = powerPositive;
                break;

        }
        // Zero or negative amounts show no digits; 305 fills children 2, 3 and 4 with sprites 3, 0
        // and 5.
        if (amount > 0)
        {
            strAmount = amount + "";

            for (int i = 0; i < strAmount.Length; i++)
            {
                int num = (int)char.GetNumericValue(strAmount[i]);
                transform.GetChild(i + 2).GetComponent<SpriteRenderer>().sprite = numbers[num];
                transform.GetChild(i + 2).GetComponent<SpriteRenderer>().color = arr.color;
            }
        }

        // Removes the label after one second.
        Invoke("die", 1);
    }

    
    void die()
    {
        Destroy(gameObject);
    }
}
