/*
 * Runs a pendant item that changes the knight's stats once in match3, shows its price in the shop,
 * and can be dragged in the inventory scene. Dragging goes from OnMouseDown through OnMouseDrag to
 * OnMouseUp, which probes the drop point with whatsHere. Based on the name of the collider found,
 * the item is equipped, unequipped, swapped, trashed or returned. equiped is set again through
 * checkForEquip after each move that changes placement, and mainInventoryScript is told through
 * its flags.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class rabbitPendant : MonoBehaviour
{
    public int cost;
    public Vector3 startPos;
    mainInventoryScript main;
    public bool eqOnce;
    public bool equiped;
    /// <summary>
    /// Only the inventory branch of Start sets this, and the per-frame and mouse code check it
    /// before using main, col, rnd or invCam.
    /// </summary>
    public bool activeDrag;
    GameObject descript;
    GameObject invCam;
    SpriteRenderer rnd;
    BoxCollider2D col;
    // Start is called before the first frame update
    void Start()
    {
        if (SceneManager.GetActiveScene().name == "shop")
        {
            GameObject crys = transform.GetChild(1).gameObject;
            crys.GetComponent<crystals>().col = cost;
            crys.SetActive(true);
        }
        if (SceneManager.GetActiveScene().name == "match3")
        {
            itemFunc(GameObject.Find("knight").GetComponent<knightController>());
        }
        if (SceneManager.GetActiveScene().name == "inventory")
        {
            invCam = GameObject.Find("invCamera");
            col = GetComponent<BoxCollider2D>();
            activeDrag = true;
            main = GameObject.Find("Main Camera").GetComponent<mainInventoryScript>();
            startPos = transform.position;
            descript = transform.GetChild(0).gameObject;
            rnd = GetComponent<SpriteRenderer>();
            // An item that starts on a collider named with "Slot" begins equipped.
            checkForEquip();
        }        
    }

    // Update is called once per frame
    void Update()
    {
        if(activeDrag)
        {
            // The collider follows main.td each frame, staying off while it is set so the pendant
            // cannot be picked up.
            if (main.td)
            {
                if (col.enabled)
                {
                    col.enabled = false;
                }
            }
            else
            {
                if (!col.enabled)
                {
                    col.enabled = true;
                }
            }
        }
    }

    public void checkForEquip()
    {
        GameObject obj = whatsHere(transform.position);
        if (obj != null)
        {
            if (obj.name.Contains("Slot"))
            {
                equiped = true;
            }
            else
            {
                equiped = false;
            }
        }
        else
        {
            equiped = false;
        }
    }

    void OnMouseDown()
    {
        if (activeDrag)
        {
            main.draggin = true;
            startPos = transform.position;
            // During the drag the pendant sits on the UI layer without mask clipping, at sorting
            // order 1001 and scale 0.12; release brings it back to 1000 and 0.1.
            gameObject.layer = LayerMask.NameToLayer("UI");
            rnd.maskInteraction = SpriteMaskInteraction.None;
            rnd.sortingOrder = 1001;
            transform.localScale = new Vector3(0.12f, 0.12f, 0);
            if (descript.activeSelf)
            {
                descript.SetActive(false);
            }
        }
        
    }

    void OnMouseDrag()
    {
        if (activeDrag)
        {
            Vector2 point = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            transform.position = new Vector2(point.x, point.y + invCam.transform.position.y);
        }
    }

    void OnMouseUp()
    {
        if (activeDrag)
        {
            main.draggin = false;
            transform.localScale = new Vector3(0.1f, 0.1f, 0);
            rnd.sortingOrder = 1000;
            Vector2 point = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            // The inventory camera's y is added only when the converted y is below 1, unlike
            // during the drag, where it is always added.
            if (point.y < 1f)
            {
                point += new Vector2(0, invCam.transform.position.y);
            }
            GameObject obj = whatsHere(point);
            if (obj != null)
            {
                // Order decides ties: "Field" first, then "Slot", then "trash", and any other hit
                // is treated as an item to swap with.
                if (obj.name.Contains("Field"))
                {
                    if (equiped)
                    {
                        returnInSlot();
                        unequip();
                    }
                    else
                    {
                        returnInInventory();
                    }
                }
                else if (obj.name.Contains("Slot"))
                {
                    if (equiped)
                    {
                        returnInSlot();
                    }
                    else
                    {
                        returnInInventory();
                        equip(obj);
                    }

                }
                else if (obj.name.Contains("trash"))
                {
                    throwAway(obj);
                }
                else
                {
                    if (equiped)
                    {
                        returnInSlot();
                    }
                    else
                    {
                        returnInInventory();
                    }
                    // Running after the return call means the other item is moved to this
                    // pendant's startPos.
                    switchItems(obj);
                }
            }
            else
            {
                if (equiped)
                {
                    returnInSlot();
                }
                else
                {
                    returnInInventory();
                }
            }
        }
    }

    GameObject whatsHere(Vector2 pos)
    {
        // Turning queriesStartInColliders on lets a zero-length raycast hit whatever collider
        // contains the point. The pendant's own collider is off during the query, and it ends
        // enabled.
        Physics2D.queriesStartInColliders = true;
        col.enabled = false;
        RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
        col.enabled = true;
        Physics2D.queriesStartInColliders = false;
        if (hit.collider != null)
        {
            return hit.collider.gameObject;
        }
        return null;
    }

    public void returnItem()
    {
        if (equiped)
        {
            returnInSlot();
        }
        else
        {
            returnInInventory();
        }
    }

    public void destroed()
    {
        if (equiped)
        {
            equiped = false;
        }
    }

    void returnInSlot()
    {
        transform.position = startPos;
        if (descript.activeSelf)
        {
            descript.SetActive(false);
        }
        gameObject.layer = LayerMask.NameToLayer("level");
        rnd.maskInteraction = SpriteMaskInteraction.None;
    }

    void returnInInventory()
    {
        transform.position = startPos;
        if (!descript.activeSelf)
        {
            descript.SetActive(true);
        }
        gameObject.layer = LayerMask.NameToLayer("Dialogs");
        rnd.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
    }

    /// <summary>
    /// Callers reset the pendant to startPos first; this then snaps it to the slot's x and y with z
    /// set to 0, and runs main.shiftItemsUp after equiped has become true.
    /// </summary>
    void equip(GameObject slot)
    {
        main.eq = true;
        transform.position = new Vector3(slot.transform.position.x, slot.transform.position.y, 0);
        if (descript.activeSelf)
        {
            descript.SetActive(false);
        }
        gameObject.layer = LayerMask.NameToLayer("level");
        rnd.maskInteraction = SpriteMaskInteraction.None;
        checkForEquip();
        main.shiftItemsUp();
    }

    void unequip()
    {
        main.uneq = true;
        // With main.lastItemPosY at 0.3 the pendant goes to y -0.7, and the next one to -1.7; 0 or
        // values above 0.3 restart the column at 0.3.
        if (main.lastItemPosY != 0 && main.lastItemPosY <= 0.3f)
        {
            transform.position = new Vector3(-1.5f, main.lastItemPosY - 1, 0);
        }
        else
        {
            transform.position = new Vector3(-1.5f, 0.3f, 0);
        }
        main.lastItemPosY = transform.position.y;
        if (!descript.activeSelf)
        {
            descript.SetActive(true);
        }
        gameObject.layer = LayerMask.NameToLayer("Dialogs");
        rnd.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        checkForEquip();
    }

    /// <summary>
    /// The pendant is left where it was dropped and made unclickable; main.trowAwayItem records it,
    /// and child 0 of the trash object is switched on.
    /// </summary>
    void throwAway(GameObject trash)
    {
        col.enabled = false;
        trash.transform.GetChild(0).gameObject.SetActive(true);
        main.td = true;
        main.trowAwayItem = this.gameObject;
    }

    void switchItems(GameObject item2)
    {
        main.sw = true;
        Vector3 item1Pos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        bool item1Desc = descript.activeSelf;
        int item1layer = gameObject.layer;
        SpriteMaskInteraction item1mask = rnd.maskInteraction;

        transform.position = item2.transform.position;
        descript.SetActive(item2.transform.GetChild(0).gameObject.activeSelf);
        gameObject.layer = item2.layer;
        rnd.maskInteraction = item2.GetComponent<SpriteRenderer>().maskInteraction;

        item2.transform.position = item1Pos;
        item2.transform.GetChild(0).gameObject.SetActive(item1Desc);
        item2.layer = item1layer;
        item2.GetComponent<SpriteRenderer>().maskInteraction = item1mask;



        checkForEquip();
        // Calls checkForEquip by name on every script of item2, so the swapped item also works out
        // equiped from its new spot.
        item2.SendMessage("checkForEquip");
    }

    void itemFunc(knightController knt)
    {
        if (knt != null)
        {
            // Doubles expDownMultiplier (1.5 becomes 3) and sets crystalDropChance to 1.
            knt.expDownMultiplier *= 2;
            knt.crystalDropChance = 1f;
        }
    }

}
