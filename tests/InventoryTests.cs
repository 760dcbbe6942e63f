/*
 * Checks the inventory scene through drags, taps and Escape. Stats are read from the camera's
 * mainInventoryScript, and wearedItems and inventoryItems from the save once Escape has left the
 * scene. Inventory starts the scene at a given level holding the given item ids. Most tests
 * compare the base stats with those after wearing, swapping or removing an item.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class InventoryTests
{
    static Game Inventory(int level, params int[] items) =>
        new Game(Game.NewSave(d => { d.userLvl = level; d.inventoryItems = items.ToList(); }), scene: "inventory").Run("wait 1");

    /// <summary>
    /// Stats as (power, hp, shield). At level 5 with nothing worn they read (5, 50, 25), and at
    /// level 1 they read (1, 10, 5).
    /// </summary>
    static (int, int, int) Stats()
    {
        var m = Game.Find<mainInventoryScript>("Main Camera");
        return (m.power, m.hp, m.shield);
    }

    [Fact]
    public void StageSelectInventoryButtonOpensTheInventory()
    {
        var g = new Game(Game.NewSave(), scene: "stageSelect").Run("wait 1", "tap inventoryButton", "wait 1");
        Assert.EndsWith("scene inventory", g.Output.ToString().Trim());
    }

    [Fact]
    public void EquipSwapAndUnequipChangeStatsAndAreSavedOnLeaving()
    {
        var g = Inventory(5, 1, 2, 3);
        Assert.Equal((5, 50, 25), Stats());
        Assert.Equal("5", GameObject.Find("power").transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        // Wearing item 1 adds 2 power, and ironMail moves up into the freed first row at y 0.3.
        g.Run("drag woodenSword(Clone) weared1Slot", "wait 0.2");
        Assert.Equal((7, 50, 25), Stats());
        Assert.Equal(0.3f, GameObject.Find("ironMail(Clone)").transform.position.y, 3);
        // Dropping item 2 onto the worn sword swaps them, raising hp to 250 and shield to 125. The
        // second slot stays locked at level 5.
        g.Run("drag ironMail(Clone) woodenSword(Clone)", "wait 0.2");
        Assert.Equal((5, 250, 125), Stats());
        Assert.True(GameObject.Find("lock") != null);
        g.Run("drag ironMail(Clone) itemField", "wait 0.2");
        Assert.Equal((5, 50, 25), Stats());
        // Ends with item 3 in slot 1 and slot 2 empty, so items 1 and 2 are back in the inventory;
        // their order is not checked.
        g.Run("drag tornyShield(Clone) weared1Slot", "wait 0.2", "key Escape", "wait 1");
        Assert.EndsWith("scene stageSelect", g.Output.ToString().Trim());
        Assert.Equal(new[] { 3, 0 }, g.Save.wearedItems);
        Assert.Equal(new List<int> { 1, 2 }, g.Save.inventoryItems.OrderBy(i => i).ToList());
    }

    [Fact]
    public void BloodyKnifeGivesBackOnlyThePowerItTook()
    {
        // Wearing then dropping bloodyKnife into the list must leave exactly the level 1 base
        // stats (1, 10, 5).
        var g = Inventory(1, 14).Run("drag bloodyKnife(Clone) weared1Slot", "wait 0.2", "drag bloodyKnife(Clone) -1.5 -4.8", "wait 0.2");
        Assert.Equal((1, 10, 5), Stats());
    }

    [Fact]
    public void TrashThrowsAwayOnConfirmAndReturnsTheItemOtherwise()
    {
        var g = Inventory(5, 1, 2);
        g.Run("drag woodenSword(Clone) trash", "wait 0.1");
        Assert.True(GameObject.Find("trashDialog") != null);
        // Tapping away from the dialog cancels it, and the sword returns to the first row.
        g.Run("tap 2 3", "wait 0.5");
        Assert.Equal(0.3f, GameObject.Find("woodenSword(Clone)").transform.position.y, 3);
        g.Run("drag woodenSword(Clone) trash", "wait 0.1", "tap trashDialog", "wait 0.5");
        Assert.True(GameObject.Find("woodenSword(Clone)") == null);
        Assert.Equal(0.3f, GameObject.Find("ironMail(Clone)").transform.position.y, 3);
        g.Run("key Escape", "wait 1");
        Assert.Equal(new List<int> { 2 }, g.Save.inventoryItems);
    }

    [Fact]
    public void AfterAScrollDropsLandOnWhatTheScreenShows()
    {
        // Two upward swipes scroll the list camera below -1.5, and the drops afterwards must hit
        // the items as drawn. Trashing item 2 and dropping tornyShield onto healthPotion turn 1,
        // 2, 3, 4, ... into 1, 4, 3, 5, ...
        var g = Inventory(5, 1, 2, 3, 4, 5, 6, 7, 8, 9).Run("swipe 0 200", "wait 0.2", "swipe 0 200", "wait 0.2");
        Assert.True(GameObject.Find("invCamera").transform.position.y < -1.5f);
        g.Run("drag ironMail(Clone) trash", "wait 0.1", "tap trashDialog", "wait 0.5");
        Assert.True(GameObject.Find("ironMail(Clone)") == null);
        g.Run("drag tornyShield(Clone) healthPotion(Clone)", "wait 0.2", "key Escape", "wait 1");
        Assert.Equal(new List<int> { 1, 4, 3, 5, 6, 7, 8, 9 }, g.Save.inventoryItems);
    }

    [Theory]
    [InlineData(29, 0)]
    [InlineData(30, 1)]
    public void SecondSlotOpensAtLevelThirty(int level, int worn)
    {
        var g = Inventory(level, 1);
        // The lock shows only below level 30. At 29 the drag to slot 2 is refused and 0 is saved;
        // at 30 item 1 is saved there.
        Assert.Equal(worn == 0, GameObject.Find("lock") != null);
        g.Run("drag woodenSword(Clone) weared2Slot", "wait 0.2", "key Escape", "wait 1");
        Assert.Equal(new[] { 0, worn }, g.Save.wearedItems);
    }

    [Fact]
    public void EachItemAddsItsOwnStatsWhenWorn()
    {
        var expected = new Dictionary<int, (int, int, int)>
        {
            // Expected stats at level 5 with that item id worn. Ids not listed leave the base (5,
            // 50, 25).
            [1] = (7, 50, 25), [2] = (5, 250, 125), [3] = (5, 50, 125), [5] = (15, 50, 25), [7] = (5, 50, 75), [9] = (25, 50, 25),
            [11] = (5, 550, 25), [12] = (55, 50, 25), [14] = (1, 50, 25), [15] = (5, 150, 25),
        };
        for (int i = 1; i <= 19; i++)
        {
            var g = Inventory(5, i);
            // Item id i names entry i - 1 of Scenes.ItemList, and each run uses a fresh game so
            // stats never add up.
            g.Run($"drag {Scenes.ItemList[i - 1].name}(Clone) weared1Slot", "wait 0.2");
            Assert.Equal(expected.TryGetValue(i, out var e) ? e : (5, 50, 25), Stats());
        }
    }
}
