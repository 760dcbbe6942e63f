/*
 * Runs one inventory item whose role depends on the active scene: in the shop it shows its price,
 * in match3 it adds its bonus to the knight at start, and in the inventory it can be dragged
 * between the item field, equipment slots, a trash target and other items. Drop targets are found
 * by raycasting at the release point and matching the hit object's name against Field, Slot and
 * trash, and anything else is treated as an item to swap with. checkForEquip recomputes equiped
 * from what lies under the item. Update turns each change of that flag into adding or removing 500
 * hp and the knight's shield effect, with state shared through mainInventoryScript.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class healthElexire : MonoBehaviour
{
	public int cost;
	public Vector3 startPos;
	mainInventoryScript main;

	/// <summary>
	/// Set once the bonus has been added, so Update adds or removes it only when equiped changes
	/// rather than on every frame.
	/// </summary>
	public bool eqOnce;
	public bool equiped;
	public bool activeDrag;

	GameObject descript, invCam, knight;
	SpriteRenderer rnd;
	BoxCollider2D col;
	
	void Start()
	{
		// Outside the inventory scene Start never turns activeDrag on and leaves main, col and the
		// other references unassigned, so Update and the mouse handlers do nothing there.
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
			knight = GameObject.Find("knight");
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

	void Update()
	{
		if (activeDrag)
		{
			// While main.td is set the collider stays off, so the item can neither be clicked nor
			// be found by other items' raycasts.
			if (main.td)
			{
				if (col.enabled) { col.enabled = false; }
			}
			else
			{
				if (!col.enabled) { col.enabled = true; }
			}
			//активировать или дезактивировать буст
			if (equiped)
			{
				if (!eqOnce)
				{
					// The knight's tenth child is tinted cyan and shown along with the 500 hp
					// added to main, and the else branch undoes both exactly once.
					GameObject shield = knight.transform.GetChild(9).gameObject;
					shield.GetComponent<SpriteRenderer>().color = new Color(0, 1f, 1f, 1f);
					shield.SetActive(true);
					main.hp += 500;
					eqOnce = true;
				}
			}
			else
			{
				if (eqOnce)
				{
					GameObject shield = knight.transform.GetChild(9).gameObject;
					shield.GetComponent<SpriteRenderer>().color = Color.white;
					shield.SetActive(false);
					main.hp -= 500;
					eqOnce = false;
				}
			}
		}
	}

	public void checkForEquip()
	{
		GameObject slot = whatsHere(transform.position);
		if (slot != null)
		{
			// Equipped means the object under the item's own position has Slot in its name; an
			// empty spot or any other object clears the flag.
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
			startPos = transform.position;
			gameObject.layer = LayerMask.NameToLayer("UI"); //toFront;
			rnd.maskInteraction = SpriteMaskInteraction.None;
			rnd.sortingOrder = 1001;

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
			// Example: a release at world y 0.5 with invCam at y -4 is tested at y -3.5, while at
			// y 1 or above the raw point is used unchanged.
			if (mousePos.y < 1f) { mousePos += new Vector2(0f, invCam.transform.position.y); }

			GameObject whats = whatsHere(mousePos);

			if (whats != null)
			{
				//если в поле
				if (whats.name.Contains("Field"))
				{
					if (equiped)
					{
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
						returnInInventory();
						equip(whats);
					}
				}

				//если в корзину
				else if (whats.name.Contains("trash"))
				{
					throwAway(whats);
				}

				//если там что-то есть (другой предмет) то меняемся
				else
				{
					if (equiped) { returnInSlot(); }
					else { returnInInventory(); }
					// Restoring the grab spot first means switchItems hands that spot, not the
					// drop point, to the other item.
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
		// With queriesStartInColliders on, a zero-length ray reports a collider containing pos.
		// The item's own collider is off during the cast so it never reports itself, and it is
		// re-enabled afterwards regardless of its earlier state.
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
		checkForEquip();
		main.shiftItemsUp();
	}

	//снять с игрока предмет и вернуть на поле
	void unequip()
	{
		main.uneq = true;
		// Stacks unequipped items down from y 0.3: a last y of 0.3 puts this item at -0.7 and
		// records -0.7, so the next one goes to -1.7, while a last y of 0 or above 0.3 restarts at
		// 0.3.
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

	//дополнительные эффекты предметов
	void itemFunc(knightController knt)
	{
		if (knt != null)
		{
			knt.plusHP += 500;
			knt.notFreezeInShield = true;
		}
	}
}
