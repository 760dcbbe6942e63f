/*
 * Runs a charm item in three scenes, chosen by the active scene's name. In the shop it shows its
 * price on a child counter. In match3 it turns on the knight's lowHpShield. In the inventory it
 * becomes a draggable icon handled down, drag, up; on release, whatsHere finds the object under
 * the cursor, and its name picks slot, field, trash or swap handling. Each path sets position,
 * layer, mask and description visibility and reports to mainInventoryScript through its flags.
 * Here Update changes no inventory stat and only keeps the collider in step with main.td.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class deffenseCharm : MonoBehaviour
{
    /// <summary>
    /// Price shown by the crystals component on the second child in the shop.
    /// </summary>
    public int cost;
    public Vector3 startPos;
    mainInventoryScript main;
    public bool eqOnce;
    /// <summary>
    /// Decides which look returnItem restores and whether a field drop unequips.
    /// </summary>
    public bool equiped;
    /// <summary>
    /// Set only in the inventory scene; it guards every handler that uses main, col, rnd or
    /// descript, which are assigned only there.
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
            // Runs as soon as this object starts in match3, whatever equiped was; the null check
            // covers only a missing knightController component.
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
            // Sets equiped from the object under the starting position.
            checkForEquip();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (activeDrag)
        {
            // Keeps the collider off while main.td is set and turns it back on when td clears.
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
        }

    }
    public void checkForEquip()
    {
        // A hit whose name contains "Slot" means equipped; any other name or no hit means not.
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
            // Saved so a rejected drop snaps the item back to where this drag began.
            startPos = transform.position;
            gameObject.layer = LayerMask.NameToLayer("UI");
            rnd.maskInteraction = SpriteMaskInteraction.None;
            rnd.sortingOrder = 1001;
            // Enlarged from 0.1 while held, and drawn at order 1001 above resting items; OnMouseUp
            // restores both.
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
            // Adds the inventory camera's y so the item follows the cursor when that camera has
            // moved.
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
            // Only drop points below y 1 get the camera offset.
            if (mPos.y < 1f) mPos += new Vector2(0, invCam.transform.position.y);
            GameObject hit = whatsHere(mPos);
            if (hit != null) {
                if (hit.name.Contains("Field"))
                {
                    if (equiped == true)
                    {
                        returnInSlot();
                        // An equipped charm dropped on a field gets slot look back first, then
                        // unequip moves it below the last list item.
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
                        returnInInventory();
                        // The inventory reset comes first; equip then moves the charm onto the
                        // slot and sets equiped.
                        equip(hit);
                    }
                }
                else if (hit.name.Contains("trash"))
                {
                    throwAway(hit);
                }
                else {
                    // Any other hit is taken as another item; returning first leaves this item at
                    // startPos, which switchItems hands to the other item.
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
        // Zero-direction raycast as a point test. The flag lets it hit a collider containing the
        // point, and the disabled own collider keeps the charm from finding itself. The collider
        // ends enabled in every case.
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
        // Clearing equiped makes returnItem use the list look.
        if (equiped) equiped = false;
    }
    void returnInSlot() {
        transform.position = startPos;
        if (descript.activeSelf == true)
        {
            descript.SetActive(false);
        }
        // Slot look: "level" layer, no mask and hidden description; the list look uses "Dialogs",
        // inside-mask and a visible description.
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
        // Called once equiped is true, so mainInventoryScript can rearrange the list items.
        main.shiftItemsUp();
    }
    void unequip()
    {
        main.uneq = true;
        // lastItemPosY 0 counts as empty and gives 0.3; 0.3 gives -0.7, then -1.7; any value above
        // 0.3 restarts at 0.3.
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
        // Sets td and trowAwayItem on mainInventoryScript and activates the trash object's first
        // child; the collider stays off while td stays set.
        col.enabled = false;
        trash.transform.GetChild(0).gameObject.SetActive(true);
        main.td = true;
        main.trowAwayItem = gameObject;
    }
    void switchItems(GameObject item2) {
        main.sw = true;
        // Snapshots the other item before overwriting its state with this charm's.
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
        // item2's script by name.
        checkForEquip();
        item2.SendMessage("checkForEquip");
    }
    void itemFunc(knightController knt)
    {
        if (knt != null) knt.lowHpShield = true;
    }

}
