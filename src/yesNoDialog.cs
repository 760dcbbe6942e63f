/*
 * Confirmation object under a buyButton. Pressing it passes the button's zero-based itemIndex to
 * mainShopScript as the one-based broughtItemIndex, then hides the confirmation.
 */
using UnityEngine;

public class yesNoDialog : MonoBehaviour
{
    buyButton butt;
    mainShopScript main;

    // Start is called before the first frame update
    void Start()
    {
        main = GameObject.Find("Main Camera").GetComponent<mainShopScript>();
        butt = GetComponentInParent<buyButton>();
    }

    private void OnMouseDown()
    {
        main.broughtItemIndex = butt.itemIndex + 1;
        gameObject.SetActive(false);
    }
}
