/*
 * Wraps one run of Player for a test. Each Game gets its own temp folder, may write a save there
 * before starting, seeds UnityEngine.Random so boards repeat, and sends Player output to a
 * StringWriter. Tests search that output for scene names and messages. Save reads and writes
 * data.ini in the folder with BinaryFormatter, so a test can prepare a save, run commands through
 * Run, then check what the game wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One run of the player in a fresh data folder, its output kept.</summary>
sealed class Game
{
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public readonly StringWriter Output = new StringWriter();
    string File => Path.Combine(Dir, "data.ini");

    public Game(gameData save = null, int seed = 1, string scene = "start")
    {
        Directory.CreateDirectory(Dir);
        // The save is written before Player.Start so that the first scene reads it at startup.
        if (save != null) Save = save;
        UnityEngine.Random.InitState(seed);
        Player.Out = Output;
        Player.Start(Dir, scene);
    }

    public Game Run(params string[] commands)
    {
        foreach (var c in commands) Player.Command(c);
        return this;
    }

    public gameData Save
    {
        // Each get deserializes the file afresh, so it reflects what the game last wrote;
        // File.OpenRead throws if the file does not exist yet.
        get { using var f = System.IO.File.OpenRead(File); return (gameData)new BinaryFormatter().Deserialize(f); }
        set { using var f = System.IO.File.Create(File); new BinaryFormatter().Serialize(f, value); }
    }

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>A save as the title scene writes it, with the given changes.</summary>
    public static gameData NewSave(Action<gameData> change = null)
    {
        var d = new gameData
        {
            lastLoginDate = DateTime.Now.Date, userLvl = 1, musicVolume = 0.8f, sfxVolume = 1,
            stageTime = new List<float> { 0, 0, 0, 0 }, inventoryItems = new List<int>(), wearedItems = new int[2],
            maxMobCount = new[] { 6, 5, 5, 6 }, maxMobCountStartLvl = new[] { 1, 30, 50, 65 },
            maxMobCountEndLvl = new[] { 29, 50, 65, 80 }, mobExpMultiplier = new[] { 1, 2, 3, 4 },
        };
        change?.Invoke(d);
        return d;
    }
}
