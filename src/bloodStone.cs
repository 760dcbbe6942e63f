/*
 * Runs one equippable item in three scenes, chosen by the active scene's name. In the shop it
 * shows its price on a child counter. In match3 it adds 100 to the knight's plusHP. In the
 * inventory it becomes a draggable icon whose drag handlers run in the order down, drag, up. On
 * release, whatsHere finds the object under the cursor, and the item is sent by that object's name
 * to a slot, field, trash or swap handler. Placement state is shared with the scene's
 * mainInventoryScript through fields such as draggin, eq, uneq, sw, td and hp, and Update turns
 * equiped into a one-time +100 on main.hp.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class bloodStone : MonoBehaviour
{
    /// <summary>
    /// Price copied into the crystals counter on the second child in the shop scene.
    /// </summary>
    public int cost;
    /// <summary>
    /// Where a rejected drop snaps back to; refreshed at each OnMouseDown, so it follows the item's
    /// last resting place.
    /// </summary>
    public Vector3 startPos;
    mainInventoryScript main;
    /// <summary>
    /// True while the +100 hp bonus is applied, so Update adds or removes it exactly once per
    /// change of equiped.
    /// </summary>
    public bool eqOnce;
    public bool equiped;
    /// <summary>
    /// Set only in the inventory scene; every input handler and Update check it, because main, col,
    /// rnd and descript are assigned only there.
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
            // Child 1 must carry the crystals component; child 0 is the description used in the
            // inventory.
            GameObject crys = transform.GetChild(1).gameObject;
            crys.GetComponent<crystals>().col = cost;
            crys.SetActive(true);
        }

        if (SceneManager.GetActiveScene().name == "match3")
        {
            // Applies the effect as soon as this object starts in match3, whatever equiped was;
            // the null check covers only a missing knightController component.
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
            // Sets equiped from what lies under the item's starting position.
            checkForEquip();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (activeDrag)
        {
            // Keeps the collider off while main.td is set, so the item can't be picked up, and
            // turns it back on once td clears.
            if (main.td)
            {
                if (col.enabled == true)
                {
                    col.enabled = false;
                }
            }
            else if (col.enabled == false)
            {
                col.enabled = true;
            }
            // Example: main.hp 500 and the item dropped on a slot; the first frame with equiped
            // true gives 600 and sets eqOnce, later frames leave it, and the first frame after
            // leaving the slot gives 500 again.
            if (equiped) {
                if (!eqOnce)
                {
                    main.hp += 100;
                    eqOnce = true;
                }
            }
            else if (eqOnce == true)
            {
                main.hp -= 100;
                eqOnce = false;
            }
        }

    }
    public void checkForEquip()
    {
        // Probes the item's own position; equiped becomes true only when the object found there
        // has "Slot" in its name, and false when nothing is found or the name differs.
        GameObject itm = whatsHere(transform.position);
        if (itm != null) {
            if (itm.name.Contains("Slot"))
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
            startPos = transform.position;
            // Drag look: UI layer, unmasked, drawn above resting items (1001 against 1000) and
            // enlarged from 0.1 to 0.12. OnMouseUp restores order and scale; the return methods
            // set layer and mask.
            gameObject.layer = LayerMask.NameToLayer("UI");
            rnd.maskInteraction = SpriteMaskInteraction.None;
            rnd.sortingOrder = 1001;
            transform.localScale = new Vector3(0.12f, 0.12f, 0);
            if (descript.activeSelf == true)
            {
                descript.SetActive(false);
            }
        }
    }
    private void OnMouseDrag()
    {
        if (activeDrag)
        {
            Vector2 mPos = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            // Adds the inventory camera's y so the item stays under the cursor when that camera
            // has moved.
            transform.position = new Vector2(mPos.x, mPos.y + invCam.transform.position.y);
        }
    }
    private void OnMouseUp()
    {
        if (activeDrag)
        {
            main.draggin = false;
            transform.localScale = new Vector3(0.1f, 0.1f, 0);
            rnd.sortingOrder = 1000;
            Vector2 mPos = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            // The camera offset is added only for drop points below y 1; higher points are used as
            // converted.
            if (mPos.y < 1f) mPos += new Vector2(0, invCam.transform.position.y);
            GameObject hit = whatsHere(mPos);
            if (hit != null) {
                if (hit.name.Contains("Field"))
                {
                    if (equiped == true)
                    {
                        // An equipped item dropped on a field first gets slot look at startPos,
                        // then unequip moves it into the list.
                        returnInSlot();
                        unequip();
                    }
                    else
                    {
                        returnInInventory();
                    }
                }
                else if (hit.name.Contains("Slot")) {
                    if (equiped == true)
                    {
                        returnInSlot();
                    }
                    else
                    {
                        // returnInInventory resets the position first; equip then moves the item
                        // onto the slot and sets equiped again.
                        returnInInventory();
                        equip(hit);
                    }
                }
                else if (hit.name.Contains("trash"))
                {
                    throwAway(hit);
                }
                else {
                    // Any other hit is handled as another item. This item goes back to startPos
                    // first, so switchItems places the other item there and moves this one to the
                    // other item's spot.
                    if (equiped == true)
                    {
                        returnInSlot();
                    }
                    else
                    {
                        returnInInventory();
                    }
                    switchItems(hit);
                }
            }
            else if (equiped)
            {
                returnInSlot();
            }
            else
            {
                returnInInventory();
            }
        }
    }
    GameObject whatsHere(Vector2 pos) {
        // A raycast with zero direction acts as a point test. queriesStartInColliders lets it
        // report a collider containing the point, and turning off the item's own collider keeps it
        // from finding itself. Afterwards the collider is left enabled whatever its state was
        // before.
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
        if (equiped == true)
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
        // Clearing equiped lets the next Update remove the hp bonus through the eqOnce branch.
        if (equiped) equiped = false;
    }
    void returnInSlot() {
        transform.position = startPos;
        if (descript.activeSelf == true)
        {
            descript.SetActive(false);
        }
        // Slot look: "level" layer, no mask and hidden description. returnInInventory gives the
        // list look instead: "Dialogs" layer, inside-mask and visible description.
        gameObject.layer = LayerMask.NameToLayer("level");
        rnd.maskInteraction = SpriteMaskInteraction.None;
    }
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
        main.eq = true;
        transform.position = new Vector3(slot.transform.position.x, slot.transform.position.y, 0f);
        if (descript.activeSelf == true)
        {
            descript.SetActive(false);
        }
        gameObject.layer = LayerMask.NameToLayer("level");
        rnd.maskInteraction = SpriteMaskInteraction.None;
        checkForEquip();
        // Runs after equiped is rechecked, so mainInventoryScript sees the item already in its
        // slot.
        main.shiftItemsUp();
    }
    void unequip()
    {
        main.uneq = true;
        // Stacks unequipped items downward from y 0.3. lastItemPosY 0 counts as none and gives
        // 0.3; 0.3 gives -0.7, then -1.7. Any value above 0.3 also restarts at 0.3.
        if (main.lastItemPosY != 0 && main.lastItemPosY <= 0.3f)
        {
            transform.position = new Vector3(-1.5f, main.lastItemPosY - 1f, 0);
        }
        else {
            transform.position = new Vector3(-1.5f, 0.3f, 0);
        }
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
        // Hands this object to mainInventoryScript through trowAwayItem and activates the trash
        // object's first child; Update keeps the collider off while td stays set.
        col.enabled = false;
        trash.transform.GetChild(0).gameObject.SetActive(true);
        main.td = true;
        main.trowAwayItem = gameObject;
    }
    void switchItems(GameObject item2) {
        main.sw = true;
        // The other item's position, description state, layer and mask are captured before this
        // item's values overwrite them.
        Vector3 hitPos = item2.transform.position;
        bool hitDescr = item2.transform.GetChild(0).gameObject.activeSelf;
        int hitLayer = item2.layer;
        SpriteMaskInteraction hitmask = item2.GetComponent<SpriteRenderer>().maskInteraction;
        //Setting second item place and data
        item2.transform.position = transform.position;
        item2.transform.GetChild(0).gameObject.SetActive(descript.activeSelf);
        item2.layer = gameObject.layer;
        item2.GetComponent<SpriteRenderer>().maskInteraction = rnd.maskInteraction;
        //Setting first item place and data
        transform.position = hitPos;
        descript.SetActive(hitDescr);
        gameObject.layer = hitLayer;
        rnd.maskInteraction = hitmask;
        // Both items recheck equiped at their new positions; SendMessage calls checkForEquip on
        // whichever script item2 carries.
        checkForEquip();
        item2.SendMessage("checkForEquip");
    }

    void itemFunc(knightController knt)
    {
        if (knt != null) knt.plusHP += 100;
    }
}
