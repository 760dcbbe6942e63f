/*
 * Drives one shield item differently per scene: the shop shows its cost, match3 gives the knight
 * 100 extra defence and a 25 reflect percent, and the inventory scene makes it draggable. When it
 * is released over a target, whatsHere finds the hit object and its name picks equip, unequip,
 * trash or swap. checkForEquip derives equiped from the ground under the item. Update adds or
 * removes 100 on main.shield once per change of that flag, with eqOnce recording whether the 100
 * is currently applied.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class tornyShield : MonoBehaviour
{
    public int cost;
    /// <summary>
    /// Return point for the item. It is saved again on each press, so any drop that doesn't move
    /// the item puts it back where the drag began.
    /// </summary>
    public Vector3 startPos;
    mainInventoryScript main;
    /// <summary>
    /// Marks the 100 shield points as already in main.shield, so they are added or removed exactly
    /// once per change of equiped.
    /// </summary>
    public bool eqOnce = false;
    public bool equiped = false;
    /// <summary>
    /// Enabled only in the inventory scene; otherwise Update and the mouse handlers exit at once.
    /// </summary>
    public bool activeDrag = false;
    /// <summary>
    /// The first child; shown in the list view and hidden while the item is in a slot or carried.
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
            // The initial check lets an item that starts in a slot add its shield on the first
            // Update.
            checkForEquip();
        }
    }
    void Update()
    {
        if (activeDrag)
        {
            // Every item disables its collider while main.td is set, which blocks presses and
            // raycast hits until main.td is cleared.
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

            // Example: shield 0 becomes 100 on the first frame equiped is true, and returns to 0
            // on the first frame it is false again.
            if (equiped)
            {
                if (!eqOnce)
                {
                    main.shield += 100;
                    eqOnce = true;
                }
            }
            else
            {
                if (eqOnce)
                {
                    main.shield -= 100;
                    eqOnce = false;
                }
            }
        }
    }
    public void checkForEquip()
    {
        // The item's own position is tested: a hit whose name contains "Slot" sets equiped; no hit
        // or any other name clears it.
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
            // Dragging uses layer UI, no masking, order 1001 and a scale of 0.12, so the held item
            // is drawn on top; release returns it to a scale of 0.1 and order 1000.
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
            // Adds the inventory camera's y so the item stays with the cursor after the view is
            // scrolled.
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
            // Only points below y = 1 are shifted. For example, a point at y 0.2 with the camera
            // at y -4 is tested at -3.8.
            if (mousePos.y < 1)
                mousePos += new Vector2(0f, invCam.transform.position.y);
            GameObject curnt = whatsHere(mousePos);
            if (curnt != null)
            {
                // Order of tests: Field, then Slot, then trash; anything else hit is treated as
                // another item, and no hit sends the item back.
                if (curnt.name.Contains("Field"))
                {
                    if (equiped)
                    {
                        // The item first returns to its slot look, then unequip moves it to the
                        // list column and flags main.uneq.
                        returnInSlot();
                        unequip();
                    }
                    else
                        returnInInventory();
                }
                else if (curnt.name.Contains("Slot"))
                {
                    // An item already in a slot cannot move to another slot; it just returns.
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
                    // Both return branches restore startPos first, so the swap hands the other
                    // item this item's location from before the drag.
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
        // The raycast would otherwise find this item's own collider. A zero-direction ray with
        // queriesStartInColliders on reports a collider that contains pos. Both settings go back
        // afterwards.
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
    /// Turning off equiped leaves eqOnce set, so the next Update takes the 100 back off
    /// main.shield.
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
        // Flags main.eq, snaps the item to the slot at z = 0, confirms equiped from the slot now
        // underneath, then asks main to shift the list up.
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
        // Example: a stored y of 0.3 places the item at -0.7, and -0.7 places it at -1.7. A stored
        // 0 or any value above 0.3 puts it at 0.3. The result becomes the new stored y.
        if (main.lastItemPosY != 0 && main.lastItemPosY <= 0.3f)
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
        // Nothing is removed here: the collider is disabled, the trash's first child is shown, and
        // main holds this object in trowAwayItem with td set.
        col.enabled = false;
        trash.transform.GetChild(0).gameObject.SetActive(true);
        main.td = true;
        main.trowAwayItem = gameObject;
    }
    void switchItems(GameObject item2)
    {
        main.sw = true;
        // This item's state is captured before item2's values replace it, then applied to item2.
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
        // Both swapped items recheck their slot status; SendMessage reaches checkForEquip on item2
        // by name, whatever its class.
        item2.SendMessage("checkForEquip");
    }
    void itemFunc(knightController knt)
    {
        if(knt != null)
        {
            // plusDef grows by 100 each time Start runs in match3, while reflectPercent is set to
            // 25 and replaces any earlier value.
            knt.plusDef += 100;
            knt.reflectPercent = 25;
        }
    }
}
