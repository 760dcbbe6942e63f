/*
 * Runs one side-scrolling level. It loads saved progress from a binary file, restores equipped
 * items, stage art and music, then keeps two chunks of scenery alive and rebuilds whichever one
 * the knight passes while moving left. Each frame, Update copies level, experience, best stage
 * time and crystals back into the loaded data, which is written to disk on destroy. A boss appears
 * once each time the knight's level lands on a multiple of ten. Start reads data right after
 * LoadGameData, so it relies on the save file existing.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelGenerate : MonoBehaviour {
	public GameObject knight;
	GameObject clone1,clone2;
	public GameObject screen1,screen2,backgroundImage,timer,fadeLevel,fadeDesk,desk;
	public GameObject[] backGround;
	public GameObject[] ground;
	public GameObject[] allItems;
	float rub1,rub2;
	public gameobjArray[] obj;
	public gameobjArray[] mobs;
	public Sprite[] backGroundImage;
	public RuntimeAnimatorController fadein,fadeout;
	knightController knightCtrl;
	public AudioClip[] levelMusic;
	gameData data;
	int stage;
	timerScript tmrScrpt;
	AudioSource deskAusor,auSor;
	public int userCrystals,expTestMultiplier;
	public bool BOSStime,bossOnce;
	public float aspdLvl;

	void Start() {
		fadeoutpls();
		LoadGameData();
		// Experience above lvl²·10 is reset to zero; at level 3 anything over 90 is cleared.
		if (data.userExp > data.userLvl * data.userLvl * 10) {
			data.userExp = 0;
		}
		// data.stage counts from 1, while stage is the zero-based index into every per-stage
		// array.
		stage = data.stage - 1;
		userCrystals = data.userCrystals;
		if (data.wearedItems != null) {
			// Slots hold 1-based indices into allItems, with 0 meaning empty; the second slot is
			// used only from level 30.
			if (data.wearedItems[0] != 0) {
				Instantiate(allItems[data.wearedItems[0] - 1], new Vector3(0, 50, 0), Quaternion.identity);
			}
			if (data.userLvl > 29) {
				if (data.wearedItems[1] != 0) {
					Instantiate(allItems[data.wearedItems[1] - 1], new Vector3(0, 49, 0), Quaternion.identity);
				}
			}
		}
		backgroundImage.GetComponent<SpriteRenderer>().sprite = backGroundImage[stage];
		tmrScrpt = timer.GetComponent<timerScript>();
		knightCtrl = knight.GetComponent<knightController>();
		knightCtrl.lvl = data.userLvl;
		knightCtrl.expMultiplier = data.mobExpMultiplier[stage];
		deskAusor = desk.GetComponent<AudioSource>();
		auSor = GetComponent<AudioSource>();
		auSor.clip = levelMusic[stage];
		auSor.volume = data.musicVolume;
		deskAusor.volume = data.sfxVolume;
		auSor.Play();
		// The two chunks leapfrog. The thresholds start at -24 and -48, and each rebuild moves its
		// chunk and its threshold 48 units further left, so a new chunk appears every 24 units
		// travelled.
		clone1 = Instantiate(screen1,transform);
		generateField(clone1,Random.Range(5,16));
		clone2 = Instantiate(screen2,transform);
		generateField(clone2,Random.Range(5, 16));
		rub1 = -24;
		rub2 = rub1 - 24;
		knightCtrl.exp = data.userExp;
	}
	void Update () {
		if(knightCtrl.lvl != data.userLvl) {
			data.userLvl = knightCtrl.lvl;
		}
		if (data.userExp != knightCtrl.exp) {
			data.userExp = knightCtrl.exp;
		}
		// Keeps the longest time reached, in seconds; 2 min 5 s gives 125.
		if (data.stageTime[stage] < (tmrScrpt.min * 60) + tmrScrpt.sec) {
			data.stageTime[stage] = (tmrScrpt.min * 60) + tmrScrpt.sec;
		}
		if (userCrystals != data.userCrystals) {
			data.userCrystals = userCrystals;
		}
		// bossOnce latches so only one boss spawns while the level stays on a multiple of ten, and
		// it clears once the level moves off it. BOSStime is only set here and stops generateField
		// from adding regular mobs.
		if(knightCtrl.lvl % 10 == 0) {
			if (!BOSStime && !bossOnce) {
				BOSStime = true;
				bossOnce = true;
				makeboss();
			}
		} else {
			if (bossOnce) {
				bossOnce = false;
			}
		}
		if(tmrScrpt.paused) {
			if (auSor.isPlaying) {
				auSor.Pause();
			}
		} else {
			if (!auSor.isPlaying) {
				auSor.Play();
			}
		}
		if (knight.transform.position.x <= rub1) {
			Destroy(clone1);
			// The prefab itself is shifted, so the next clone spawns 48 units left of the previous
			// one.
			screen1.transform.position = new Vector2(screen1.transform.position.x - 48 ,screen1.transform.position.y);
			clone1 = Instantiate(screen1,transform);
			generateField(clone1,Random.Range(5, 16));
			rub1 = rub1 - 48;
		}
		if (knight.transform.position.x <= rub2) {
			Destroy(clone2);
			screen2.transform.position = new Vector2(screen2.transform.position.x -48, screen2.transform.position.y);
			clone2 = Instantiate(screen2,transform);
			generateField(clone2,Random.Range(5, 16));
			rub2 = rub2 - 48;
		}
		if (Input.GetKeyDown(KeyCode.Escape)) {
			backbutton();
		}
	}
	void makeboss() {
		// The temporary object only works out the spawn point, 10 left of and 2 above the knight,
		// and is destroyed afterwards.
		GameObject tmpgo = new GameObject();
		tmpgo.transform.position = knight.transform.position;
		tmpgo.transform.position += new Vector3(-10, 2, 0);
		GameObject boss = Instantiate(mobs[stage].gameObjArray[Random.Range(0, mobs[stage].gameObjArray.Length)]
			, tmpgo.transform.position, Quaternion.identity);
		boss.transform.localScale += new Vector3(1, 1, 0);
		// A prefab without a melee controller is assumed to carry a range controller.
		if(boss.GetComponent<meleeMobController>() != null) {
			boss.GetComponent<meleeMobController>().hpMultiplier = Random.Range(6, 10);
			boss.GetComponent<meleeMobController>().boss = true;
			boss.GetComponent<meleeMobController>().expMultiplier = data.mobExpMultiplier[stage];
		}
		else {
			boss.GetComponent<rangeMobController>().hpMultiplier = Random.Range(4, 8);
			boss.GetComponent<rangeMobController>().boss = true;
			boss.GetComponent<rangeMobController>().expMultiplier = data.mobExpMultiplier[stage];
		}
		Destroy(tmpgo);
	}
	public void backbutton() {
		// Setting paused blocks repeat presses, and the scene change waits 0.6 s so the fade-in
		// can play.
		if (!knightCtrl.d && !tmrScrpt.paused && tmrScrpt.backButton.activeSelf && !fadeDesk.activeSelf) {
			fadeinpls();
			tmrScrpt.paused = true;
			Invoke("goback", 0.6f);
		}
	}
	void goback() {
		SceneManager.LoadScene("stageSelect");
	}
	public void fadeinpls() {
		fadeDesk.GetComponent<Animator>().runtimeAnimatorController = fadein;
		fadeLevel.GetComponent<Animator>().runtimeAnimatorController = fadein;
		fadeLevel.transform.position = new Vector2(knight.transform.position.x - 20, fadeLevel.transform.position.y);
		fadeDesk.SetActive(true);
		fadeLevel.SetActive(true);
	}
	void fadeoutpls() {
		fadeDesk.GetComponent<Animator>().runtimeAnimatorController = fadeout;
		fadeLevel.GetComponent<Animator>().runtimeAnimatorController = fadeout;
		fadeLevel.transform.position = new Vector2(knight.transform.position.x - 20, fadeLevel.transform.position.y);
		fadeDesk.SetActive(true);
		fadeLevel.SetActive(true);
		// The level timer starts only after the 0.6 s fade-out has finished.
		Invoke("hideFade", 0.6f);
	}
	void hideFade() {
		timer.GetComponent<timerScript>().runTimer();
		fadeDesk.SetActive(false);
		fadeLevel.SetActive(false);
	}
	void generateField(GameObject parent,int intens) {
		for(int i = -1; i < 2; i++) {
			// i + 7i places three backgrounds at offsets -8, 0 and 8.
			Instantiate(backGround[stage],new Vector3(parent.transform.position.x + i + (7 * i),parent.transform.position.y + 1.5f,10),Quaternion.identity,parent.transform);
		}
		for(int i = -7; i < 8; i++) {
			// Fifteen ground tiles are spaced 1.6 apart, from -11.2 to 11.2.
			Instantiate(ground[stage],new Vector2(parent.transform.position.x + i + (0.6f * i), parent.transform.position.y - 0.01f),Quaternion.identity,parent.transform);
		}
		for(int i = 0; i < obj[stage].gameObjArray.Length; i++) {
			// The integer Random.Range excludes its maximum, so count runs from 1 to intens-1.
			// Each copy gets its own slot of width 24/count across -12..12 and is jittered inside
			// it; with count 4, the slots are 6 wide.
			for (int count = Random.Range(1,intens), j = 0; j < count; j++) {
				float scaleCoef = Random.Range(-0.02f, 0.03f);
				GameObject tmpgo = Instantiate(obj[stage].gameObjArray[i],new Vector2(parent.transform.position.x + ( j * (24f / count) - 12 + Random.Range(0f, 24f / count)) , parent.transform.position.y + 0.5f),obj[stage].gameObjArray[i].transform.rotation,parent.transform);
				tmpgo.transform.localScale += new Vector3(scaleCoef,scaleCoef,0);
			}
		}
		if (!BOSStime) {
			// Chunks at x ≥ -5, which are the starting ones, get no mobs.
			if (parent.transform.position.x < -5) {
				// Mob count ramps linearly from the start level to the end level. With start 5,
				// end 14, level 7 and maxMobCount 6: stageCoef 3, stageMax 10, 30%, and ceil(1.8)
				// gives 2. Below the start level, the count is zero or less, so no mobs spawn.
				int stageCoef = (knightCtrl.lvl - data.maxMobCountStartLvl[stage]) + 1;
				int stageMax = (data.maxMobCountEndLvl[stage] - data.maxMobCountStartLvl[stage]) + 1;
				float calcCoef = 100.0f;
				if(stageCoef < stageMax) {
					calcCoef = stageCoef * 100.0f / stageMax;
				}
				int mobCount = Mathf.CeilToInt(data.maxMobCount[stage] * calcCoef / 100.0f);
				for (int i = 0; i < mobCount;i++) {
					// Each index j passes with roughly (100 - 100j/n)/2 percent chance, and the
					// last pass wins. Later, rarer entries therefore override earlier ones, and
					// index 0 is the fallback; with four mobs the chances are about 50, 38, 25 and
					// 12 percent.
					int mobListCoef = 0;
					for (int j = 0; j < mobs[stage].gameObjArray.Length; j++) {
						int mobTmp = Mathf.RoundToInt((100 - ((100.0f / mobs[stage].gameObjArray.Length) * j)) / 2);
						if(Random.Range(0,101) <= mobTmp) {
							mobListCoef = j;
						}
					}
					// The integer range gives an x offset from -3 to 2.
					GameObject tmpgo = Instantiate(mobs[stage].gameObjArray[mobListCoef],new Vector3(parent.transform.position.x + Random.Range(-3,3),parent.transform.position.y + 3 ,parent.transform.position.z), Quaternion.identity);
					if (tmpgo.GetComponent<meleeMobController>() != null) {
						tmpgo.GetComponent<meleeMobController>().hpMultiplier = Random.Range(6, 10);
						tmpgo.GetComponent<meleeMobController>().expMultiplier = data.mobExpMultiplier[stage];
					}
					else {
						tmpgo.GetComponent<rangeMobController>().hpMultiplier = Random.Range(4, 8);
						tmpgo.GetComponent<rangeMobController>().expMultiplier = data.mobExpMultiplier[stage];
					}
				}
			}
		}
	}
	public bool LoadGameData() {
		// If the file is absent, this returns false and leaves data unassigned.
		if (File.Exists(Application.persistentDataPath + "/data.ini")) {
			BinaryFormatter bf = new BinaryFormatter();
			using FileStream file = File.Open(Application.persistentDataPath + "/data.ini",FileMode.Open);
			data = (gameData)bf.Deserialize(file);
			file.Close();
			return true;
		}
		return false;
	}
	public void SaveGameData() {
		BinaryFormatter bf = new BinaryFormatter();
		// FileMode.Create replaces any earlier save.
		FileStream file = File.Open(Application.persistentDataPath + "/data.ini",FileMode.Create);
		bf.Serialize(file,data);
		file.Close();
	}
	void OnDestroy() {
		// Saving here keeps progress when goback loads the stage select scene.
		SaveGameData();
	}
	void OnApplicationPause(bool pause) {
		gameData newData = new gameData();
		if(data != newData) {
			SaveGameData();
		}
	}
	[System.Serializable]
	public class gameobjArray {
		public GameObject[] gameObjArray;
	}
}
