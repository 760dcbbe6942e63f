/*
 * Plays from the title into stage 1 and checks the battle timer. After three seconds its digits
 * read 0003. Tapping it sets timeScale to 0, which freezes the clock and ignores tile taps, and
 * tapping again resumes. The back button only leaves after a minute. The save then takes the
 * knight's exp and level, the level's crystals, stage 1, and a stage time between 60 seconds and
 * the time shown.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TimerTests
{
    [Fact]
    public void TimerShowsMinutesAndSecondsPausesAndAfterAMinuteTheBackButtonSavesTheRun()
    {
        var g = new Game(Game.NewSave(d => { d.userLvl = 5; d.userCrystals = 2; d.wearedItems = new[] { 2, 0 }; d.stageTime = new System.Collections.Generic.List<float> { 0, 0, 0, 0 }; }))
            .Run("wait 1", "tap stageButton", "wait 2", "tap stageIcon", "wait 1.2", "wait 3");
        var timer = Game.Find<timerScript>("timer");
        string Clock() => string.Concat(timer.minutes.Concat(timer.seconds).Select(r => r.sprite.name));
        Assert.Equal("0003", Clock());

        g.Run("tap timer");
        Assert.Equal(0, Time.timeScale);
        var clock = Clock();
        g.Run("tap -3.5 -24.5", "wait 1");
        Assert.Null(Game.Find<deskController>("desk").currentTile);
        Assert.Equal(clock, Clock());
        g.Run("tap timer");
        Assert.Equal(1, Time.timeScale);

        // Sent before a minute has passed, backbutton keeps the battle scene.
        g.Run("send level backbutton", "wait 1");
        Assert.EndsWith("scene match3", g.Output.ToString().Trim());
        g.Run("wait 60");
        Assert.True(timer.backButton.activeSelf);
        var knight = Game.Find<knightController>("knight");
        // Snapshot taken before leaving, so the save can be compared with what the battle showed.
        var (exp, lvl, crystals, time) = (knight.exp, knight.lvl, Game.Find<LevelGenerate>("level").userCrystals, timer.min * 60 + timer.sec);
        g.Run("send level backbutton", "wait 1");
        Assert.EndsWith("scene stageSelect", g.Output.ToString().Trim());
        var s = g.Save;
        Assert.Equal((exp, lvl, crystals, 1), (s.userExp, s.userLvl, s.userCrystals, s.stage));
        Assert.InRange(s.stageTime[0], 60, time);
    }
}
