using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using UnityEngine;

public class backgroundScript : MonoBehaviour
{

    #region Compoonets

    public GameObject buble;
    public GameObject calendar;
    public GameObject music;
    public GameObject sfx;
    public GameObject fade;
    public float time;
    public RuntimeAnimatorController fadein;
    private AudioSource musicSource;
    private AudioSource sfxSource;
    private crystals crystals;
    private gameData tmp = new gameData();

    #endregion

    private void Start()
    {
        fade.GetComponent<Animator>().runtimeAnimatorController = fadein;
        fade.SetActive(true);
        Invoke("hidefade", 0.5f);

        crystals = transform.GetChild(0).GetComponent<crystals>();
        musicSource = music.GetComponent<AudioSource>();
        sfxSource = sfx.GetComponent<AudioSource>();
        StartCoroutine("runBubles");

        if (!LoadGameData()) datafileCreator();
        if (tmp.maxMobCountEndLvl[0] != 29) tmp.maxMobCountEndLvl[0] = 29;

        if (tmp.stageTime.Count < 4)
        {
            tmp.stageTime.Add(0);

            int[] a = { 6, 5, 5, 6 };
            tmp.maxMobCount = a;

            int[] b = { 1, 30, 50, 65 };
            tmp.maxMobCountStartLvl = b;

            int[] c = { 29, 50, 65, 80 };
            tmp.maxMobCountEndLvl = c;

            int[] d = { 1, 2, 3, 4 };
            tmp.mobExpMultiplier = d;
            SaveGameData();
        }

        crystals.col = tmp.userCrystals;
        music.SetActive(true);
        if (tmp.musicVolume > 0)
        {
            music.GetComponent<SpriteRenderer>().color = Color.white;
            musicSource.volume = tmp.musicVolume;
            music.GetComponent<musicButton>().mute = false;
        }
        else
        {
            Color tmpColor = Color.white;
            tmpColor.a = 0.5f;
            music.GetComponent<SpriteRenderer>().color = tmpColor;
            musicSource.volume = 0;
            music.GetComponent<musicButton>().mute = true;
        }
        sfx.SetActive(true);
        if (tmp.sfxVolume > 0)
        {
            sfx.GetComponent<SpriteRenderer>().color = Color.white;
            sfxSource.volume = tmp.sfxVolume;
            sfx.GetComponent<sfxButton>().mute = false;
        }
        else
        {
            Color tmpColor = Color.white;
            tmpColor.a = 0.5f;
            sfx.GetComponent<SpriteRenderer>().color = tmpColor;
            sfxSource.volume = 0;
            sfx.GetComponent<sfxButton>().mute = true;
        }
        if (tmp.lastLoginDate != DateTime.Now.Date) calendarShow();
    }

    private void Update()
    {
        if (tmp.userCrystals != crystals.col) tmp.userCrystals = crystals.col;
        if(tmp.musicVolume != musicSource.volume) tmp.musicVolume = musicSource.volume;
        if(tmp.sfxVolume != sfxSource.volume) tmp.sfxVolume = sfxSource.volume;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!calendar.activeSelf) Application.Quit();
            else calendar.SetActive(false);
        }
    }
    
    private void datafileCreator()
    {
        List<int> emptyList = new List<int>();

        tmp.inventoryItems = emptyList;
        tmp.lastLoginDate = DateTime.Now.Date;
        tmp.todayWatchedADs = 0;
        tmp.musicVolume = 0.8f;
        tmp.sfxVolume = 1f;
        tmp.stage = 0;
        List<float> stageTimes = new List<float>();
        float[] stageTimesArr = new float[4];
        stageTimes.AddRange(stageTimesArr);
        tmp.stageTime = stageTimes;
        tmp.userCrystals = 0;
        tmp.userLvl = 1;
        tmp.userExp = 0;
        int[] wearedItemsArr = new int[2];
        tmp.wearedItems = wearedItemsArr;
        int[] maxMobCount = { 6, 5, 5, 6 };
        tmp.maxMobCount = maxMobCount;
        int[] maxMobCountStartLvl = { 1, 30, 50, 65 };
        tmp.maxMobCountStartLvl = maxMobCountStartLvl;
        int[] maxMobCountEndLvl = { 29, 50, 65, 80 };
        tmp.maxMobCountEndLvl = maxMobCountEndLvl;
        int[] mobExpMultiplier = { 1, 2, 3, 4 };
        tmp.mobExpMultiplier = mobExpMultiplier;

        SaveGameData();
    }
    private void calendarShow()
    {
        tmp.lastLoginDate = DateTime.Now.Date;
        tmp.todayWatchedADs = 0;
        calendar.SetActive(true);
    }
    private void hidefade()
    {
        fade.SetActive(false);
    }
    private IEnumerator runBubles()
    {
        for (int i = 0; i < 5; i++)
        {
            Instantiate(buble);
            yield return new WaitForSeconds(time);

        }
    }
    public bool LoadGameData()
    {
        if (File.Exists(Application.persistentDataPath + "/data.ini"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using FileStream file = File.Open(Application.persistentDataPath + "/data.ini", FileMode.Open);
            tmp = (gameData)bf.Deserialize(file);
            file.Close();
            return true;
        }
        else return false;
    }
    public void SaveGameData()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + "/data.ini", FileMode.Create);
        bf.Serialize(file, tmp);
        file.Close();
    }

    private void OnDestroy()
    {
        SaveGameData();
    }
}
