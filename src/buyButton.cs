/*
 * Shop buy button that greys itself out and disables its collider while
 * mainShopScript.userCrystals is below itemPrice. A completed click sets yesNo and shows child 0,
 * the confirmation object. The confirmation's own click handler, yesNoDialog, posts the purchase
 * to mainShopScript.
 */
using UnityEngine;

public class buyButton : MonoBehaviour
{
    public bool yesNo;
    public int itemIndex, itemPrice;

    mainShopScript main;
    SpriteRenderer rnd;
    BoxCollider2D coll;

    // Start is called before the first frame update
    void Start()
    {
        main = GameObject.Find("Main Camera").GetComponent<mainShopScript>();
        rnd = GetComponent<SpriteRenderer>();
        coll = GetComponent<BoxCollider2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if (yesNo)
        {
            // While the confirmation is open, any frame with the left button held closes it again.
            if (Input.GetMouseButton(0))
            {
                yesNo = false;
                transform.GetChild(0).gameObject.SetActive(false);
            }
        }
        // A disabled collider also blocks OnMouseUpAsButton, so an unaffordable item cannot open
        // its confirmation.
        if (main.userCrystals >= itemPrice)
        {
            if (rnd.color != Color.white)
            {
                rnd.color = Color.white;
            }
            if (!coll.enabled)
            {
                coll.enabled = true;
            }
        }
        else
        {
            if (rnd.color != Color.gray)
            {
                rnd.color = Color.gray;
            }
            if (coll.enabled)
            {
                coll.enabled = false;
            }
        }
    }

    private void OnMouseUpAsButton()
    {
        if (!yesNo)
        {
            yesNo = true;
            transform.GetChild(0).gameObject.SetActive(true);
        }
    }
}
