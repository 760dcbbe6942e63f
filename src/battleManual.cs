/*
 * Drives one item sprite across scenes: in the shop it passes its cost to a child, in the match3
 * scene it applies an effect to the knight, and in the inventory scene it becomes draggable.
 * Dragging runs through the mouse callbacks; on release, whatsHere finds what lies under the drop
 * point, and the item either goes back, equips into a slot, swaps places with another item or
 * opens the trash dialog. Shared state lives on mainInventoryScript: its flags trigger sounds, and
 * its td flag blocks grabbing while the trash dialog waits. The equipped flag is recomputed from
 * what sits beneath the item.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class battleManual : MonoBehaviour
{
    /// <summary>
    /// Copied into the crystals component on child 1 when the item is shown in the shop scene.
    /// </summary>
    public int cost;
    /// <summary>
    /// Where the item snaps back to after a drop that is not accepted; refreshed at each grab.
    /// </summary>
    public Vector3 startPos;
    mainInventoryScript main;
    public bool eqOnce;
    /// <summary>
    /// True when a Slot object lies under the item; set by checkForEquip and cleared by destroed.
    /// </summary>
    public bool equiped;
    /// <summary>
    /// Set only in the inventory scene; it gates Update and every mouse handler, whose fields are
    /// assigned only in that scene.
    /// </summary>
    public bool activeDrag = false;

    /// <summary>
    /// Child 0, shown while the item sits in the list and hidden while it is grabbed or equipped.
    /// </summary>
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
            knightController knt = GameObject.Find("knight").GetComponent<knightController>();

            // The effect is applied once, when the match3 scene starts.
            itemFunc(knt);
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

            // Items that mainInventoryScript builds inside a slot learn here that they are
            // equipped.
            checkForEquip();
        }


    }

    // Update is called once per frame
    void Update()
    {
        if (activeDrag)
        {

            // While the trash dialog waits, the collider stays off so no other item can be
            // grabbed.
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

    private void OnMouseDown()
    {
        if (activeDrag)
        {
            main.draggin = true;


            // Grab state: the item moves to the UI layer, drops its mask, is sorted on top and
            // scaled to 0.12, so it stays visible above the list while dragged. OnMouseUp restores
            // scale 0.1 and sorting order 1000.
            startPos = transform.position;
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
    private void OnMouseDrag()
    {
        if (activeDrag)
        {

            // The pointer is mapped with Camera.main and then shifted by the inventory camera's y,
            // so the item follows the finger inside the scrolled list.
            Vector2 newpos = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            transform.position = new Vector2(newpos.x, newpos.y + invCam.transform.position.y);
        }
    }
    private void OnMouseUp()
    {

        if (activeDrag)
        {
            main.draggin = false;
            transform.localScale = new Vector3(0.1f, 0.1f, 0);
            rnd.sortingOrder = 1000;

            Vector2 newpos = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));

            // Drop points below world y 1 get the scroll offset added; points at 1 or above are
            // used unchanged.
            if (newpos.y < 1)
            {
                newpos += new Vector2(0, invCam.transform.position.y);
            }

            GameObject obj = whatsHere(newpos);

            // The drop target decides the outcome: Field unequips or returns the item, Slot equips
            // only an item that is not yet equipped, trash asks for confirmation, any other hit
            // swaps places with that object, and no hit returns the item.
            if (obj != null)
            {
                if (obj.name.Contains("Field"))
                {
                    if (equiped)
                    {
                        // Restoring the slot state first lets unequip move the item to the end of
                        // the list.
                        returnInSlot();
                        unequip();
                    }
                    else
                    {
                        returnInInventory();
                    }
                }
                else
                if (obj.name.Contains("Slot"))
                {
                    if (equiped)
                    {
                        returnInSlot();
                    }
                    else
                    {
                        // The list state is restored first, then equip overwrites position, layer
                        // and mask for the slot.
                        returnInInventory();
                        equip(obj);
                    }
                }
                else
                if (obj.name.Contains("trash"))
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
                        // The item is reset before the swap so that switchItems exchanges its
                        // resting position, not the drop point.
                        returnInInventory();
                    }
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
        // The item's own collider is turned off for the cast, so the query reports what lies under
        // the item and not the item itself. queriesStartInColliders lets a zero-length ray at pos
        // hit the collider that contains it, and it is left false afterwards. The method relies on
        // col, which is set only in the inventory scene.
        Physics2D.queriesStartInColliders = true;
        col.enabled = false;
        RaycastHit2D ray = Physics2D.Raycast(pos, Vector2.zero);
        col.enabled = true;
        Physics2D.queriesStartInColliders = false;

        {
            if (ray.collider != null)
            {
                return ray.collider.gameObject;
            }
        }


        return null;
    }

    /// <summary>
    /// mainInventoryScript calls this via SendMessage when the trash dialog is dismissed.
    /// </summary>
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

    /// <summary>
    /// mainInventoryScript calls this via SendMessage just before it destroys this item.
    /// </summary>
    public void destroed()
    {
        if (equiped)
        {
            equiped = false;
        }
    }

    /// <summary>
    /// Equipped resting state: level layer, no mask, description hidden.
    /// </summary>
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

    /// <summary>
    /// List resting state: the Dialogs layer, which shiftItemsUp and refillVariables scan, masked
    /// to the list area, with the description shown.
    /// </summary>
    void returnInInventory()
    {
        transform.position = startPos;
        if (descript.activeSelf == false)
        {
            descript.SetActive(true);
        }
        gameObject.layer = LayerMask.NameToLayer("Dialogs");
        rnd.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
    }

    void equip(GameObject slot)
    {
        // main.eq makes mainInventoryScript play the equip sound and emote on its next Update;
        // shiftItemsUp then closes the gap the item left in the list.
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
        // Places the item one unit below the last item, so lastItemPosY -1.7 gives y -2.7. A value
        // of 0, or one above 0.3 (shiftItemsUp leaves 10 when the list is empty), puts it at the
        // top, at 0.3.
        if (main.lastItemPosY != 0 && main.lastItemPosY <= .3f)
        {
            transform.position = new Vector3(-1.5f, main.lastItemPosY - 1, 0);
        }
        else
        {
            transform.position = new Vector3(-1.5f, 0.3f, 0);
        }
        // Keeps the list end current, so the camera's scroll limit and the next unequip see the
        // new last item.
        main.lastItemPosY = transform.position.y;
        if (descript.activeSelf == false)
        {
            descript.SetActive(true);
        }
        gameObject.layer = LayerMask.NameToLayer("Dialogs");
        rnd.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        checkForEquip();
    }

    void throwAway(GameObject trash)
    {
        // Deletion waits for a tap; mainInventoryScript's Update settles it through trowAwayItem.
        col.enabled = false;
        trash.transform.GetChild(0).gameObject.SetActive(true);
        main.td = true;
        main.trowAwayItem = gameObject;
    }

    void switchItems(GameObject item2)
    {
        main.sw = true;

        // Captures this item's state before overwriting it. This item then takes item2's position,
        // description visibility, layer and mask, and item2 gets the captured values. item2 needs
        // a child 0 and a SpriteRenderer.
        Vector3 item1Pos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        bool item1Desc;
        if (descript.activeSelf)
        {
            item1Desc = true;
        }
        else
        {
            item1Desc = false;
        }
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

        // Both items check again what lies under them, so the equipped flags follow the swap:
        // moving a list item onto an equipped one equips it and unequips the other.
        checkForEquip();
        item2.SendMessage("checkForEquip");
    }

    void itemFunc(knightController knt)
    {
        if (knt != null)
        {
            // Each instance that starts in match3 doubles the knight's expUpMultiplier once.
            knt.expUpMultiplier *= 2;
        }
    }
}
