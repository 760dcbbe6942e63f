/*
 * Checks the shop scene: item buttons and their prices, buying with crystals, rewarded ads limited
 * to three a day, and crystal packs bought through the in-app store. Shop starts the scene with a
 * given crystal count and watched-ad count. Results are read from the camera's mainShopScript,
 * then from the save after leaving.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    static Game Shop(int crystals, int watched = 0) =>
        new Game(Game.NewSave(d => { d.userCrystals = crystals; d.todayWatchedADs = watched; }), scene: "shop").Run("wait 1");

    static mainShopScript Main => Game.Find<mainShopScript>("Main Camera");

    [Fact]
    public void TitleShopButtonOpensTheShop()
    {
        var g = new Game().Run("wait 1", "tap shopButton", "wait 1.2");
        Assert.EndsWith("scene shop", g.Output.ToString().Trim());
    }

    [Fact]
    public void BuyingAnItemTakesItsPriceAndOwnsItAndTooDearItemsAreOff()
    {
        var g = Shop(12);
        var buttons = Engine.Live().Where(o => o.name == "buyButton(Clone)").Select(o => o.GetComponent<buyButton>()).ToList();
        // Buttons follow Scenes.ItemList order, and each is enabled only when its price is within
        // the 12 crystals.
        Assert.Equal(Scenes.ItemList.Select(i => i.cost), buttons.Select(b => b.itemPrice));
        Assert.All(buttons, b => Assert.Equal(b.itemPrice <= 12, b.GetComponent<BoxCollider2D>().enabled));
        Assert.Equal(Color.gray, buttons[4].GetComponent<SpriteRenderer>().color);
        // The button at (1.7, -0.7) is tapped three times. The first tap alone spends nothing, and
        // after two more 4 of 12 remain. So the item costs 8, is owned as item 3, and its button
        // turns off.
        g.Run("tap 1.7 -0.7", "wait 0.1");
        Assert.Equal(12, Main.userCrystals);
        g.Run("tap 1.7 -0.7", "wait 0.1", "tap 1.7 -0.7", "wait 0.1");
        Assert.Equal(4, Main.userCrystals);
        Assert.False(buttons[0].GetComponent<BoxCollider2D>().enabled);
        g.Run("key Escape", "wait 1");
        Assert.EndsWith("scene start", g.Output.ToString().Trim());
        Assert.Equal(4, g.Save.userCrystals);
        Assert.Equal(new List<int> { 3 }, g.Save.inventoryItems);
    }

    [Fact]
    public void RewardedAdGivesACrystalThreeTimesADayAndOtherResultsShowWoops()
    {
        var g = Shop(0);
        // Four finished ads are sent but only three pay. The watch counter then shows watches0
        // with a gray icon.
        for (int i = 0; i < 4; i++) g.Run("send \"Main Camera\" watchADforCrystals", "wait 0.1");
        Assert.Equal(3, Main.userCrystals);
        Assert.Equal(("watches0", Color.gray), (GameObject.Find("adwatch").GetComponent<UnityEngine.UI.Image>().sprite.name,
            GameObject.Find("adIcon").GetComponent<UnityEngine.UI.Image>().color));
        g.Run("pause");
        // After pause the save holds 3 crystals and 3 watches.
        Assert.Equal((3, 3), (g.Save.userCrystals, g.Save.todayWatchedADs));

        Shop(0);
        // A skipped ad pays nothing and shows the woops button. The result is reset in finally so
        // later commands see Finished again.
        Advertisement.result = ShowResult.Skipped;
        try { Player.Command("send \"Main Camera\" watchADforCrystals"); }
        finally { Advertisement.result = ShowResult.Finished; }
        Assert.True(GameObject.Find("woopsButton") != null);
        Assert.Equal(0, Main.userCrystals);
    }

    [Fact]
    public void CrystalPacksGoThroughTheStoreWhichAnswersUnpaid()
    {
        var g = Shop(1).Run("tap plus");
        Assert.True(GameObject.Find("canv") != null);
        g.Run("send pack1 Press", "wait 0.1");
        // The store declines the pack purchase and no crystals are added. Delivering each
        // consumable afterwards adds its pack: 1 + 5 + 12 + 35 = 53.
        Assert.Contains("purchase failed: PaymentDeclined", g.Output.ToString());
        Assert.Equal(1, Main.userCrystals);
        foreach (var id in PurchaseManager.consumables) StoreStandIn.Deliver(id);
        Player.Wait(0.1f);
        Assert.Equal(1 + 5 + 12 + 35, Main.userCrystals);
        // The first Escape closes only the pack canvas; the second leaves the shop and saves.
        g.Run("key Escape");
        Assert.True(GameObject.Find("canv") == null);
        g.Run("key Escape", "wait 1");
        Assert.Equal(53, g.Save.userCrystals);
    }

    [Fact]
    public void SwipeScrollsTheItemListWithinItsEndsAndATapBuysTheRowShownThere()
    {
        var g = Shop(10).Run("swipe 0 300");
        var cam = GameObject.Find("invCamera").transform;
        Assert.True(cam.position.y < -1);
        // After scrolling, two taps at (1.7, 1.8) buy the row shown there for 8 crystals.
        g.Run("tap 1.7 1.8", "wait 0.1", "tap 1.7 1.8", "wait 0.1");
        Assert.Equal(10 - 8, Main.userCrystals);
        // An oversized swipe back must stop the camera at the top end, near y 0.
        g.Run("swipe 0 -3000", "wait 1");
        Assert.InRange(cam.position.y, -0.05f, 0.05f);
    }
}
