/*
 * Player save record, read and written whole by BinaryFormatter, which needs the Serializable
 * attribute. Item IDs index allItems from 1, and 0 marks an empty worn slot.
 */
using System;
using System.Collections.Generic;

[Serializable]
class gameData
{
    public DateTime lastLoginDate;
    public int todayWatchedADs;
    public int userCrystals;
    public int userLvl;
    public int userExp;
    public float musicVolume;
    public float sfxVolume;
    public List<float> stageTime;
    public List<int> inventoryItems;
    public int[] wearedItems;
    public int stage;
    public int[] maxMobCount;
    public int[] maxMobCountStartLvl;
    public int[] maxMobCountEndLvl;
    public int[] mobExpMultiplier;
}
