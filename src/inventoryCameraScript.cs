/*
 * Scrolls the inventory or shop camera up and down with a one-finger drag and keeps it between y 0
 * and the end of the list. Each frame it reads the list end, the drag state and the fade state
 * from whichever main script the scene has. It shows an up arrow when scrolled below 0 and a down
 * arrow when more of the list lies below. When neither arrow is needed, it locks scrolling and
 * eases back to the top.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class inventoryCameraScript : MonoBehaviour
{
    public GameObject mainscript;
    public GameObject downArrow, upArrow;
    public float startTrashold;
    public float endTrashold;

    mainInventoryScript inventoryMain;
    mainShopScript shopMain;
    /// <summary>
    /// The list end; maxY + endTrashold is the lowest camera y allowed.
    /// </summary>
    float maxY;
    bool draggin;
    bool cantDrag;
    bool fade;
    bool moving;
    // Start is called before the first frame update
    void Start()
    {
        if (SceneManager.GetActiveScene().name.Contains("inventory"))
        {
            inventoryMain = mainscript.GetComponent<mainInventoryScript>();
        }

        if (SceneManager.GetActiveScene().name.Contains("shop"))
        {
            shopMain = mainscript.GetComponent<mainShopScript>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (inventoryMain != null)
        {
            draggin = inventoryMain.draggin;
            fade = inventoryMain.fade.activeSelf;
            if (inventoryMain.lastItemPosY != maxY)
            {
                maxY = inventoryMain.lastItemPosY;
            }

        }
        else if (shopMain != null)
        {
            draggin = shopMain.canv.activeSelf;
            fade = shopMain.fade.activeSelf;
            if (shopMain.lastItemPosY != maxY)
            {
                maxY = shopMain.lastItemPosY;
            }
        }

        if (transform.position.y >= 0)
        {
            upArrow.SetActive(false);
        }
        else
        {
            upArrow.SetActive(true);
        }

        // With items at 0.3, -0.7 and -1.7 and an endTrashold of e, the down arrow shows while the
        // camera is above -1.7 + e.
        if (transform.position.y <= (maxY+endTrashold))
        {
            downArrow.SetActive(false);
        }
        else
        {
            downArrow.SetActive(true);
        }

        if (!upArrow.activeSelf && !downArrow.activeSelf)
        {
            cantDrag = true;
            if (transform.position.y != 0)
            {
                // A lerp by Time.deltaTime * 10 covers about a sixth of the remaining distance per
                // frame at 60 fps.
                transform.position = Vector3.Lerp(transform.position, new Vector3(0, 0, -10), Time.deltaTime * 10);
            }
        }
        else
        {
            cantDrag = false;
        }

        if (!fade && !draggin && !cantDrag && Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            Vector2 touchDeltaPosition = Input.GetTouch(0).deltaPosition;
            Vector2 touchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);

            // Only touches below startTrashold scroll the camera. It moves against the finger at
            // half speed, scaled by frame time.
            if (touchPos.y < startTrashold)
            {
                transform.Translate(0, -touchDeltaPosition.y * Time.deltaTime * .5f, 0);
            }
        }
     

        // Past either end, the camera eases back: from above 0 to the top, and from below the list
        // end up to maxY + endTrashold.
        if (!cantDrag)
        {
            if (transform.position.y > 0)
            {
                if (transform.position.y > maxY+endTrashold)
                {
                    transform.position = Vector3.Lerp(transform.position, new Vector3(0, 0, -10), Time.deltaTime * 10);
                }
            }
        }

        if (!cantDrag)
        {
            if (transform.position.y < 0)
            {
                if (transform.position.y < (maxY+endTrashold))
                {
                    transform.position = Vector3.Lerp(transform.position, new Vector3(0, maxY+endTrashold, -10), Time.deltaTime * 10);
                }
            }
        }
    }
}
