/*
 * Runs the shop scene. Start subscribes to consumable purchases, plays the fade-out and loads the
 * saved gameData. If a save exists, it lays out one display copy and one buyButton per allItems
 * entry, in rows one unit apart. A purchase request arrives as the one-based broughtItemIndex set
 * by yesNoDialog. Update then charges data.userCrystals, records the index and flies a copy of the
 * item toward the inventory. data holds crystals, ad counts and volumes, and is written to
 * data.ini on destroy and on pause.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

public class mainShopScript : MonoBehaviour
{
    /// <summary>
    /// broughtItemIndex is one-based so that 0 can mean no pending purchase. userCrystals mirrors
    /// data.userCrystals for the buy buttons to read.
    /// </summary>
    public int broughtItemIndex, userCrystals;
    public List<GameObject> allItems;
    public GameObject fade, woops, crystals, buyIcon, adwatches, canv, woopsButton;
    public RuntimeAnimatorController fadein, fadeout;
    public AudioClip buy, close, crystalSound;
    public float lastItemPosY;
    public AudioSource auso, mus;
    public Transform invCam;

    crystals crys;
    GameObject[] item, buyTmp;
    ADwatchControls adwc;
    /// <summary>
    /// Remains a default gameData until LoadGameData succeeds. Every crystal change in this class
    /// is made here first.
    /// </summary>
    gameData data = new gameData();

    // Start is called before the first frame update
    void Start()
    {
        PurchaseManager.OnPurchaseConsumable += purchase;
        fadeoutpls();
        crys = crystals.GetComponent<crystals>();
        if (!LoadGameData())
        {
            // Without a save file, nothing is laid out, and item, buyTmp and adwc stay null.
            woops.SetActive(true);
        }
        else
        {
            adwc = adwatches.GetComponent<ADwatchControls>();
            // Up to three rewarded ads are counted per day. For example, todayWatchedADs of 1
            // shows 2 remaining.
            adwc.ADwatches = 3 - data.todayWatchedADs;
            userCrystals = data.userCrystals;
            crys.col = data.userCrystals;
            auso.volume = data.sfxVolume;
            mus.volume = data.musicVolume;
            item = new GameObject[allItems.Count];
            buyTmp = new GameObject[allItems.Count];
            for (int i = 0; i < allItems.Count; i++)
            {
                // Rows step down one unit from y 1.3, so item 3 sits at y -1.7. The display copy's
                // collider is disabled, so only its buyButton at x 1.7 takes clicks.
                item[i] = Instantiate(allItems[i], new Vector2(-1.6f, 1.3f - i), Quaternion.identity);
                item[i].GetComponent<Collider2D>().enabled = false;
                buyTmp[i] = Instantiate(buyIcon, new Vector2(1.7f, 1.3f - i), Quaternion.identity);
                buyTmp[i].GetComponent<buyButton>().itemIndex = i;
            }
            lastItemPosY = item[item.Length - 1].transform.position.y;
            // Until checkPrices runs, each itemPrice keeps the value it had on the buyIcon prefab.
            Invoke("checkPrices", 0.3f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // These copies follow data whenever ad rewards, purchases or buys change it.
        if (userCrystals != data.userCrystals)
        {
            userCrystals = data.userCrystals;
        }
        if (crys.col != data.userCrystals)
        {
            crys.col = data.userCrystals;
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            backbutton();
        }
        if (broughtItemIndex > 0)
        {
            // Converts the index back to zero-based; for example, broughtItemIndex 2 reads
            // buyTmp[1].
            int price = buyTmp[broughtItemIndex - 1].GetComponent<buyButton>().itemPrice;
            if (data.userCrystals >= price)
            {
                data.userCrystals -= price;
                crys.col = data.userCrystals;
                auso.Stop();
                auso.clip = buy;
                auso.Play();
                // The index is stored one-based, the same value yesNoDialog set.
                data.inventoryItems.Add(broughtItemIndex);
                GameObject newItem = Instantiate(allItems[broughtItemIndex - 1], new Vector2(-1.6f, buyTmp[broughtItemIndex - 1].transform.position.y), Quaternion.identity);
                // The flying copy loses its children, collider and mask interaction. It is shrunk
                // to 0.12 and drawn at sorting order 5000 so it appears above the shop.
                for (int i = 0; i < newItem.transform.childCount; i++)
                {
                    newItem.transform.GetChild(i).gameObject.SetActive(false);
                }
                newItem.GetComponent<BoxCollider2D>().enabled = false;
                newItem.transform.localScale = new Vector3(0.12f, 0.12f, 0f);
                newItem.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
                newItem.GetComponent<SpriteRenderer>().sortingOrder = 5000;
                StartCoroutine(itemFly(newItem, 0.5f));
            }
            // Cleared even when the price can't be paid, so each request is tried only once.
            broughtItemIndex = 0;
        }
    }

    /// <summary>
    /// Lerps the item from its row to a point 2.65 above invCam's y, sampled once at the start,
    /// over time seconds with one step per frame. It then snaps to the end and destroys the item
    /// 0.1 s later.
    /// </summary>
    IEnumerator itemFly(GameObject item, float time)
    {
        float elapsedTime = 0;
        Vector2 startPos = item.transform.position;
        Vector2 endPos = new Vector2(-0.45f, (2.65f) + invCam.position.y);

        while (elapsedTime < time)
        {
            if (item.transform.GetChild(1).gameObject.activeSelf)
            {
                item.transform.GetChild(1).gameObject.SetActive(false);
            }
            item.transform.position = Vector2.Lerp(startPos, endPos, (elapsedTime / time));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        item.transform.position = endPos;
        Destroy(item, 0.1f);
    }

    public void watchADforCrystals()
    {
        // Enforces the same cap of three that ADwatches counts down from.
        if(data.todayWatchedADs < 3)
        {
            ShowRewardedAd();
        }
    }

    private void ShowRewardedAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            // Only a Finished result pays out. A skipped or failed ad, or one that is not ready,
            // shows woopsButton instead.
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            woopsButton.SetActive(true);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            // Each finished ad adds one crystal and uses up one of the day's views, so the shown
            // count drops by one.
            data.todayWatchedADs++;
            adwc.ADwatches = 3 - data.todayWatchedADs;
            data.userCrystals++;
            auso.Stop();
            auso.clip = crystalSound;
            auso.Play();
        }
        else
        {
            woopsButton.SetActive(true);
        }
    }

    void checkPrices()
    {
        for(int i = 0; i < item.Length; i++)
        {
            // An item's price is the col of the crystals component on its child 1.
            int col = item[i].transform.GetChild(1).gameObject.GetComponent<crystals>().col;
            buyTmp[i].GetComponent<buyButton>().itemPrice = col;
        }
    }

    void backbutton()
    {
        // Escape first closes an open canv; only when canv is closed does it leave the scene.
        // While fade is active, it does nothing.
        if (canv.activeSelf)
        {
            canv.SetActive(false);
        }
        else
        {
            if (!fade.activeSelf)
            {
                auso.Stop();
                auso.clip = close;
                auso.Play();
                fadeinpls();
                // The scene load waits for the full length of the close sound, so the sound and
                // the fade-in can play first.
                Invoke("goback", close.length);
            }
        }
    }

    void goback()
    {
        SceneManager.LoadScene("start");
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
        // The fade object is hidden after 0.6 s; until then, backbutton ignores Escape.
        Invoke("hideFade", 0.6f);
    }

    void hideFade()
    {
        fade.SetActive(false);
    }

    private void purchase(PurchaseEventArgs args)
    {
        // Product ids not listed here change nothing.
        switch (args.purchasedProduct.definition.id)
        {
            case "silent_hero.5_crystals":
                auso.Stop();
                auso.clip = crystalSound;
                auso.Play();
                data.userCrystals += 5;
                break;
            case "silent_hero.12_crystals":
                auso.Stop();
                auso.clip = crystalSound;
                auso.Play();
                data.userCrystals += 12;
                break;
            case "silent_hero.35_crystals":
                auso.Stop();
                auso.clip = crystalSound;
                auso.Play();
                data.userCrystals += 35;
                break;
        }
    }

    public bool LoadGameData()
    {
        // Returns false and leaves data untouched when no save exists. Otherwise it replaces data
        // with the deserialized object.
        if (File.Exists(Application.persistentDataPath + "/data.ini"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using FileStream file = File.Open(Application.persistentDataPath + "/data.ini", FileMode.Open);
            data = (gameData)bf.Deserialize(file);
            file.Close();
            return true;
        }
        else
        {
            return false;
        }
    }

    public void SaveGameData()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // FileMode.Create truncates any existing file, so the whole gameData is rewritten on each
        // save.
        FileStream file = File.Open(Application.persistentDataPath + "/data.ini", FileMode.Create);
        bf.Serialize(file, data);
        file.Close();
    }

    private void OnDestroy()
    {
        // Saving on destroy keeps crystal and ad changes when goback loads the start scene.
        SaveGameData();
    }

    private void OnApplicationPause(bool pause)
    {
        gameData newData = new gameData();
        if (data != newData)
        {
            SaveGameData();
        }
    }
}
