/*
 * Builds the stage-select scene. A main script on its own object gets the stage-button template,
 * the fade, the woops dialog, the music and the inventory button. cameraScript on the main camera
 * gets main and two arrows parented to the camera. The template's icon carries stageIconScript
 * with five stage sprites, a hidden lock and a timer made of four digits.
 */
using UnityEngine;

public static partial class Scenes
{
    static void StageSelectScene()
    {
        var cam = MainCamera();
        var fade = Fade();
        var music = Obj("music");
        music.Audio();

        var button = Engine.Prefab(Obj("stageButton"));
        button.Renderer();
        var icon = Obj("stageIcon", 0, 0, button.transform).Box(2, 2);
        icon.Renderer();
        var iconScript = icon.Add<stageIconScript>();
        iconScript.stageSprites = Sprites("stage", 5);
        Obj("lock", 0, 0, icon.transform).Off().Renderer();
        var time = Obj("time", -0.5f, -1.3f, icon.transform);
        var t = time.Add<time>();
        t.numbers = digits;
        var d = Digits(time, 4);
        // Of the four digit objects, the first two go to minutes and the last two go to seconds.
        t.minutes = new[] { d[0], d[1] };
        t.seconds = new[] { d[2], d[3] };
        iconScript.timer = time;

        var woops = Obj("woops", 0, 0, null, -2).Box(4, 3).Off();
        woops.Renderer();
        var sww = woops.Add<somethingWentWrong>();
        sww.fade = fade; sww.fadein = fadein;

        var inv = Obj("inventoryButton", 0, -3.5f).Box(1.5f, 1);
        inv.Renderer(); inv.Audio(); inv.Add<inventoryButton>();

        var main = Obj("main");
        main.Audio();
        var m = main.Add<main>();
        m.stageButton = button; m.fade = fade; m.woops = woops; m.music = music; m.invIcon = inv;
        m.fadein = fadein; m.fadeout = fadeout;

        var back = Obj("backArrow", -2.3f, 0, cam.transform);
        back.Renderer();
        var forward = Obj("forwardArrow", 2.3f, 0, cam.transform);
        forward.Renderer();
        var cs = cam.gameObject.Add<cameraScript>();
        cs.mainscript = main; cs.backArrow = back; cs.forwardArrow = forward;
    }
}
