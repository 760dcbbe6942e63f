/*
 * Shows power, hp and shield as rows of six digit sprites, drawn from the pwr, h and sh values
 * that mainInventoryScript writes. Start draws all three rows and records the values as the
 * baseline. Update redraws a row only when its value changes, then tints it yellow if it differs
 * from the baseline and white if it matches. Start leaves the colours as they are set in the
 * scene.
 */
using UnityEngine;

public class propertiesScript : MonoBehaviour
{
    public SpriteRenderer[] powerNumbers;
    public SpriteRenderer[] hpNumbers;
    public SpriteRenderer[] shieldNumbers;

    /// <summary>
    /// Indexed by digit value, so numbers[3] is the sprite for 3 and the array needs ten entries.
    /// </summary>
    public Sprite[] numbers;

    public int pwr;
    public int h;
    public int sh;

    string str;
    /// <summary>
    /// The Shown values are what each row currently displays; the Old values are the baseline taken
    /// in Start.
    /// </summary>
    int pwrShown, hShown, shShown, pwrOld, hOld, shOld;
    // Start is called before the first frame update
    void Start()
    {
        pwrShown = pwr;
        pwrOld = pwr;
        hShown = h;
        hOld = h;
        shShown = sh;
        shOld = sh;

        // Values above 999999 are clamped so that six slots are always enough.
        if (pwrShown > 999999)
        {
            pwrShown = 999999;
        }

        str = pwrShown + "";

        // Digits fill from the left and leftover slots are cleared: 35 sets slot 0 to numbers[3],
        // slot 1 to numbers[5] and slots 2 to 5 to null.
        for (int i = 0; i < 6; i++)
        {

            if (i < str.Length)
            {
                // GetNumericValue gives a digit character's value as a double, which is cast to an
                // index into numbers.
                int num = (int)char.GetNumericValue(str[i]);

                powerNumbers[i].sprite = numbers[num];
            }
            else
            {
                powerNumbers[i].sprite = null;
            }
        }

        if (hShown > 999999)
        {
            hShown = 999999;
        }

        str = hShown + "";

        for (int i = 0; i < 6; i++)
        {

            if (i < str.Length)
            {
                int num = (int)char.GetNumericValue(str[i]);

                hpNumbers[i].sprite = numbers[num];
            }
            else
            {
                hpNumbers[i].sprite = null;
            }
        }

        if (shShown > 999999)
        {
            shShown = 999999;
        }

        str = shShown + "";

        for (int i = 0; i < 6; i++)
        {

            if (i < str.Length)
            {
                int num = (int)char.GetNumericValue(str[i]);

                shieldNumbers[i].sprite = numbers[num];
            }
            else
            {
                shieldNumbers[i].sprite = null;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Each row is checked on its own, so their order does not matter.
        if (sh != shShown)
        {
            shShown = sh;

            if (shShown > 999999)
            {
                shShown = 999999;
            }

            str = shShown + "";

            for (int i = 0; i < 6; i++)
            {

                if (i < str.Length)
                {
                    int num = (int)char.GetNumericValue(str[i]);

                    shieldNumbers[i].sprite = numbers[num];
                }
                else
                {
                    shieldNumbers[i].sprite = null;
                }
            }

            // The tint shows a difference from the Start value: shield 35 raised to 40 turns
            // yellow, and going back to 35 turns it white. Cleared slots are skipped.
            if (shShown == shOld)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (shieldNumbers[i].sprite != null)
                    {
                        shieldNumbers[i].color = Color.white;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    if (shieldNumbers[i].sprite != null)
                    {
                        shieldNumbers[i].color = Color.yellow;
                    }
                }
            }

        }


        // Same redraw and tint as the shield row, for power.
        if (pwr != pwrShown)
        {
            pwrShown = pwr;

            if (pwrShown > 999999)
            {
                pwrShown = 999999;
            }

            str = pwrShown + "";

            for (int i = 0; i < 6; i++)
            {

                if (i < str.Length)
                {
                    int num = (int)char.GetNumericValue(str[i]);

                    powerNumbers[i].sprite = numbers[num];
                }
                else
                {
                    powerNumbers[i].sprite = null;
                }
            }

            if (pwrShown == pwrOld)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (powerNumbers[i].sprite != null)
                    {
                        powerNumbers[i].color = Color.white;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    if (powerNumbers[i].sprite != null)
                    {
                        powerNumbers[i].color = Color.yellow;
                    }
                }
            }
        }

        // Same again for hp.
        if (h != hShown)
        {
            hShown = h;

            if (hShown > 999999)
            {
                hShown = 999999;
            }

            str = hShown + "";

            for (int i = 0; i < 6; i++)
            {

                if (i < str.Length)
                {
                    int num = (int)char.GetNumericValue(str[i]);

                    hpNumbers[i].sprite = numbers[num];
                }
                else
                {
                    hpNumbers[i].sprite = null;
                }
            }

            if (hShown == hOld)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (hpNumbers[i].sprite != null)
                    {
                        hpNumbers[i].color = Color.white;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    if (hpNumbers[i].sprite != null)
                    {
                        hpNumbers[i].color = Color.yellow;
                    }
                }
            }
        }
    }
}
