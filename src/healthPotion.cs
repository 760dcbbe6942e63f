/*
 * Makes a purchasable item that shows its cost in the shop scene, doubles the knight's
 * hpUpMultiplier when match3 starts, and can be dragged around the inventory scene. On release it
 * raycasts at the pointer and acts on the hit object's name: Field puts it back or unequips it,
 * Slot equips it, trash starts a throw-away through mainInventoryScript, and any other hit swaps
 * places with that object. Equipped status is read back from what lies under the item after each
 * move, and no stat in this class depends on it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class healthPotion : MonoBehaviour
{
	public int cost;
	public Vector3 startPos;
	mainInventoryScript main;
	
	public bool eqOnce;
	public bool equiped;
	public bool activeDrag;

	GameObject descript, invCam;
	SpriteRenderer rnd;
	BoxCollider2D col;
	
	void Start()
	{
		if (SceneManager.GetActiveScene().name == "shop")
		{
			GameObject crys = transform.GetChild(1).gameObject;
			// The second child's crystals component receives the price before being shown.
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
			// Called last because whatsHere disables and re-enables col, which must already be
			// assigned.
			checkForEquip();
		}
	}

	void Update()
	{
		if (activeDrag)
		{
			if (main.td)
			{
				if (col.enabled) { col.enabled = false; }
			}
			else
			{
				if (!col.enabled) { col.enabled = true; }
			}
		}
	}

	public void checkForEquip()
	{
		GameObject slot = whatsHere(transform.position);
		if (slot != null)
		{
			if (slot.name.Contains("Slot")) { equiped = true; }
			else { equiped = false; }
		}
		else { equiped = false; }
	}

	void OnMouseDown()
	{
		if (activeDrag)
		{
			main.draggin = true;
			// Every return method moves the item back to this grab position.
			startPos = transform.position;
			gameObject.layer = LayerMask.NameToLayer("UI"); //toFront;
			rnd.maskInteraction = SpriteMaskInteraction.None;
			rnd.sortingOrder = 1001;

			// The item is enlarged from the 0.1 scale OnMouseUp restores, and sorted at 1001 above
			// the 1000 used at rest.
			transform.localScale = new Vector3(0.12f, 0.12f, 0);
			if (descript.activeSelf) { descript.SetActive(false); }
		}
	}

	void OnMouseDrag()
	{
		if (activeDrag)
		{
			Vector2 mousePos = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			transform.position = new Vector2(mousePos.x, mousePos.y + invCam.transform.position.y);
		}
	}

	void OnMouseUp()
	{
		if (activeDrag)
		{
			main.draggin = false;
			transform.localScale = new Vector3(0.1f, 0.1f, 0);
			rnd.sortingOrder = 1000;

			Vector2 mousePos = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			// Unlike OnMouseDrag, the inventory camera's y offset is added only when the converted
			// point lies below y 1.
			if (mousePos.y < 1f) { mousePos += new Vector2(0f, invCam.transform.position.y); }

			GameObject whats = whatsHere(mousePos);

			if (whats != null)
			{
				//если в поле
				if (whats.name.Contains("Field"))
				{
					if (equiped)
					{
						// The equipped item first goes back to its slot position, then unequip
						// moves it into the field column and clears equiped.
						returnInSlot();
						unequip();
					}
					else { returnInInventory(); }
				}

				//если в слот
				else if (whats.name.Contains("Slot"))
				{
					//если предмет экипирован, надевать на другой слот нельзя
					if (equiped) { returnInSlot(); }
					else
					{
						// equip then overwrites the position, layer and mask set here with the
						// slot's.
						returnInInventory();
						equip(whats);
					}
				}

				//если в корзину
				else if(whats.name.Contains("trash"))
				{
					throwAway(whats);
				}

				//если там что-то есть (другой предмет) то меняемся
				else
				{
					if (equiped) { returnInSlot(); }
					else { returnInInventory(); }
					switchItems(whats);
				}
			}

			//если в никуда то вернуть на место
			else
			{
				if (equiped) { returnInSlot(); }
				else { returnInInventory(); }
			}
		}
	}

	GameObject whatsHere(Vector2 pos)
	{
		// A zero-length ray finds a collider only because queriesStartInColliders is on, and
		// switching col off keeps the item from finding itself.
		Physics2D.queriesStartInColliders = true;
		col.enabled = false;
		RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
		col.enabled = true;
		Physics2D.queriesStartInColliders = false;

		if (hit.collider != null) { return hit.collider.gameObject; }
		return null;
	}

	public void returnItem()
	{
		if (equiped) { returnInSlot(); }
		else { returnInInventory(); }
	}

	public void destroed()
	{
		// Only clears equiped; nothing else in this class reacts to it.
		if (equiped) { equiped = false; }
	}

	void returnInSlot()
	{
		transform.position = startPos;
		if (descript.activeSelf) { descript.SetActive(false); }
		gameObject.layer = LayerMask.NameToLayer("level");
		rnd.maskInteraction = SpriteMaskInteraction.None;
	}

	void returnInInventory()
	{
		transform.position = startPos;
		if (!descript.activeSelf) { descript.SetActive(true); }
		gameObject.layer = LayerMask.NameToLayer("Dialogs");
		rnd.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
	}

	//экипировать предмет
	void equip(GameObject slot)
	{
		main.eq = true;
		transform.position = new Vector3(slot.transform.position.x, slot.transform.position.y, 0);
		if (descript.activeSelf) { descript.SetActive(false); }
		gameObject.layer = LayerMask.NameToLayer("level");
		rnd.maskInteraction = SpriteMaskInteraction.None;
		// The raycast now lands on the slot under the new position, which sets equiped to true.
		checkForEquip();
		main.shiftItemsUp();
	}

	//снять с игрока предмет и вернуть на поле
	void unequip()
	{
		main.uneq = true;
		// A last y of 0.3 places this item at -0.7, a last y of 0 or anything above 0.3 places it
		// at 0.3, and the result is recorded for the next unequip.
		if (main.lastItemPosY != 0 && main.lastItemPosY <= 0.3f)
		{
			transform.position = new Vector3(-1.5f, main.lastItemPosY - 1.0f, 0);
		}
		else { transform.position = new Vector3(-1.5f, 0.3f, 0); }
		main.lastItemPosY = transform.position.y;

		if (!descript.activeSelf) { descript.SetActive(true); }
		gameObject.layer = LayerMask.NameToLayer("Dialogs");
		rnd.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
		checkForEquip();
	}

	//выкинуть предмет
	void throwAway(GameObject trash)
	{
		col.enabled = false;
		//анимация выкидывания
		trash.transform.GetChild(0).gameObject.SetActive(true);
		main.td = true;
		main.trowAwayItem = gameObject;
	}

	//смена предметов местами
	void switchItems(GameObject item2)
	{
		main.sw = true;
		// This item's position, description visibility, layer and mask are saved, replaced by
		// item2's, then given to item2. item2 must have a first child and a SpriteRenderer.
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
		item2.SendMessage("checkForEquip");
	}

	void itemFunc(knightController knt)
	{
		if (knt != null)
		{
			// Each potion present at match3 start doubles the multiplier again, so two potions
			// make it four times larger.
			knt.hpUpMultiplier *= 2;
		}
	}
}
