/*
 * Runs the stage selection screen. Start plays the opening fade, loads the save and builds one
 * button per stored stage time, locking stages by player level, followed by a locked placeholder.
 * A missing file or stage list shows the woops object instead. Escape, the inventory button and
 * stage clicks start the closing fade and then change scene. An active fade object acts as a busy
 * flag that blocks a second transition.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;

public class main : MonoBehaviour
{

    #region Components

    public GameObject stageButton;
    public GameObject fade;
    public GameObject woops;
    public GameObject music;
    public GameObject invIcon;
    public RuntimeAnimatorController fadein;
    public RuntimeAnimatorController fadeout;
    /// <summary>
    /// X position of the trailing placeholder button, set at the end of Start.
    /// </summary>
    public float lastStageButtonX;
    private inventoryButton inv;
    /// <summary>
    /// Keeps gameData defaults when no file exists.
    /// </summary>
    private gameData data = new gameData();

    #endregion

    /// <summary>
    /// Holds the buttons in creation order, so index num is stage num+1 and the last entry is the
    /// placeholder.
    /// </summary>
    List<GameObject> stages = new List<GameObject>();

    private void Start()
    {
        fadeoutpls();
        if (!LoadGameData()) woops.SetActive(true);
        else
        {
            inv = invIcon.GetComponent<inventoryButton>();

            GetComponent<AudioSource>().volume = data.sfxVolume;
            invIcon.GetComponent<AudioSource>().volume = data.sfxVolume;

            music.GetComponent<AudioSource>().volume = data.musicVolume;

            if (data.stageTime != null)
            {
                for (int num = 0; num < data.stageTime.Count; num++)
                {
                    // Buttons are 4 units apart with a 1-based index, e.g. the third stored time
                    // gives a button at x 8 with stageIndex 3.
                    int adder = num + 1;
                    stages.Add(Instantiate(stageButton, new Vector3(num * 4, 0, 0), Quaternion.identity));
                    stages[num].transform.GetChild(0).GetComponent<stageIconScript>().stageIndex = adder;
                    stages[num].transform.GetChild(0).GetComponent<stageIconScript>().stageTime = data.stageTime[num];
                    // Unlock levels 1, 30, 50 and 65 match maxMobCountStartLvl. For example,
                    // userLvl 40 leaves stages 1 and 2 open and locks 3 and 4. Stages beyond the
                    // fourth get no lock check.
                    switch (adder)
                    {
                        case 1:
                            if (data.userLvl < 1)
                                stages[num].transform.GetChild(0).GetComponent<stageIconScript>().locked = true;
                            break;
                        case 2:
                            if (data.userLvl < 30)
                                stages[num].transform.GetChild(0).GetComponent<stageIconScript>().locked = true;
                            break;
                        case 3:
                            if (data.userLvl < 50)
                            {
                                stages[num].transform.GetChild(0).GetComponent<stageIconScript>().locked = true;
                            }
                            break;
                        case 4:
                            if (data.userLvl < 65)
                                stages[num].transform.GetChild(0).GetComponent<stageIconScript>().locked = true;
                            break;
                    }

                }
                // Locked stageIndex 0 placeholder, placed 4 units after the last stage.
                stages.Add(Instantiate(stageButton, new Vector3(stages[stages.Count - 1].transform.position.x + 4, 0, 0), Quaternion.identity));
                stages[stages.Count - 1].transform.GetChild(0).GetComponent<stageIconScript>().stageIndex = 0;
                stages[stages.Count - 1].transform.GetChild(0).GetComponent<stageIconScript>().locked = true;
                lastStageButtonX = stages[stages.Count - 1].transform.position.x;
            }
            else woops.SetActive(true);
        }
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) backbutton();
        // inv.inv is read from the inventory button. Once the closing fade is active, the fade
        // check stops this firing again on later frames.
        if (inv != null && inv.inv && !fade.activeSelf)
        {
            inv.gameObject.GetComponent<AudioSource>().volume = data.sfxVolume;
            inv.gameObject.GetComponent<AudioSource>().Play();
            fadeinpls();
            // The 0.6 s delay lets the fade play before the scene changes.
            Invoke("loadInventory", 0.6f);
        }
    }
    private void backbutton()
    {
        // An active fade means a transition is already under way, so repeated presses are ignored.
        if (!fade.activeSelf)
        {
            fadeinpls();
            Invoke("goback", 0.6f);
        }
    }
    private void goback()
    {
        SceneManager.LoadScene("start");
    }
    public void fadeinpls()
    {
        fade.GetComponent<Animator>().runtimeAnimatorController = fadein;
        fade.SetActive(true);
    }
    private void fadeoutpls()
    {
        fade.GetComponent<Animator>().runtimeAnimatorController = fadeout;
        fade.SetActive(true);
        // The opening fade is hidden after 0.6 s.
        Invoke("hideFade", 0.6f);
    }
    private void hideFade()
    {
        fade.SetActive(false);
    }
    private void loadInventory()
    {
        SceneManager.LoadScene("inventory");
    }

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
    /// <summary>
    /// Records the chosen stage, 1 by default, and sets lastLoginDate to today. A start screen
    /// opened later that day therefore skips the calendar.
    /// </summary>
    public void SaveGameData(int selectedStage =1)
    {
        data.stage = selectedStage;
        if (data.lastLoginDate != DateTime.Now.Date) data.lastLoginDate = DateTime.Now.Date;
        BinaryFormatter bf = new BinaryFormatter();
        // FileMode.Create overwrites the whole file.
        FileStream file = File.Open(Application.persistentDataPath + "/data.ini", FileMode.Create);
        bf.Serialize(file, data);
        file.Close();
    }
}
