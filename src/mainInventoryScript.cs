/*
 * Runs the inventory scene: it loads the save, builds item objects from the stored IDs, keeps the
 * stats panel in step and saves the layout when leaving. Items report back through public flags:
 * eq, uneq and sw each make the next Update play a sound once, and td with trowAwayItem holds a
 * pending trash request until the next tap. The list is a column of Dialogs-layer items at x -1.5,
 * spaced one unit apart from y 0.3. shiftItemsUp repacks it and stores its end in lastItemPosY,
 * which items and the scrolling camera read. On back, the column and slots are scanned to rebuild
 * the ID lists before saving.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using System.Runtime.Serialization.Formatters.Binary;


public class mainInventoryScript : MonoBehaviour
{
    public List<GameObject> allItems;
    /// <summary>
    /// Y of the lowest list item, or 10 after shiftItemsUp finds no items.
    /// </summary>
    public float lastItemPosY;
    public GameObject fade;
    public GameObject woops;
    public GameObject props;
    public GameObject weared1;
    public GameObject weared2;

    public GameObject trowAwayItem;
    public GameObject trashDialog;

    public GameObject emotion;
    public GameObject invCam;

    public RuntimeAnimatorController fadein, fadeout;

    public AudioClip close;
    public AudioClip equip;
    public AudioClip unequip;
    public AudioClip switchEm;
    public AudioClip trash;

    public AudioSource eqAuso;

    public int power;
    public int hp;
    public int shield;

    /// <summary>
    /// Items set these; Update plays the matching sound and clears them.
    /// </summary>
    public bool eq;
    public bool uneq;
    public bool sw;
    /// <summary>
    /// True while the trash dialog waits; items keep their colliders off meanwhile.
    /// </summary>
    public bool td;

    /// <summary>
    /// Set by the item being dragged; the camera does not scroll while it is true.
    /// </summary>
    public bool draggin;

    public int[] wearedItems;
    public List<int> inventoryItems;

    propertiesScript prp;
    AudioSource auso;
    gameData data = new gameData();
    // Start is called before the first frame update
    void Start()
    {
        prp = props.GetComponent<propertiesScript>();
        auso = GetComponent<AudioSource>();

        fadeoutpls();

        // With no save file, the woops object is shown and nothing is built.
        if (LoadGameData() == false)
        {
            woops.SetActive(true);
        }
        else
        {


            eqAuso.volume = data.musicVolume;
            auso.volume = data.sfxVolume;

            // Stats come from the level alone: level 7 gives power 7, hp 70 and shield 35.
            power = data.userLvl;
            hp = data.userLvl * 10;
            shield = data.userLvl * 5;
            wearedItems = data.wearedItems;
            inventoryItems = data.inventoryItems;

            // Panel values are set before props is activated.
            prp.pwr = power;
            prp.h = hp;
            prp.sh = shield;

            props.SetActive(true);

            // The second worn slot is locked below level 30: its child 1 is shown and its collider
            // turned off, and an item saved there is not built.
            if (data.userLvl < 30)
            {
                weared2.transform.GetChild(1).gameObject.SetActive(true);
                weared2.GetComponent<BoxCollider2D>().enabled = false;
            }

            if (inventoryItems != null)
            {
                for (int i = 0; i < inventoryItems.Count; i++)
                {
                    // IDs are 1-based, so ID 3 builds allItems[2]. Item i goes to y 0.3 - i,
                    // giving 0.3, -0.7 and -1.7 for three items.
                    Instantiate(allItems[inventoryItems[i] - 1], new Vector3(-1.5f, .3f - i, 0), Quaternion.identity);
                    lastItemPosY = .3f - i;
                }
            }

            if (wearedItems != null)
            {
                if (wearedItems[0] != 0)
                {
                    // Worn items get the same state returnInSlot gives: no mask, description
                    // hidden, level layer.
                    Vector3 wearedItemPos1 = new Vector3(weared1.transform.position.x, weared1.transform.position.y, 0);

                    GameObject wearedItem1 = Instantiate(allItems[wearedItems[0] - 1], wearedItemPos1, Quaternion.identity);

                    wearedItem1.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
                    wearedItem1.transform.GetChild(0).gameObject.SetActive(false);

                    wearedItem1.layer = LayerMask.NameToLayer("level");

                }
                if (wearedItems[1] != 0 && data.userLvl > 29)
                {
                    Vector3 wearedItemPos2 = new Vector3(weared2.transform.position.x, weared2.transform.position.y, 0);

                    GameObject wearedItem2 = Instantiate(allItems[wearedItems[1] - 1], wearedItemPos2, Quaternion.identity);

                    wearedItem2.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
                    wearedItem2.transform.GetChild(0).gameObject.SetActive(false);

                    wearedItem2.layer = LayerMask.NameToLayer("level");
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Copied each frame so that changes to power, hp or shield reach the panel, which redraws
        // a row when its value changes.
        if (power != prp.pwr)
        {
            prp.pwr = power;
        }
        if (hp != prp.h)
        {
            prp.h = hp;
        }
        if (shield != prp.sh)
        {
            prp.sh = shield;
        }

        if (eq)
        {
            auso.Stop();
            auso.clip = equip;
            auso.Play();
            emotion.GetComponent<emote>().emotion = "ho";
            eq = false;
        }

        if (uneq)
        {
            auso.Stop();
            auso.clip = unequip;
            auso.Play();
            emotion.GetComponent<emote>().emotion = "wah";
            uneq = false;
        }

        if (sw)
        {
            auso.Stop();
            auso.clip = switchEm;
            auso.Play();
            sw = false;
        }

        // The next press settles the pending trash request. The tap gets the inventory camera's y
        // added, as drops do.
        if (td && Input.GetMouseButtonDown(0))
        {
            Vector2 tapPos = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            tapPos += new Vector2(0, invCam.transform.position.y);

            GameObject dial = whatsHere(tapPos);
            if (dial != null && dial.name == "trashDialog" && trowAwayItem != null)
            {
                // destroed clears the item's equipped flag before its delayed destroy.
                trowAwayItem.SendMessage("destroed");
                auso.Stop();
                auso.clip = trash;
                auso.Play();
                Destroy(trowAwayItem,0.1f);
            }
            else
            {
                auso.Stop();
                auso.clip = switchEm;
                auso.Play();
                trowAwayItem.SendMessage("returnItem");
            }

            trashDialog.SetActive(false);
            td = false;

            // Repacking the list waits 0.1 s, the same delay as the destroy.
            Invoke("shiftItemsUp", .1f);


        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            backbutton();
        }
    }
    /// <summary>
    /// Rebuilds the saved ID lists from the scene. It walks the Dialogs column from top to bottom,
    /// as shiftItemsUp does, then maps each object to an ID by name: a clone's name contains its
    /// prefab's name, so prefab index j becomes ID j + 1.
    /// </summary>
    private void refillVariables()
    {
        List<GameObject> seenList = new List<GameObject>();
        RaycastHit2D hit;
        int count = 0;
        Vector2 newPos = new Vector2(-1.5f, 10);
        int layerMask = 1 << LayerMask.NameToLayer("Dialogs");
        do
        {
            hit = Physics2D.Raycast(newPos, Vector2.down, Mathf.Infinity, layerMask);

            if (hit.collider != null)
            {
                seenList.Add(hit.collider.gameObject);
                newPos = hit.collider.transform.position;
            }

            count--;
        } while (hit.collider != null);

        inventoryItems.Clear();

        for (int i = 0; i < seenList.Count; i++)
        {
            for (int j = 0; j < allItems.Count; j++)
            {
                if (seenList[i].name.Contains(allItems[j].name))
                {
                    inventoryItems.Add(j + 1);
                }
            }
        }

        newPos = new Vector2(weared1.transform.position.x, weared1.transform.position.y);
        GameObject wearedItem = whatsHere(newPos);

        // A hit other than the slot itself is the worn item; an empty slot stores 0.
        if (wearedItem != null && !wearedItem.name.Contains("Slot"))
        {
            for (int i = 0; i < allItems.Count; i++)
            {
                if (wearedItem.name.Contains(allItems[i].name))
                {
                    wearedItems[0] = i + 1;
                }
            }
        }
        else
        {
            wearedItems[0] = 0;
        }

        newPos = new Vector2(weared2.transform.position.x, weared2.transform.position.y);
        wearedItem = whatsHere(newPos);

        if (wearedItem != null && !wearedItem.name.Contains("Slot"))
        {
            for (int i = 0; i < allItems.Count; i++)
            {
                if (wearedItem.name.Contains(allItems[i].name))
                {
                    wearedItems[1] = i + 1;
                }
            }
        }
        else
        {
            wearedItems[1] = 0;
        }
    }

    /// <summary>
    /// Casts down from y 10 on the Dialogs layer and moves each hit to y 0.3, -0.7, -1.7 and so on,
    /// then casts again from the item just placed. The ray starts inside that item and passes it
    /// only while Physics2D.queriesStartInColliders is false, as whatsHere leaves it. The loop ends
    /// on a miss, and newPos then holds the last item, or y 10 if there were none.
    /// </summary>
    public void shiftItemsUp()
    {
        RaycastHit2D hit;
        int count = 0;
        Vector2 newPos = new Vector2(-1.5f, 10);
        int layerMask = 1 << LayerMask.NameToLayer("Dialogs");

        do
        {
            hit = Physics2D.Raycast(newPos, Vector2.down, Mathf.Infinity, layerMask);

            if (hit.collider != null)
            {
                hit.collider.transform.position = new Vector3(-1.5f, count + 0.3f, hit.collider.transform.position.z);
                newPos = hit.collider.transform.position;
            }

            count--;

        } while (hit.collider != null);

        lastItemPosY = newPos.y;
    }

    void backbutton()
    {
        // Skipped while a fade is showing, so a second press during the exit fade does nothing.
        if (fade.activeSelf == false)
        {
            refillVariables();
            auso.Stop();
            auso.clip = close;
            auso.Play();
            fadeinpls();
            // Only the worn and inventory IDs are updated; the rest of the loaded record is saved
            // back as it was.
            data.wearedItems = wearedItems;
            data.inventoryItems = inventoryItems;
            SaveGameData();
            // The scene change waits 0.6 s, the same delay fadeoutpls uses before hiding the fade.
            Invoke("goback", .6f);
        }
    }

    void goback()
    {
        SceneManager.LoadScene("stageSelect");
    }

    public void fadeinpls()
    {
        fade.GetComponent<Animator>().runtimeAnimatorController = fadein;
        fade.SetActive(true);
    }

    void fadeoutpls()
    {
        fade.GetComponent<Animator>().runtimeAnimatorController = fadeout;
        fade.SetActive(true);
        Invoke("hideFade", .6f);
    }

    void hideFade()
    {
        fade.SetActive(false);
    }

    /// <summary>
    /// Returns false when no save file exists, leaving data as the new empty record.
    /// </summary>
    public bool LoadGameData()
    {
        if (File.Exists(Application.persistentDataPath + "/data.ini"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using FileStream file = File.Open(Application.persistentDataPath + "/data.ini", FileMode.Open);

            data = (gameData)bf.Deserialize(file);
            file.Close();
            return true;

        }

        return false;
    }

    public void SaveGameData()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // FileMode.Create overwrites any earlier save.
        FileStream file = File.Open(Application.persistentDataPath + "/data.ini", FileMode.Create);

        bf.Serialize(file, data);
        file.Close();

    }

    GameObject whatsHere(Vector2 pos)
    {
        // queriesStartInColliders lets a zero-length ray at pos report the collider that contains
        // it. It is set false afterwards, which shiftItemsUp and refillVariables rely on.
        Physics2D.queriesStartInColliders = true;
        RaycastHit2D ray = Physics2D.Raycast(pos, Vector2.zero);
        Physics2D.queriesStartInColliders = false;

        {
            if (ray.collider != null)
            {
                return ray.collider.gameObject;
            }
        }


        return null;
    }
}
