using UnityEngine;

public class propertiesScript : MonoBehaviour
{
    public SpriteRenderer[] powerNumbers;
    public SpriteRenderer[] hpNumbers;
    public SpriteRenderer[] shieldNumbers;

    public Sprite[] numbers;

    public int pwr;
    public int h;
    public int sh;

    string str;
    int pwr1, h1, sh1, pwrOld, hOld, shOld;
    // Start is called before the first frame update
    void Start()
    {
        pwr1 = pwr;
        pwrOld = pwr;
        h1 = h;
        hOld = h;
        sh1 = sh;
        shOld = sh;

        if (pwr1 > 999999)
        {
            pwr1 = 999999;
        }

        str = pwr1 + "";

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

        if (h1 > 999999)
        {
            h1 = 999999;
        }

        str = h1 + "";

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

        if (sh1 > 999999)
        {
            sh1 = 999999;
        }

        str = sh1 + "";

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
        if (sh != sh1)
        {
            sh1 = sh;

            if (sh1 > 999999)
            {
                sh1 = 999999;
            }

            str = sh1 + "";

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

            if (sh1 == shOld)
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


        if (pwr != pwr1)
        {
            pwr1 = pwr;

            if (pwr1 > 999999)
            {
                pwr1 = 999999;
            }

            str = pwr1 + "";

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

            if (pwr1 == pwrOld)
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

        if (h != h1)
        {
            h1 = h;

            if (h1 > 999999)
            {
                h1 = 999999;
            }

            str = h1 + "";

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

            if (h1 == hOld)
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
