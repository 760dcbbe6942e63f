/*
 * Runs a ring item in three scenes: in the shop it shows its price, in match3 it periodically
 * feeds the knight, and in the inventory it can be dragged. In match3, Start stores the knight and
 * starts spOverTime, which calls itemFunc every three seconds. In the inventory, drag handlers
 * move the sprite; on release whatsHere looks under the cursor, and the name of what it finds
 * chooses unequip, equip, trash or swap. Moves are signalled to mainInventoryScript through shared
 * flags, and shared slot state is kept by each item's own checkForEquip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class emeraldRing : MonoBehaviour
{
    public int cost;
    /// <summary>
    /// This is the pre-drag position that returnInSlot and returnInInventory restore; OnMouseDown
    /// refreshes it on every press.
    /// </summary>
    public Vector3 startPos;
    private mainInventoryScript main;
    public bool eqOnce;
    /// <summary>
    /// This mirrors what checkForEquip finds under the item's own position: true only over an
    /// object whose name contains "Slot".
    /// </summary>
    public bool equiped;
    public bool activeDrag;
    private GameObject descript;
    private GameObject invCam;
    private SpriteRenderer rnd;
    private BoxCollider2D col;
    private knightController knight;
    private void Start()
    {
        if (SceneManager.GetActiveScene().name == "shop")
        {
            GameObject crys = transform.GetChild(1).gameObject;
            crys.GetComponent<crystals>().col = cost; crys.SetActive(true);
        }
        if (SceneManager.GetActiveScene().name == "match3")
        {
            // The knight is stored in a field because the coroutine needs it on every tick after
            // Start has returned.
            knight = GameObject.Find("knight").GetComponent<knightController>(); StartCoroutine(spOverTime());
        }
        if (SceneManager.GetActiveScene().name == "inventory")
        {
            invCam = GameObject.Find("invCamera");
            col = GetComponent<BoxCollider2D>();
            activeDrag = true; main = GameObject.Find("Main Camera").GetComponent<mainInventoryScript>();
            startPos = transform.position; descript = transform.GetChild(0).gameObject; rnd = GetComponent<SpriteRenderer>();
            // This must follow the caching above, since checkForEquip calls whatsHere, which uses
            // col.
            checkForEquip();
        }
    }
    private void Update()
    {
        if (activeDrag)
        {
            // While main.td is true, this item's collider stays off so it cannot be picked up; it
            // is switched back on as soon as main.td clears.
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
                equiped = false;
        }
        else
            equiped = false;
    }
    private void OnMouseDown()
    {
        if (activeDrag)
        {
            main.draggin = true;
            startPos = transform.position;
            gameObject.layer = LayerMask.NameToLayer("UI");
            // Order 1001 and scale 0.12 draw the held item above resting ones at 1000 and 0.1; the
            // UI layer and no mask keep it visible outside the inventory mask.
            rnd.maskInteraction = SpriteMaskInteraction.None; rnd.sortingOrder = 1001;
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
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            // The invCam y is added every frame, so the item tracks the cursor in the inventory
            // camera's scrolled space.
            transform.position = new Vector2(mousePos.x, mousePos.y + invCam.transform.position.y);
        }
    }
    private void OnMouseUp()
    {
        if (activeDrag)
        {
            main.draggin = false;
            transform.localScale = new Vector3(0.1f, 0.1f, 0); rnd.sortingOrder = 1000;
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            // The offset is added only below y 1. With invCam at -2, a release converted to y 0.4
            // is tested at -1.6, while one at y 1.5 is tested unchanged.
            if (mousePos.y < 1)
            {
                mousePos += new Vector2(0, invCam.transform.position.y);
            }
            GameObject obj = whatsHere(mousePos);
            if (obj != null)
            {
                // Matching uses case-sensitive Contains on the hit object's name, checked in the
                // order Field, Slot, trash; anything else is swapped with.
                if (obj.name.Contains("Field"))
                {
                    if (equiped)
                    {
                        // returnInSlot restores the slot layer and startPos before unequip places
                        // the ring in the inventory column.
                        returnInSlot(); unequip();
                    }
                    else
                        returnInInventory();
                }
                else if (obj.name.Contains("Slot"))
                {
                    if (equiped)
                    {
                        returnInSlot();
                    }
                    else
                    {
                        returnInInventory(); equip(obj);
                    }
                }
                else if (obj.name.Contains("trash"))
                {
                    throwAway(obj);
                }
                else
                {
                    if (equiped)
                        returnInSlot();
                    else
                        returnInInventory();
                    // Returning first makes startPos the position that switchItems hands to the
                    // other object.
                    switchItems(obj);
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
    private GameObject whatsHere(Vector2 pos)
    {
        // The query runs with queriesStartInColliders on and this collider off, so a
        // zero-direction raycast picks up the collider under the point rather than this one.
        Physics2D.queriesStartInColliders = true; col.enabled = false;
        RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero); col.enabled = true;
        Physics2D.queriesStartInColliders = false;
        if (hit.collider != null)
            return hit.collider.gameObject;
        else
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
            equiped = false;
    }
    private void returnInSlot()
    {
        transform.position = startPos;
        if (descript.activeSelf)
        {
            descript.SetActive(false);
        }
        gameObject.layer = LayerMask.NameToLayer("level");
        rnd.maskInteraction = SpriteMaskInteraction.None;
    }
    private void returnInInventory()
    {
        transform.position = startPos;
        if (!descript.activeSelf)
        {
            descript.SetActive(true);
        }
        gameObject.layer = LayerMask.NameToLayer("Dialogs");
        rnd.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
    }
    private void equip(GameObject slot)
    {
        main.eq = true;
        transform.position = new Vector3(slot.transform.position.x, slot.transform.position.y, 0);
        if (descript.activeSelf)
        {
            descript.SetActive(false);
        }
        gameObject.layer = LayerMask.NameToLayer("level");
        rnd.maskInteraction = SpriteMaskInteraction.None;
        checkForEquip(); main.shiftItemsUp();
    }
    private void unequip()
    {
        main.uneq = true;
        // Example: the first unequip with lastItemPosY 0 places the ring at y 0.3; the next item
        // placed goes to -0.7. Any stored value above 0.3 restarts at 0.3.
        if ((main.lastItemPosY != 0) && (main.lastItemPosY <= 0.3f))
        {
            transform.position = new Vector3(-1.5f, main.lastItemPosY - 1, 0);
        }
        else
            transform.position = new Vector3(-1.5f, 0.3f, 0);
        main.lastItemPosY = transform.position.y;
        if (!descript.activeSelf)
        {
            descript.SetActive(true);
        }
        gameObject.layer = LayerMask.NameToLayer("Dialogs");
        rnd.maskInteraction = SpriteMaskInteraction.VisibleInsideMask; checkForEquip();
    }
    private void throwAway(GameObject trash)
    {
        // Throwing away only starts the process: the collider goes off, the trash's first child is
        // shown, and main takes over through td and trowAwayItem.
        col.enabled = false; trash.transform.GetChild(0).gameObject.SetActive(true);
        main.td = true; main.trowAwayItem = gameObject;
    }
    private void switchItems(GameObject item2)
    {
        main.sw = true;
        Vector3 item1Pos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        bool item1Desc = descript.activeSelf;
        int item1layer = gameObject.layer;
        SpriteMaskInteraction item1mask = rnd.maskInteraction;
        transform.position = item2.transform.position;
        // The swap copies item2's description visibility, layer and mask onto this ring and gives
        // item2 the ring's saved values; item2 must have a child and a SpriteRenderer.
        descript.SetActive(item2.transform.GetChild(0).gameObject.activeSelf);
        gameObject.layer = item2.layer;
        rnd.maskInteraction = item2.GetComponent<SpriteRenderer>().maskInteraction;
        item2.transform.position = item1Pos;
        item2.transform.GetChild(0).gameObject.SetActive(item1Desc);
        item2.layer = item1layer;
        item2.GetComponent<SpriteRenderer>().maskInteraction = item1mask;
        checkForEquip(); item2.SendMessage("checkForEquip");
    }
    private IEnumerator spOverTime()
    {
        while (true)
        {
            // Each pass waits 3 seconds first, so after 9 seconds spBottle(3) has been called
            // three times. The loop has no exit and stops only when Unity stops the coroutine, for
            // example when this object is disabled or destroyed.
            yield return new WaitForSeconds(3);
            itemFunc();
        }
    }
    private void itemFunc()
    {
        if (knight != null)
        {
            // While knight.d is true, the tick does nothing, but the coroutine keeps running and
            // resumes calling spBottle once it turns false.
            if (!knight.d)
            {
                knight.spBottle(3);
            }
        }
    }
}
