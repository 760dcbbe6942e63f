/*
 * Builds the inventory scene in code and wires it into one mainInventoryScript on the main camera.
 * It creates a hidden properties panel with three six-digit readouts, two equip slots, a bag
 * field, a trash can with a hidden confirm dialog and a knight figure with nine part children.
 * ListCamera then moves the UI and Dialogs layers onto a second camera that carries the scroll
 * arrows. The closing block hands the built objects, a fresh set of item prefabs from Items and
 * the named sounds to the inventory script's fields.
 */
using UnityEngine;

public static partial class Scenes
{
    static void InventoryScene()
    {
        var cam = MainCamera();
        var inv = cam.gameObject.Add<mainInventoryScript>();
        var fade = Fade();
        var music = Obj("music");

        var props = Obj("props", 0.5f, 0.5f).Off();
        var prp = props.Add<propertiesScript>();
        prp.numbers = digits;
        // Each readout holds six digit renderers spaced 0.2 apart, so the last one sits 1.0 to the
        // right of its parent's origin.
        prp.powerNumbers = Digits(Obj("power", 0.5f, 0.5f, props.transform), 6, 0.2f);
        prp.hpNumbers = Digits(Obj("health", 0.5f, 0, props.transform), 6, 0.2f);
        prp.shieldNumbers = Digits(Obj("shield", 0.5f, -0.5f, props.transform), 6, 0.2f);

        var weared1 = Obj("weared1Slot", 1, 2.5f, null, 1).Box(0.8f, 0.8f);
        weared1.Renderer();
        var weared2 = Obj("weared2Slot", 2.2f, 2.5f, null, 1).Box(0.8f, 0.8f);
        weared2.Renderer();
        Obj("frame", 2.2f, 2.5f, weared2.transform).Renderer();
        // The lock starts inactive and sits at z 0.5 under the second slot, at the same spot as
        // its frame.
        Obj("lock", 2.2f, 2.5f, weared2.transform, 0.5f).Off().Renderer();
        var bag = Obj("itemField", -1.5f, -9, null, 1).Box(1.2f, 20);
        bag.Renderer();
        var trash = Obj("trash", 1.5f, -3.5f, null, 1).Box(1, 1);
        trash.Renderer();
        var dialog = Obj("trashDialog", 0.5f, -1.5f, trash.transform, -1).Box(3, 1.5f).Off();
        dialog.Renderer();
        // These three go on UI so that only the list camera draws them; ListCamera gives the main
        // camera the complement of that mask.
        bag.layer = trash.layer = dialog.layer = LayerMask.NameToLayer("UI");

        var knight = Obj("knight", 1.6f, 1);
        knight.Renderer();
        // All nine parts start at the knight's own position.
        for (int i = 0; i < 9; i++) Obj("part" + i, 1.6f, 1, knight.transform).Renderer();
        Obj("shield", 1.6f, 1, knight.transform).Off().Renderer();
        var emotion = Emote(null, 2.3f, 1.8f);

        var invCam = ListCamera(cam);
        var up = Obj("upArrow", -1.5f, 0.9f, invCam.transform); up.Renderer();
        var down = Obj("downArrow", -1.5f, -4.6f, invCam.transform); down.Renderer();
        var ics = invCam.Add<inventoryCameraScript>();
        // The list camera script gets the main camera's object, not the inventory script itself.
        ics.mainscript = cam.gameObject; ics.upArrow = up; ics.downArrow = down;
        ics.startTrashold = 0.8f; ics.endTrashold = 4;

        // This AudioSource on the camera is separate from the one on the music object passed as
        // eqAuso.
        cam.gameObject.Audio();
        inv.allItems = Items();
        inv.fade = fade; inv.woops = Woops(fade); inv.props = props;
        inv.weared1 = weared1; inv.weared2 = weared2; inv.trashDialog = dialog;
        inv.emotion = emotion; inv.invCam = invCam; inv.fadein = fadein; inv.fadeout = fadeout;
        inv.close = Sound("close"); inv.equip = Sound("equip"); inv.unequip = Sound("unequip");
        inv.switchEm = Sound("switch"); inv.trash = Sound("trash");
        inv.eqAuso = music.Audio();
    }
}
