/*
 * Checks the title scene: the save written on first start, the padding of a save with short stage
 * tables, the daily calendar crystal, the music and sound toggles, and the title character's bar,
 * emote and animation. Each test starts a Game with a prepared save or none and acts through
 * Player commands. It then reads the save, usually after quit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TitleTests
{
    [Fact]
    public void FirstStartWritesDefaultsShowsCrystalsAndEscapeQuits()
    {
        var g = new Game().Run("wait 1");
        var s = g.Save;
        // Without a save the game writes level 1, volumes 0.8 and 1, no crystals and stage 0, the
        // same values NewSave builds.
        Assert.Equal((1, 0.8f, 1f, 0, 0), (s.userLvl, s.musicVolume, s.sfxVolume, s.userCrystals, s.stage));
        Assert.Equal(new List<float> { 0, 0, 0, 0 }, s.stageTime);
        Assert.Equal(new[] { 6, 5, 5, 6 }, s.maxMobCount);
        Assert.Equal(new[] { 29, 50, 65, 80 }, s.maxMobCountEndLvl);
        Assert.Equal("0", Game.Find<crystals>("crystals").numbers[0].sprite.name);
        g.Run("key Escape");
        Assert.True(Engine.Quit);
    }

    [Fact]
    public void OldSaveGetsTheStageTablesAndItsCrystalsShown()
    {
        // Three stage times and one-entry mob tables must be padded. Times grow to four with 0,
        // and the tables take the four-stage values.
        var g = new Game(Game.NewSave(d =>
        {
            d.stageTime = new List<float> { 10, 0, 0 };
            d.maxMobCount = new[] { 1 }; d.maxMobCountStartLvl = new[] { 1 }; d.maxMobCountEndLvl = new[] { 20 }; d.mobExpMultiplier = new[] { 1 };
            d.userCrystals = 42;
        })).Run("wait 1");
        Assert.Equal(new[] { "4", "2" }, new[] { Game.Find<crystals>("crystals").numbers[0].sprite.name, Game.Find<crystals>("crystals").numbers[1].sprite.name });
        g.Run("quit");
        var s = g.Save;
        Assert.Equal(new List<float> { 10, 0, 0, 0 }, s.stageTime);
        Assert.Equal(new[] { 1, 30, 50, 65 }, s.maxMobCountStartLvl);
        Assert.Equal(new[] { 1, 2, 3, 4 }, s.mobExpMultiplier);
    }

    [Fact]
    public void NewDayShowsTheCalendarWithACrystalAndATapOrEscapeClosesIt()
    {
        // A login on the previous day opens the calendar. Closing it adds one crystal (3 to 4),
        // resets watched ads to 0 and stores today's date.
        var g = new Game(Game.NewSave(d => { d.lastLoginDate = DateTime.Now.Date.AddDays(-1); d.userCrystals = 3; d.todayWatchedADs = 3; }))
            .Run("wait 1");
        Assert.True(GameObject.Find("calendar") != null);
        g.Run("tap calendar");
        Assert.True(GameObject.Find("calendar") == null);
        Assert.False(Engine.Quit);
        g.Run("quit");
        Assert.Equal((4, 0, DateTime.Now.Date), (g.Save.userCrystals, g.Save.todayWatchedADs, g.Save.lastLoginDate));

        // Escape closes the calendar instead of quitting, and it does not reopen a second later.
        g = new Game(Game.NewSave(d => d.lastLoginDate = DateTime.Now.Date.AddDays(-1))).Run("wait 1", "key Escape");
        Assert.True(GameObject.Find("calendar") == null);
        Assert.False(Engine.Quit);
        g.Run("wait 1");
        Assert.True(GameObject.Find("calendar") == null);
    }

    [Fact]
    public void MusicAndSoundButtonsMuteAndUnmuteAndTheVolumesAreSaved()
    {
        var g = new Game().Run("wait 1", "tap music", "tap sfx", "quit");
        Assert.Equal((0f, 0f), (g.Save.musicVolume, g.Save.sfxVolume));
        // Starts the player again in the same folder, so the saved mute state must be read back.
        Player.Start(g.Dir);
        g.Run("wait 1");
        Assert.True(Game.Find<musicButton>("music").mute);
        g.Run("tap music", "tap sfx", "quit");
        Assert.Equal((0.8f, 1f), (g.Save.musicVolume, g.Save.sfxVolume));
    }

    [Fact]
    public void TitleCharacterBarEmoteShieldAndAnimationFollowItsFields()
    {
        new Game().Run("wait 1");
        var p = Game.Find<player2script>("player2");
        var bar = p.transform.GetChild(10);
        // hp 15 must show hp1 on the bar, def 0 no shield sprite, and the emote omg.
        p.hp = 15;
        p.def = 0;
        Player.Wait(0.1f);
        Assert.Equal("hp1", bar.GetChild(1).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Null(p.transform.GetChild(9).GetComponent<SpriteRenderer>().sprite);
        Assert.Equal("omg", Player.State(p.transform.GetChild(8).GetChild(0).GetComponent<Animator>()));
        // The die trigger plays die and moves the object to the dead layer.
        p.animationTrigger = "die";
        Player.Wait(0.1f);
        Assert.Equal(("die", "dead"), (Player.State(p.GetComponent<Animator>()), LayerMask.names[p.gameObject.layer]));
    }
}
