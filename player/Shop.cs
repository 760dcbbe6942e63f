/*
 * Builds the shop scene. mainShopScript goes on the main camera and receives as fields the objects
 * it drives: the fade, the crystal counter, the buy-button template, the ad-watch display, the
 * pack canvas, the woops button, the sounds, the music and the list camera. Each pack button calls
 * PurchaseManager directly, and the plus button holds the hidden canvas. inventoryCameraScript on
 * the list camera points back at the camera that carries the shop script.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void ShopScene()
    {
        var cam = MainCamera();
        var shop = cam.gameObject.Add<mainShopScript>();
        var fade = Fade();
        var music = Obj("music");
        var crys = Counter("crystals", -1.5f, 4.3f);

        // Prefab takes the button and the yes dialog under it out of the scene, so buyIcon is a
        // template for copies. The UI layer and the scripts set on it here carry into each copy.
        var buy = Engine.Prefab(Obj("buyButton")).Box(1.2f, 0.8f);
        buy.Renderer();
        buy.Add<buyButton>();
        var yes = Obj("yes", 0, 0, buy.transform, -1).Box(1.2f, 0.8f).Off();
        buy.layer = yes.layer = LayerMask.NameToLayer("UI");
        yes.Renderer();
        yes.Add<yesNoDialog>();

        var ad = Obj("adwatch", 1.5f, 4.3f).Box(1, 0.6f);
        var adc = ad.Add<ADwatchControls>();
        ad.Add<Image>();
        adc.numbers = Sprites("watches", 4);
        adc.col = Color.gray;
        adc.crys = Obj("adCrystal", 1.2f, 4.3f, ad.transform); adc.crys.Add<Image>();
        adc.number = Obj("adNumber", 1.5f, 4.3f, ad.transform); adc.number.Add<Image>();
        adc.icon = Obj("adIcon", 1.8f, 4.3f, ad.transform); adc.icon.Add<Image>();

        var canv = Obj("canv", 0, 0, null, -3).Off();
        var pm = Obj("PurchaseManager").Add<PurchaseManager>();
        for (int i = 0; i < 3; i++)
        {
            // id is copied inside the loop because every iteration shares one i. A click handler
            // reading consumables[i] would run after the loop has ended, with i at 3, past the end
            // of the array.
            string id = PurchaseManager.consumables[i];
            var pack = Obj("pack" + i, 0, 1.5f - i * 1.5f, canv.transform, -3).Box(2, 1);
            pack.Renderer();
            pack.Add<Button>().onClick = () => pm.BuyConsumable(id);
        }
        var plus = Obj("plus", -0.5f, 4.3f).Box(0.6f, 0.6f);
        plus.Renderer();
        plus.Add<plusScript>().canv = canv;

        var woopsButton = Obj("woopsButton", 0, 0, null, -2).Off();
        woopsButton.Renderer();

        var invCam = ListCamera(cam);
        var up = Obj("upArrow", 0, 3.6f, invCam.transform); up.Renderer();
        var down = Obj("downArrow", 0, -4.6f, invCam.transform); down.Renderer();
        var ics = invCam.Add<inventoryCameraScript>();
        ics.mainscript = cam.gameObject; ics.upArrow = up; ics.downArrow = down;
        ics.startTrashold = 3.5f; ics.endTrashold = 3;

        shop.allItems = Items();
        shop.fade = fade; shop.woops = Woops(fade); shop.crystals = crys.gameObject; shop.buyIcon = buy;
        shop.adwatches = ad; shop.canv = canv; shop.woopsButton = woopsButton;
        shop.fadein = fadein; shop.fadeout = fadeout;
        shop.buy = Sound("buy"); shop.close = Sound("close"); shop.crystalSound = Sound("crystal");
        shop.auso = cam.gameObject.Audio(); shop.mus = music.Audio();
        shop.invCam = invCam.transform;
    }
}
