/*
 * Checks the stage select scene: one icon per stage with its index, lock and best time, the levels
 * that open stages, horizontal scrolling, and the popup shown without a save. ToStageSelect writes
 * the save, starts at the title and taps through to the scene. Icons lists stageIcon components in
 * Engine.Live order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageSelectTests
{
    static Game ToStageSelect(gameData save) => new Game(save).Run("wait 1", "tap stageButton", "wait 1.2", "wait 1");

    static List<stageIconScript> Icons() =>
        Engine.Live().Where(g => g.name == "stageIcon").Select(g => g.GetComponent<stageIconScript>()).ToList();

    [Fact]
    public void TitleStageButtonOpensTheStageSelect()
    {
        var g = new Game().Run("wait 1", "tap stageButton", "wait 1.2");
        Assert.Contains("scene stageSelect", g.Output.ToString());
    }

    [Fact]
    public void ButtonsComeFromTheSaveWithBestTimesAndLocksAndAnOpenStageStartsTheBattle()
    {
        var g = ToStageSelect(Game.NewSave(d => d.stageTime = new List<float> { 75, 0, 0, 0 }));
        var icons = Icons();
        // Icons come as stages 1 to 4 plus one with index 0, and at level 1 only stage 1 is open.
        Assert.Equal(new[] { 1, 2, 3, 4, 0 }, icons.Select(i => i.stageIndex));
        Assert.Equal(new[] { false, true, true, true, true }, icons.Select(i => i.locked));
        Assert.True(icons[1].transform.GetChild(0).gameObject.activeSelf);
        Assert.False(icons[1].timer.activeSelf);
        // A best time of 75 seconds is drawn by four digit sprites as 0115, that is 01:15.
        Assert.Equal("0115", string.Concat(icons[0].timer.GetComponentsInChildrenNames()));

        // Tapping a locked spot leaves stage 0 in the save; tapping the open icon saves stage 1
        // and loads the battle.
        g.Run("tap 4 0", "wait 1.2");
        Assert.Equal(0, g.Save.stage);
        g.Run("tap stageIcon", "wait 1.2");
        Assert.Equal(1, g.Save.stage);
        Assert.EndsWith("scene match3", g.Output.ToString().Trim());
    }

    /// <summary>
    /// Stages open at levels 30, 50 and 65, the same values as maxMobCountStartLvl in NewSave.
    /// </summary>
    [Theory]
    [InlineData(29, 1)]
    [InlineData(30, 2)]
    [InlineData(50, 3)]
    [InlineData(65, 4)]
    public void StagesOpenByLevel(int level, int open)
    {
        ToStageSelect(Game.NewSave(d => d.userLvl = level));
        Assert.Equal(open, Icons().Count(i => !i.locked));
    }

    [Fact]
    public void SwipeScrollsWithinTheEndsAndEscapeGoesBack()
    {
        var g = ToStageSelect(Game.NewSave());
        var cam = GameObject.Find("Main Camera");
        // A -300 swipe moves the camera to x 2.5 and shows both arrows. A 600 swipe back stops
        // near the left end at 0 and hides backArrow.
        g.Run("swipe -300 0");
        Assert.Equal(2.5f, cam.transform.position.x, 1);
        Assert.True(GameObject.Find("backArrow") != null && GameObject.Find("forwardArrow") != null);
        g.Run("swipe 600 0", "wait 1");
        Assert.InRange(cam.transform.position.x, -0.11f, 0.01f);
        Assert.True(GameObject.Find("backArrow") == null);
        g.Run("key Escape", "wait 1");
        Assert.EndsWith("scene start", g.Output.ToString().Trim());
    }

    [Fact]
    public void WithoutASaveTheWoopsPopupLeadsBackToTheTitle()
    {
        var g = new Game(scene: "stageSelect").Run("wait 1");
        Assert.True(GameObject.Find("woops") != null);
        g.Run("tap woops", "wait 1");
        Assert.EndsWith("scene start", g.Output.ToString().Trim());
    }
}

static class Digits
{
    /// <summary>
    /// Sprite names of each direct child in child order, used to read a number drawn as digit
    /// sprites.
    /// </summary>
    public static IEnumerable<string> GetComponentsInChildrenNames(this GameObject g) =>
        Enumerable.Range(0, g.transform.childCount).Select(i => g.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite.name);
}
