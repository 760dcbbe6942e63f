/*
 * Runs a draggable sword item with the same scene-by-scene setup, pointer dragging and name-based
 * drop rules, all settled by checkForEquip. Update turns equiped into an attack change, adding 2
 * to main.power on equip and taking it away on unequip. In match3, itemFunc instead adds 2 to the
 * knight controller's atk.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class woodenSword : MonoBehaviour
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
		    // The collider is off while main.td is set, so the sword cannot be dragged or found by
		    // raycasts then.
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
				    // eqOnce makes the +2 happen once per equip and the -2 once per unequip,
				    // keeping main.power balanced: 10 becomes 12 when equipped and 10 again when
				    // removed.
				    main.power += 2;
				    eqOnce = true;
			    }
		    }
		    else
		    {
			    if (eqOnce)
			    {
				    main.power -= 2;
				    eqOnce = false;
			    }
		    }
	    }
    }


    public void checkForEquip()
    {
	    // equiped is true only when the object under the sword has Slot in its name; anything
	    // else, or nothing, clears it.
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

			// The pickup position is what every rejected drop restores.
			startPos = this.transform.position;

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
			
			// The pointer's world y is offset by the inventory camera's y, for example 1.0 plus -2
			// gives -1.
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

		    // Points at world y 1 or above are raycast without the camera offset.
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
					    returnInSlot();
					    // unequip moves the sword to the inventory column; its checkForEquip
					    // clears equiped, so the next Update subtracts 2.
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
					    // equip places the sword on the slot and re-runs checkForEquip, so the
					    // next Update adds 2.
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

				    // The other object receives the sword's startPos, because the return ran
				    // first.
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
	    // Disabling the sword's collider for the cast keeps the zero-length ray from finding the
	    // sword itself.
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

    public void destroed()
    {
	    // With equiped cleared, the next Update removes the 2 power if eqOnce is still set.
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

	    // lastItemPosY 0 gives y 0.3, and 0.3 gives -0.7; values above 0.3 start again at 0.3.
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
        col.enabled = false;
	    // The sword stays at the drop point with its collider off, and main.trowAwayItem refers to
	    // it.
	    trash.transform.GetChild(0).gameObject.SetActive(true);
	    main.td = true;
	    main.trowAwayItem = this.gameObject;
    }



    private void switchItems(GameObject item2)
    {
	    // Swaps position, description state, layer and mask with item2; SendMessage then needs a
	    // checkForEquip receiver on item2.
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
	    // Skipped when GetComponent finds no knightController on the knight.
	    if (knt != null)
	    {
		    knt.atk += 2;
	    }
    }
}
