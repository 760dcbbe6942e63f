/*
 * Runs a draggable jacket item whose scene handling, drag and drop rules and slot detection follow
 * the same pattern of Start branches, mouse handlers and checkForEquip. What it adds is a defence
 * effect. In the inventory scene, Update watches equiped and, once per change, shows or hides a
 * tinted shield child on the knight and adds or removes 50 on main.shield. In match3, itemFunc
 * puts the bonus straight onto the knight's controller.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class warmJacket : MonoBehaviour
{
	private mainInventoryScript main;
	public bool eqOnce;
	public bool equiped;

	public bool activeDrag;

	public int cost;
	private GameObject descript;
	public Vector3 startPos;

	private GameObject invCam;
	private SpriteRenderer rnd;
	private BoxCollider2D col;

	/// <summary>
	/// Fetched only in the inventory scene; Update uses its child at index 9 as the shield display.
	/// </summary>
	private GameObject knight;

	//функция применения итема
    private void Start()
    {
	    if (SceneManager.GetActiveScene().name == "shop")
	    {
		    GameObject crys = this.transform.GetChild(1).gameObject;

		    crys.GetComponent<crystals>().col = cost;
		    crys.SetActive(true);
	    }

        if (SceneManager.GetActiveScene().name == "match3")
        {
	        itemFunc(GameObject.Find("knight").GetComponent<knightController>());
        }

		if (SceneManager.GetActiveScene ().name == "inventory")
        {
	        knight = GameObject.Find("knight");

	        invCam = GameObject.Find("invCamera");
	        col = GetComponent<BoxCollider2D>();

	        activeDrag = true;

	        main = GameObject.Find("Main Camera").GetComponent<mainInventoryScript>();
	        startPos = this.transform.position;

			descript = this.transform.GetChild(0).gameObject;
			rnd = GetComponent<SpriteRenderer>();

			checkForEquip();
        }
    }

    private void Update()
    {
	    if (activeDrag)
	    {
		    // While main.td is set, the collider stays off, so no drag or raycast can reach this
		    // item.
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


		    //изменения характеристик в зависимости от того экипирован этот итем или нет

		    if (equiped)
		    {
			    if (!eqOnce)
			    {
				    // The eqOnce latch applies the bonus a single time per equip. It shows child 9
				    // of the knight tinted cyan (0, 1, 1) and raises main.shield by 50; for
				    // example, 0 becomes 50.
				    GameObject shield = knight.transform.GetChild(9).gameObject;

				    shield.GetComponent<SpriteRenderer>().color = new Color(0f, 1f, 1f);
				    shield.SetActive(true);

				    main.shield += 50;

				    eqOnce = true;
			    }
		    }
		    else
		    {
			    if (eqOnce)
			    {
				    // Runs once when equiped turns false: it restores white, hides the shield and
				    // subtracts 50, so 50 returns to 0.
				    GameObject shield = knight.transform.GetChild(9).gameObject;

				    shield.GetComponent<SpriteRenderer>().color = Color.white;
				    shield.SetActive(false);

				    main.shield -= 50;

				    eqOnce = false;
			    }
		    }
	    }
    }


    public void checkForEquip()
    {
	    // equiped is true only when the raycast at the item's own position finds an object whose
	    // name contains Slot.
	    var item = whatsHere(this.transform.position);

	    if (item != null)
	    {
		    if (item.name.Contains("Slot"))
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
		if (activeDrag == true)
		{
			main.draggin = true;

			// The position saved at pickup is where returnInSlot and returnInInventory put the
			// item back.
			startPos = this.transform.position;

			// Layer UI, no mask and sorting order 1001 lift the sprite above the resting 1000
			// while it is dragged.
			this.gameObject.layer = LayerMask.NameToLayer("UI");
			rnd.maskInteraction = SpriteMaskInteraction.None;
			rnd.sortingOrder = 1001;

			this.transform.localScale = new Vector3(0.12f, 0.12f, 0f);

			if (descript.activeSelf == true)
			{
				descript.SetActive(false);
			}
		}
    }

    private void OnMouseDrag()
    {
		if (activeDrag == true)
		{
			var touch = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			var newTouch = Camera.main.ScreenToWorldPoint(touch);
			
			this.transform.position = new Vector2(newTouch.x, newTouch.y + invCam.transform.position.y);
		}
    }

    private void OnMouseUp()
    {
	    if (activeDrag)
	    {
		    main.draggin = false;

		    this.transform.localScale = new Vector3(0.1f, 0.1f, 0f);
		    rnd.sortingOrder = 1000;

		    var touch = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		    Vector2 newTouch = Camera.main.ScreenToWorldPoint(touch);

		    // Only drop points below world y 1 are shifted by the inventory camera's y before the
		    // raycast.
		    if (newTouch.y < 1f)
		    {
			    newTouch += new Vector2(0f, invCam.transform.position.y);
		    }

		    var item = whatsHere(newTouch);

		    if (item != null)
		    {
			    if (item.name.Contains("Field"))
			    {
				    if (equiped)
				    {
					    returnInSlot();
					    // unequip runs after returnInSlot and moves the jacket into the inventory
					    // column; its checkForEquip then clears equiped, and the next Update
					    // removes the shield.
					    unequip();
				    }
				    else
				    {
					    returnInInventory();
				    }
			    }
			    else if (item.name.Contains("Slot"))
			    {
				    if (equiped)
				    {
					    returnInSlot();
				    }
				    else
				    {
					    returnInInventory();
					    // equip overrides returnInInventory's position, layer and mask, puts the
					    // jacket on the slot, and sets equiped so the next Update adds the shield.
					    equip(item);
				    }
			    }
			    else if (item.name.Contains("trash"))
			    {
				    throwAway(item);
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

				    // The return comes first, so the swap hands startPos to the other object.
				    switchItems(item);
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


    private GameObject whatsHere(Vector2 pos)
    {
	    // Turning on queriesStartInColliders and disabling this collider for the cast lets a
	    // zero-length ray find whatever other collider contains the point.
	    Physics2D.queriesStartInColliders = true;

	    col.enabled = false;

	    var rayHit = Physics2D.Raycast(pos, Vector2.zero);
	    col.enabled = true;

	    Physics2D.queriesStartInColliders = false;

	    if (rayHit.collider != null)
	    {
		    return rayHit.collider.gameObject;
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

    /// <summary>
    /// Clearing equiped makes the next Update remove the shield and the 50 points, as long as
    /// eqOnce is still set.
    /// </summary>
    public void destroed()
    {
	    if (equiped == true)
	    {
			equiped = false;
	    }
    }

    private void returnInSlot()
	{
		this.transform.position = startPos;
		if (descript.activeSelf == true)
		{
			descript.SetActive(false);
		}

		this.gameObject.layer = LayerMask.NameToLayer("level");
		rnd.maskInteraction = SpriteMaskInteraction.None;
    }

    private void returnInInventory()
    {
		this.transform.position = startPos;
		if (descript.activeSelf == false)
		{
			descript.SetActive(true);
		}

		this.gameObject.layer = LayerMask.NameToLayer("Dialogs");
		rnd.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
    }


    private void equip(GameObject slot)
    {
	    main.eq = true;

        transform.position = new Vector3(slot.transform.position.x, slot.transform.position.y, 0f);
        if (descript.activeSelf)
        {
            descript.SetActive(false);
        }

        this.gameObject.layer = LayerMask.NameToLayer("level"); //layer  at scene when item is equip
		rnd.maskInteraction = SpriteMaskInteraction.None;
        checkForEquip();
	    main.shiftItemsUp();
    }
    
    private void unequip()
    {
	    main.uneq = true;

	    // With lastItemPosY 0 the jacket lands at y 0.3; 0.3 then gives -0.7. Values above 0.3
	    // restart the column at 0.3.
	    if (main.lastItemPosY != 0f && main.lastItemPosY <= .3f)
	    {
		    transform.position = new Vector3(-1.5f, main.lastItemPosY - 1f);
	    }
	    else
	    {
		    transform.position = new Vector3(-1.5f, .3f);
	    }
	    main.lastItemPosY = transform.position.y;
	    
	    if (!descript.activeSelf)
	    {
		    descript.SetActive(true);
	    }
	    this.gameObject.layer = LayerMask.NameToLayer("Dialogs"); //layer  at scene when item is unequip
	    rnd.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;

	    checkForEquip();
    }



    private void throwAway(GameObject trash)
    {
        // The collider stays off and main.trowAwayItem holds this object.
        col.enabled = false;
	    trash.transform.GetChild(0).gameObject.SetActive(true);
	    main.td = true;
	    main.trowAwayItem = this.gameObject;
    }



    /// <summary>
    /// Swaps position, description state, layer and mask with item2; both then re-derive equiped,
    /// so the shield follows whichever lands on a slot.
    /// </summary>
    private void switchItems(GameObject item2)
    {
	    main.sw = true;

        Vector3 item1Pos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        bool item1Desc = descript.activeSelf;
	    int item1layer = this.gameObject.layer;
	    SpriteMaskInteraction item1mask = rnd.maskInteraction;

        transform.position = item2.transform.position;
        descript.SetActive(item2.transform.GetChild(0).gameObject.activeSelf);
        this.gameObject.layer = item2.layer;
	    rnd.maskInteraction = item2.GetComponent<SpriteRenderer>().maskInteraction;

        item2.transform.position = item1Pos;
        item2.transform.GetChild(0).gameObject.SetActive(item1Desc);
        item2.layer = item1layer;
        item2.GetComponent<SpriteRenderer>().maskInteraction = item1mask;

        checkForEquip();
        item2.SendMessage("checkForEquip");
    }


    private void itemFunc(knightController knt)
    {
	    // GetComponent returns null when the knight has no knightController, and then nothing
	    // changes. Otherwise plusDef gains 50 and notFreezeInShield is set.
	    if (knt != null)
	    {
		    knt.plusDef += 50;
		    knt.notFreezeInShield = true;
	    }

    }
}
