/*
 * Runs an item whose behaviour depends on the active scene: in the shop it shows its price, in
 * match3 it heals the knight every two seconds, and in the inventory scene it can be dragged. In
 * the inventory, the mouse handlers lift the item, move it with the pointer, and on release ask
 * whatsHere what lies under the drop point. The item is then equipped, unequipped, swapped,
 * discarded or sent back to startPos. Each move that changes placement ends in checkForEquip, so
 * equiped follows what the item now rests on, and flags on mainInventoryScript tell that script
 * what happened.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class kapelnica : MonoBehaviour
{
    public int cost;
    public Vector3 startPos;
    mainInventoryScript main;
    public bool eqOnce;
    public bool equiped;
    /// <summary>
    /// Set only in the inventory scene, and Update and every mouse handler check it first, so they
    /// never touch main, col, rnd or descript, which are assigned only there.
    /// </summary>
    public bool activeDrag;
    GameObject descript;
    GameObject invCam;
    SpriteRenderer rnd;
    BoxCollider2D col;
    knightController knight;
    // Start is called before the first frame update
    void Start()
    {
        if (SceneManager.GetActiveScene().name == "shop")
        {
            GameObject crys = transform.GetChild(1).gameObject;
            crys.GetComponent<crystals>().col = cost;
            crys.SetActive(true);
        }
        if(SceneManager.GetActiveScene().name == "match3")
        {
            knight = GameObject.Find("knight").GetComponent<knightController>();
            StartCoroutine(healOverTime());
        }
        if(SceneManager.GetActiveScene().name == "inventory")
        {
            invCam = GameObject.Find("invCamera");
            col = GetComponent<BoxCollider2D>();
            activeDrag = true;
            main = GameObject.Find("Main Camera").GetComponent<mainInventoryScript>();
            startPos = transform.position;
            descript = transform.GetChild(0).gameObject;
            rnd = GetComponent<SpriteRenderer>();
            checkForEquip();
        }        
    }

    // Update is called once per frame
    void Update()
    {
        if(activeDrag)
        {
            // While main.td is set the collider stays off and the item cannot be clicked; the
            // collider comes back on once main.td is cleared.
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
            // Lifts the item for dragging: it moves to the UI layer, loses mask clipping, draws at
            // order 1001 above the resting 1000, and grows from 0.1 to 0.12 scale until release.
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
            // During the drag the inventory camera's y is always added, but here only when the raw
            // y is below 1. A drop at y 0.5 with invCamera at y -3 is probed at -2.5, while a drop
            // at y 1.2 is probed unchanged.
            if (point.y < 1f)
            {
                point += new Vector2(0, invCam.transform.position.y);
            }
            GameObject obj = whatsHere(point);
            if (obj != null)
            {
                // Names are tested in this order, so a collider named with both "Field" and "Slot"
                // takes the Field branch, and any other collider hit is treated as another item
                // and swapped.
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
                    // The return call comes first, so the item is back at its startPos when
                    // switchItems records its position, and that spot is what the other item
                    // receives.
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
        // A raycast with a zero direction tests only the point itself, and with
        // queriesStartInColliders on, a collider that contains the point counts as a hit. The
        // item's own collider is switched off so the probe cannot find the item itself. Afterwards
        // the collider is left enabled whatever its state was, and the query setting is set to
        // false rather than to its old value.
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

    /// <summary>
    /// Gives the equipped look: the description is hidden, the layer is "level", and there is no
    /// mask clipping; returnInInventory restores the list look instead.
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
        // Stacks unequipped items down a column at x -1.5. With main.lastItemPosY at 0.3 the item
        // lands at -0.7, and the next one at -1.7. A value of 0, or anything above 0.3, starts the
        // column again at 0.3.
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
        // SendMessage calls checkForEquip by name on every script on item2, so both items work out
        // equiped again from their new spots; by default Unity logs an error if no component
        // receives it.
        item2.SendMessage("checkForEquip");
    }

    IEnumerator healOverTime()
    {
        while (true)
        {
            yield return new WaitForSeconds(2);
            itemFunc();
        }
    }

    void itemFunc()
    {
        // Skipped while the reference is null or knight.d is true.
        if (knight != null && !knight.d)
        {
            // Heals 10% of maximum HP rounded up: maxHp 95 gives 9.5, so 10, and maxHp 5 gives
            // 0.5, so 1.
            int heal = Mathf.CeilToInt(knight.maxHp * 0.1f);
            knight.hp += heal;
            knight.drawpts("heart", heal, false);
        }
    }

}
