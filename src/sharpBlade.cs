/*
 * Makes an item behave by scene: in the shop it shows its cost on a child, in match3 it raises the
 * knight's attack by 10, and in the inventory scene it can be dragged. On release, whatsHere
 * raycasts the drop point and the hit object's name routes to equip, unequip, throwAway or
 * switchItems. checkForEquip sets equiped from whatever lies under the item. Update turns each
 * change of equiped into one +10 or -10 change of main.power, using eqOnce as a latch.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class sharpBlade : MonoBehaviour
{
    public int cost;
    /// <summary>
    /// Position the item snaps back to. It is refreshed on each press, so a drop with no valid
    /// target returns the item to where the drag began.
    /// </summary>
    public Vector3 startPos;
    mainInventoryScript main;
    /// <summary>
    /// True while the 10 power points are counted in main.power, so Update adds or removes them
    /// once per change of equiped rather than every frame.
    /// </summary>
    public bool eqOnce = false;
    public bool equiped = false;
    /// <summary>
    /// Set only in the inventory scene; elsewhere Update and the mouse handlers do nothing.
    /// </summary>
    public bool activeDrag = false;
    /// <summary>
    /// The first child, shown while the item is in the list and hidden while it is in a slot or
    /// being dragged.
    /// </summary>
    GameObject descript;
    GameObject invCam;

    SpriteRenderer rnd;
    BoxCollider2D col;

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
            // Sets equiped from the start position, so an item that loads in a slot gets its bonus
            // on the first Update.
            checkForEquip();
        }
    }
    void Update()
    {
        if (activeDrag)
        {
            // While main.td is set, every item keeps its collider off, so none can be pressed or
            // hit by raycasts until main.td is cleared.
            if (main.td)
            {
                if (col.enabled)
                    col.enabled = false;
            }
            else
            {
                if (!col.enabled)
                    col.enabled = true;
            }

            // Example: equip sets equiped, the next frame adds 10 and sets eqOnce; after unequip
            // the next frame subtracts 10, so power returns to its old value.
            if (equiped)
            {
                if (!eqOnce)
                {
                    main.power += 10;
                    eqOnce = true;
                }
            }
            else
            {
                if (eqOnce)
                {
                    main.power -= 10;
                    eqOnce = false;
                }
            }
        }
    }
    public void checkForEquip()
    {
        // Only a hit whose name contains "Slot" (case-sensitive) counts as equipped; empty space
        // or any other object clears the flag.
        GameObject crnt = whatsHere(transform.position);
        if (crnt != null)
        {
            if (crnt.name.Contains("Slot"))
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
            // The UI layer, no mask clipping, sortingOrder 1001 and a scale of 0.12 draw the
            // dragged item above the others; OnMouseUp restores a scale of 0.1 and sortingOrder
            // 1000.
            main.draggin = true;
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
            Vector2 objPosition = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            transform.position = new Vector2(objPosition.x, objPosition.y + invCam.transform.position.y);
        }
    }
    private void OnMouseUp()
    {
        if (activeDrag)
        {
            main.draggin = false;
            transform.localScale = new Vector3(0.1f, 0.1f, 0);
            rnd.sortingOrder = 1000;
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            // Only drop points below y = 1 get the camera's vertical offset; for example, y 0.5
            // with the camera at y -3 is tested at -2.5.
            if(mousePos.y < 1)
                mousePos += new Vector2(0f, invCam.transform.position.y);
            GameObject curnt = whatsHere(mousePos);
            if (curnt != null)
            {
                // Names are matched in the order Field, Slot, trash. Any other hit is treated as
                // an item to swap with, and empty space snaps the item back.
                if (curnt.name.Contains("Field"))
                {
                    if (equiped)
                    {
                        returnInSlot();
                        unequip();
                    }
                    else
                        returnInInventory();
                }
                else if (curnt.name.Contains("Slot"))
                {
                    // An equipped item dropped on a slot goes back to its own slot; only an item
                    // from the list can be equipped.
                    if (equiped)
                        returnInSlot();
                    else
                    {
                        returnInInventory();
                        equip(curnt);
                    }
                }
                else if (curnt.name.Contains("trash"))
                    throwAway(curnt);
                else
                {
                    if (equiped)
                        returnInSlot();
                    else
                        returnInInventory();
                    // The return calls restore startPos first, so the swap gives the other item
                    // this item's position from before the drag, not the drop point.
                    switchItems(curnt);
                }
            }
            else
            {
                if (equiped)
                    returnInSlot();
                else
                    returnInInventory();
            }
        }
    }
    GameObject whatsHere(Vector2 pos)
    {
        // This item's collider is turned off so the ray does not report the item itself. With
        // queriesStartInColliders on, a zero-direction ray reports a collider that contains pos.
        // Both settings are restored.
        Physics2D.queriesStartInColliders = true;
        col.enabled = false;
        var hit = Physics2D.Raycast(pos, Vector2.zero);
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
            returnInSlot();
        else
            returnInInventory();
    }
    /// <summary>
    /// eqOnce stays set, so the next Update removes the 10 power points.
    /// </summary>
    public void destroed()
    {
        if (equiped)
            equiped = false;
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
    void equip(GameObject slot)
    {
        // After snapping to the slot at z = 0, checkForEquip reads the slot under the new
        // position, then main shifts the list items up.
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
        // Example: lastItemPosY 0.3 puts the item at y -0.7 and stores -0.7, so the next unequip
        // goes to -1.7. A value of 0, or one above 0.3, puts it at y 0.3.
        if(main.lastItemPosY != 0 && main.lastItemPosY <= 0.3f)
            transform.position = new Vector3(-1.5f, main.lastItemPosY - 1, 0);
        else
            transform.position = new Vector3(-1.5f, 0.3f, 0);
        main.lastItemPosY = transform.position.y;
        if (!descript.activeSelf)
        {
            descript.SetActive(true);
        }
        gameObject.layer = LayerMask.NameToLayer("Dialogs");
        rnd.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        checkForEquip();
    }
    void throwAway(GameObject trash)
    {
        // The item is not moved here: it loses its collider, the trash's first child is shown, and
        // main gets this object as trowAwayItem with td set.
        col.enabled = false;
        trash.transform.GetChild(0).gameObject.SetActive(true);
        main.td = true;
        main.trowAwayItem = gameObject;
    }
    void switchItems(GameObject item2)
    {
        main.sw = true;
        // These values are saved first because item2's values overwrite them before item2 receives
        // them.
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
        // SendMessage reaches checkForEquip on any item class by name, so both items recompute
        // equiped from their new places.
        item2.SendMessage("checkForEquip");
    }
    void itemFunc(knightController knt)
    {
        if (knt != null)
        {
            knt.atk += 10;
        }
    }
}
