/*
 * Shows how many rewarded ads remain. The sprite is picked from numbers using the count, and at
 * zero the crystal, number and icon images are tinted with col. Start applies this once, and
 * Update applies it again only when ADwatches differs from watchesCheck, so another script only
 * needs to assign ADwatches.
 */
using UnityEngine;
using UnityEngine.UI;

public class ADwatchControls : MonoBehaviour
{
    public Sprite[] numbers;
    public int ADwatches;
    public GameObject crys, number, icon;
    public Color col;

    /// <summary>
    /// This is the last count drawn. Comparing it with ADwatches each frame skips the sprite and
    /// color work when nothing has changed.
    /// </summary>
    int watchesCheck;
    Image img;

    // Start is called before the first frame update
    void Start()
    {
        watchesCheck = ADwatches;
        img = GetComponent<Image>();
        // A count of 4 or more leaves the current sprite unchanged, because numbers is only
        // indexed below 4.
        if(watchesCheck < 4)
        {
            img.sprite = numbers[watchesCheck];
        }
        if(watchesCheck == 0)
        {
            crys.GetComponent<Image>().color = col;
            number.GetComponent<Image>().color = col;
            icon.GetComponent<Image>().color = col;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(watchesCheck != ADwatches)
        {
            watchesCheck = ADwatches;
            if (watchesCheck < 4)
            {
                img.sprite = numbers[watchesCheck];
            }
            if (watchesCheck == 0)
            {
                crys.GetComponent<Image>().color = col;
                number.GetComponent<Image>().color = col;
                icon.GetComponent<Image>().color = col;
            }
        }
    }
}
