/*
 * Runs one draggable inventory item, set up in Start by the active scene's name. In the shop it
 * shows its cost on a child price display, and in match3 it passes the knight's controller to
 * itemFunc. In the inventory scene it fetches its references and turns on dragging. There,
 * OnMouseDown lifts the item, OnMouseDrag follows the pointer, and OnMouseUp raycasts at the drop
 * point and returns, equips, unequips, trashes or swaps the item according to the name of what it
 * hits. Each placement ends in checkForEquip, which re-derives equiped from whatever lies under
 * the item.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class unknownItem : MonoBehaviour
{
	private mainInventoryScript main;
	public bool eqOnce;
	public bool equiped;

	/// <summary>
	/// Only Start sets this true, in the inventory branch after main, col, descript and rnd are
	/// fetched. Update and the mouse handlers test it first, so in the shop and match3 scenes they
	/// never reach those unset references.
	/// </summary>
	public bool activeDrag;

	public int cost;
	private GameObject descript;
	/// <summary>
	/// Where a rejected drop puts the item back; it is refreshed at every pickup.
	/// </summary>
	public Vector3 startPos;

	private GameObject invCam;
	private SpriteRenderer rnd;
	private BoxCollider2D col;

	//функция применения итема
    private void Start()
    {
	    if (SceneManager.GetActiveScene().name == "shop")
	    {
		    // Expects child 1 to carry a crystals component that receives cost; child 0 is the
		    // description object used in the inventory scene.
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
		    // While main.td is set, the collider stays off, so the item can be neither picked up
		    // nor hit by raycasts; it turns back on once main.td clears.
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


		    if (equiped)
		    {
			    if (!eqOnce)
			    {
				    eqOnce = true;
			    }
		    }
		    else
		    {
			    if (eqOnce)
			    {
				    eqOnce = false;
			    }
		    }
	    }
    }


    public void checkForEquip()
    {
	    // Raycasts at the item's own position: equiped is true only when the object found has Slot
	    // in its name, so any other object, or nothing, means unequipped.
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

			// Saving the pickup position lets every return path put the item back exactly where
			// the drag began.
			startPos = this.transform.position;

			// The UI layer with no mask and sorting order 1001, one above the 1000 restored on
			// release, draws the dragged sprite over the others; OnMouseUp also sets the scale
			// back from 0.12 to 0.1.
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
			
			// The inventory camera's y is added to the pointer's world y; for example, a pointer
			// at y 0.5 with invCam at y -3 places the item at y -2.5.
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

		    // Only drop points below world y 1 get the camera offset; a point at y 1 or above is
		    // raycast unchanged.
		    if (newTouch.y < 1f)
		    {
			    newTouch+= new Vector2(0f, invCam.transform.position.y);
		    }

		    var item = whatsHere(newTouch);

		    if (item != null)
		    {
			    if (item.name.Contains("Field"))
			    {
				    if (equiped)
				    {
					    // returnInSlot resets the layer and description, then unequip overrides
					    // the position with the next place in the inventory column.
					    returnInSlot();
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

				    // This runs after the return, so the other object receives this item's
				    // startPos, not the drop point.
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
	    // queriesStartInColliders lets a zero-length ray report a collider that contains the
	    // point, and disabling this item's collider for the cast keeps the item from finding
	    // itself. The setting is left false afterwards.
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
    
    /// <summary>
    /// Sends the item back to startPos in the mode its equiped flag names, leaving main's flags
    /// untouched.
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
    /// Only clears the flag; the item does not move, and the next checkForEquip may set it again.
    /// </summary>
    public void destroed()
    {
	    if (equiped == true)
	    {
			equiped = false;
	    }
    }

    /// <summary>
    /// Slot look: description hidden, level layer, no sprite mask.
    /// </summary>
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

    /// <summary>
    /// Inventory look: description shown, Dialogs layer, sprite drawn only inside a sprite mask.
    /// </summary>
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

        // Snapping to the slot's x and y with z 0 puts the checkForEquip raycast on the slot,
        // which sets equiped.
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

	    // Stacks unequipped items one unit apart at x -1.5. With lastItemPosY at 0 the item goes
	    // to y 0.3; 0.3 then gives -0.7, and -0.7 gives -1.7. Any value above 0.3 starts again at
	    // 0.3.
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



    /// <summary>
    /// Leaves the item where it was dropped with its collider off, shows child 0 of the trash
    /// object, and records the item in main.trowAwayItem.
    /// </summary>
    private void throwAway(GameObject trash)
    {
        col.enabled = false;
	    trash.transform.GetChild(0).gameObject.SetActive(true);
	    main.td = true;
	    main.trowAwayItem = this.gameObject;
    }



    /// <summary>
    /// Swaps position, description visibility, layer and mask interaction with item2. item2 needs a
    /// child at index 0, a SpriteRenderer and a checkForEquip receiver, because SendMessage logs an
    /// error when no component has that method.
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
    }
}
