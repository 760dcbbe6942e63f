/*
 * Drives the start screen. On Start it plays a fade, spawns bubbles, loads or creates the save
 * file, upgrades older saves and applies the saved crystal count and volumes to the crystals
 * display and to the music and sfx buttons. Update copies any change in crystals or volumes back
 * into the in-memory gameData. OnDestroy writes that data to disk, so changes made by other
 * components reach the file only when this object is destroyed. On a new calendar day the ad
 * counter is reset and the calendar opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using UnityEngine;

public class backgroundScript : MonoBehaviour
{

    #region Components

    public GameObject buble;
    public GameObject calendar;
    public GameObject music;
    public GameObject sfx;
    public GameObject fade;
    /// <summary>
    /// Delay in seconds between the five bubble spawns in runBubles.
    /// </summary>
    public float time;
    public RuntimeAnimatorController fadein;
    private AudioSource musicSource;
    private AudioSource sfxSource;
    private crystals crystals;
    /// <summary>
    /// In-memory save state. LoadGameData replaces this instance wholesale with the deserialized
    /// one.
    /// </summary>
    private gameData data = new gameData();

    #endregion

    private void Start()
    {
        fade.GetComponent<Animator>().runtimeAnimatorController = fadein;
        fade.SetActive(true);
        // Hides the fade after 0.5 s, so its animation plays once over the freshly shown screen.
        Invoke("hidefade", 0.5f);

        // The crystals counter must be the first child of this object.
        crystals = transform.GetChild(0).GetComponent<crystals>();
        musicSource = music.GetComponent<AudioSource>();
        sfxSource = sfx.GetComponent<AudioSource>();
        StartCoroutine("runBubles");

        // With no save file, a default record is built and written at once.
        if (!LoadGameData()) datafileCreator();
        if (data.maxMobCountEndLvl[0] != 29) data.maxMobCountEndLvl[0] = 29;

        // A save with fewer than four stage times gets one zero time appended, so three stages
        // become four. The per-stage mob tables are then rewritten to the four-entry defaults and
        // saved.
        if (data.stageTime.Count < 4)
        {
            data.stageTime.Add(0);

            data.maxMobCount = new int[] { 6, 5, 5, 6 };

            data.maxMobCountStartLvl = new int[] { 1, 30, 50, 65 };

            data.maxMobCountEndLvl = new int[] { 29, 50, 65, 80 };

            data.mobExpMultiplier = new int[] { 1, 2, 3, 4 };
            SaveGameData();
        }

        crystals.col = data.userCrystals;
        music.SetActive(true);
        // A stored volume of 0 means muted: the button is drawn at half alpha and its mute flag is
        // set, so its next click unmutes.
        if (data.musicVolume > 0)
        {
            music.GetComponent<SpriteRenderer>().color = Color.white;
            musicSource.volume = data.musicVolume;
            music.GetComponent<musicButton>().mute = false;
        }
        else
        {
            Color alpha = Color.white;
            alpha.a = 0.5f;
            music.GetComponent<SpriteRenderer>().color = alpha;
            musicSource.volume = 0;
            music.GetComponent<musicButton>().mute = true;
        }
        sfx.SetActive(true);
        if (data.sfxVolume > 0)
        {
            sfx.GetComponent<SpriteRenderer>().color = Color.white;
            sfxSource.volume = data.sfxVolume;
            sfx.GetComponent<sfxButton>().mute = false;
        }
        else
        {
            Color alpha = Color.white;
            alpha.a = 0.5f;
            sfx.GetComponent<SpriteRenderer>().color = alpha;
            sfxSource.volume = 0;
            sfx.GetComponent<sfxButton>().mute = true;
        }
        // Only dates are compared, so the calendar opens on the first start of a new day.
        if (data.lastLoginDate != DateTime.Now.Date) calendarShow();
    }

    private void Update()
    {
        // Polling keeps data in step with the buttons and the calendar, which change the
        // AudioSources and crystals.col directly rather than gameData.
        if (data.userCrystals != crystals.col) data.userCrystals = crystals.col;
        if(data.musicVolume != musicSource.volume) data.musicVolume = musicSource.volume;
        if(data.sfxVolume != sfxSource.volume) data.sfxVolume = sfxSource.volume;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape first closes an open calendar; it quits only when no calendar is showing.
            if (!calendar.activeSelf) Application.Quit();
            else calendar.SetActive(false);
        }
    }
    
    /// <summary>
    /// First-run defaults. musicVolume 0.8 and sfxVolume 1 match the levels the mute buttons
    /// restore on unmute.
    /// </summary>
    private void datafileCreator()
    {
        data.inventoryItems = new List<int>();
        data.lastLoginDate = DateTime.Now.Date;
        data.todayWatchedADs = 0;
        data.musicVolume = 0.8f;
        data.sfxVolume = 1f;
        data.stage = 0;
        // Four zero times, one per stage.
        data.stageTime = new List<float>(new float[4]);
        data.userCrystals = 0;
        data.userLvl = 1;
        data.userExp = 0;
        data.wearedItems = new int[2];
        data.maxMobCount = new int[] { 6, 5, 5, 6 };
        data.maxMobCountStartLvl = new int[] { 1, 30, 50, 65 };
        data.maxMobCountEndLvl = new int[] { 29, 50, 65, 80 };
        data.mobExpMultiplier = new int[] { 1, 2, 3, 4 };

        SaveGameData();
    }
    private void calendarShow()
    {
        // Stamping today's date stops the calendar reopening; the change reaches disk through
        // OnDestroy.
        data.lastLoginDate = DateTime.Now.Date;
        data.todayWatchedADs = 0;
        calendar.SetActive(true);
    }
    private void hidefade()
    {
        fade.SetActive(false);
    }
    private IEnumerator runBubles()
    {
        // Five bubbles in all, e.g. with time 2 they appear at 0, 2, 4, 6 and 8 seconds.
        for (int i = 0; i < 5; i++)
        {
            Instantiate(buble);
            yield return new WaitForSeconds(time);

        }
    }
    /// <summary>
    /// Returns false and leaves data unchanged when the file is absent.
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
        else return false;
    }
    public void SaveGameData()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // FileMode.Create truncates any existing file, so each save fully replaces the last.
        FileStream file = File.Open(Application.persistentDataPath + "/data.ini", FileMode.Create);
        bf.Serialize(file, data);
        file.Close();
    }

    private void OnDestroy()
    {
        // Flushes the values synced in Update when the scene is left or the app quits.
        SaveGameData();
    }
}
