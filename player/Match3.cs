/*
 * Builds the match-3 scene in two areas: a battle around a knight seen by a level camera that
 * follows it, and below it, centred on y -18, a board, timer, experience bar and death dialog seen
 * by the main camera. Points, HitEffect and Mob make prefabs; one status bar, points, hit and
 * crystal prefab are created once and shared by the knight and all eight mob prefabs.
 * LevelGenerate on the level object receives every piece in the final block.
 */
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Digits a points indicator shows: icon, arrow, then five digits.</summary>
    static GameObject Points()
    {
        var g = Engine.Prefab(Obj("points"));
        var p = g.Add<points>();
        p.shield = Sprite("shieldIcon"); p.heart = Sprite("heart"); p.pow = Sprite("power"); p.bottle = Sprite("bottle");
        p.arrow = Sprite("arrow"); p.numbers = digits;
        // Positive values show white and negative ones gray, for all four stat kinds.
        p.shieldPositive = p.heartPositive = p.bottlePositive = p.powerPositive = Color.white;
        p.shieldNegative = p.heartNegative = p.bottleNegative = p.powerNegative = Color.gray;
        Obj("icon", 0, 0, g.transform).Renderer();
        Obj("arrow", 0.3f, 0, g.transform).Renderer();
        // Digit i sits at local x i * 0.3, so the five digits reach 1.2; the icon is at x 0 and
        // the arrow at 0.3.
        Digits(g, 5);
        return g;
    }

    static GameObject HitEffect()
    {
        var g = Engine.Prefab(Obj("hitEffect"));
        g.Renderer(); g.Audio();
        var h = g.Add<hitEffect>();
        // The effect lives 0.3 seconds and carries its own hit sound.
        h.lifetime = 0.3f; h.hitSound = Sound("hit");
        return g;
    }

    /// <summary>A monster prefab: a body on the layer mobs, tagged mob, child 1 its weapon (or bow).</summary>
    static GameObject Mob(string name, bool ranged, GameObject bar, GameObject pts, GameObject hit, GameObject cryst)
    {
        var g = Engine.Prefab(Obj(name));
        g.tag = "mob";
        g.layer = LayerMask.NameToLayer("mobs");
        // A rectangle 0.8 wide and 1.2 tall, centred on the mob's origin.
        g.Add<PolygonCollider2D>().points = new[] { new Vector2(-0.4f, -0.6f), new Vector2(0.4f, -0.6f), new Vector2(0.4f, 0.6f), new Vector2(-0.4f, 0.6f) };
        g.Add<Rigidbody2D>();
        g.Renderer(); g.Audio();
        // Melee attacks list the weapon child in the clip's shows; ranged ones list none, since
        // they have no weapon child.
        var atk = Clip("atack", 0.6f, false, ranged ? new string[0] : new[] { "weapon" });
        // Controller clip order is move, atack, die; the die clip does not loop.
        g.Anim(Ctrl(name, Clip("move"), atk, Clip("die", 0.5f, false)));
        RuntimeAnimatorController bullet = null;
        if (ranged)
        {
            // A 0.3 by 0.2 trigger that moves at speed 5 under bulletController, kinematic and
            // with zero gravity.
            var spot = Obj("fireSpot", 0.6f, 0.2f, g.transform).Box(0.3f, 0.2f, true);
            spot.tag = "weap";
            spot.layer = LayerMask.NameToLayer("weaps");
            spot.Renderer();
            spot.Anim(Ctrl("fireSpot", Clip("still")));
            var rb = spot.Add<Rigidbody2D>();
            rb.isKinematic = true; rb.gravityScale = 0;
            spot.Add<bulletController>().moveSpeed = 5;
            // Children are created in order, so index 1 is the bow here and the weapon in the
            // melee branch, as the summary says.
            Obj("bow", 0.4f, 0, g.transform).Renderer();
            // Only ranged mobs get a bullet controller; it stays null for melee and goes to
            // bulletAnimator below.
            bullet = Ctrl("bullet", Clip("fly"));
        }
        else
        {
            Obj("body", 0, 0, g.transform).Renderer();
            // The weapon is an inactive trigger box, tagged weap and on the weaps layer like the
            // fire spot.
            var w = Obj("weapon", 0.6f, 0, g.transform).Box(0.5f, 0.4f, true).Off();
            w.tag = "weap";
            w.layer = LayerMask.NameToLayer("weaps");
        }
        if (ranged)
        {
            var m = g.Add<rangeMobController>();
            // Only the ranged controller gets knightDistance; both use speed 2, atkMultiplier 0.3
            // and defMultiplier 2.
            m.runningSpeed = 2; m.atkMultiplier = 0.3f; m.defMultiplier = 2; m.knightDistance = 3;
            m.statusBar = bar; m.points = pts; m.hitEffect = hit; m.cryst = cryst; m.bulletAnimator = bullet;
            // Ranged mobs play shot on attack, melee ones swing; die and crystal sounds are
            // shared.
            m.atkSound = Sound("shot"); m.dieSound = Sound("die"); m.crystalSound = Sound("crystal"); m.atkAnim = atk;
        }
        else
        {
            var m = g.Add<meleeMobController>();
            m.runningSpeed = 2; m.atkMultiplier = 0.3f; m.defMultiplier = 2;
            m.statusBar = bar; m.points = pts; m.hitEffect = hit; m.cryst = cryst;
            m.atkSound = Sound("swing"); m.dieSound = Sound("die"); m.crystalSound = Sound("crystal"); m.atkAnim = atk;
        }
        return g;
    }

    static void Match3Scene()
    {
        var level = Obj("level");
        var lg = level.Add<LevelGenerate>();
        level.Audio();
        var knight = Obj("knight", 0, 1.2f);
        var kc = knight.Add<knightController>();
        var bar = StatusBar();
        var pts = Points();
        var hit = HitEffect();
        var cryst = Engine.Prefab(Obj("crystal"));
        cryst.Renderer();
        var cc = cryst.Add<crystalController>();
        // Crystals drift by (0, 0.05) and live one second.
        cc.distance = new Vector2(0, 0.05f); cc.lifetime = 1;

        // the battle, seen by the level camera
        knight.layer = LayerMask.NameToLayer("level");
        // A 0.8 by 1.4 rectangle centred on the knight.
        knight.Add<PolygonCollider2D>().points = new[] { new Vector2(-0.4f, -0.7f), new Vector2(0.4f, -0.7f), new Vector2(0.4f, 0.7f), new Vector2(-0.4f, 0.7f) };
        knight.Add<Rigidbody2D>();
        knight.Renderer(); knight.Audio();
        var atk = Clip("atack", 0.5f, false, "sword");
        // Clip order is run, atack, special, freeze, die; freeze lasts 10 seconds and loops, the
        // others here except run do not.
        knight.Anim(Ctrl("knight", Clip("run"), atk, Clip("special", 1, false, "sword"), Clip("freeze", 10), Clip("die", 1, false)));
        for (int i = 0; i < 7; i++) Obj("part" + i, 0, 1.2f, knight.transform).Renderer();
        // An inactive trigger on weaps; Obj sets world positions, so it sits 0.7 left of the
        // knight at (0, 1.2).
        var sword = Obj("sword", -0.7f, 1.2f, knight.transform).Box(0.8f, 0.4f, true).Off();
        sword.layer = LayerMask.NameToLayer("weaps");
        Emote(knight.transform, 0.6f, 2.3f);
        Obj("shield", 0, 1.2f, knight.transform).Renderer();
        // The attack range is a trigger 0.8 left of the knight, on the knight's own layer level.
        var range = Obj("atkRange", -0.8f, 1.2f, knight.transform).Box(0.6f, 1, true);
        range.layer = knight.layer;
        range.Add<atkChecker>().knt = knight;
        kc.runningSpeed = 2; kc.shieldSprite = Sprite("shield"); kc.StatusBar = bar; kc.knightPoints = pts; kc.hitEffect = hit;
        // All growth multipliers are 1, leaving values unscaled.
        kc.atkAnim = atk; kc.defUpMultiplier = kc.spUpMultiplier = kc.expUpMultiplier = kc.expDownMultiplier = kc.hpUpMultiplier = 1;
        kc.crystalDropChance = 0.5f;
        kc.atackSound = Sound("atack"); kc.lvUpSound = Sound("lvlup"); kc.specialSound = Sound("special"); kc.dieSound = Sound("dead");

        var levelCam = Obj("level Camera", -1, 3, null, -10);
        // Depth -1 makes this camera draw before any camera of greater depth.
        levelCam.Add<Camera>().depth = -1;
        var kcam = levelCam.Add<knightCamera>();
        // knightCamera follows the knight with an offset of (-1, 3).
        kcam.Target = knight.transform; kcam.offset = new Vector3(-1, 3, 0);

        var screen1 = Engine.Prefab(Obj("screen1"));
        // The second screen prefab starts 24 units left of the first.
        var screen2 = Engine.Prefab(Obj("screen2", -24));
        var rainDrop = Engine.Prefab(Obj("rainDrop"));
        rainDrop.Renderer();
        var backgrounds = Enumerable.Range(1, 4).Select(s => { var b = Engine.Prefab(Obj("background" + s)); b.Renderer(); return b; }).ToArray();
        // backgrounds[3] is background4, since the range runs 1 to 4.
        var rain = Obj("rain", 0, 0, backgrounds[3].transform);
        var pr = rain.Add<pirateshipRain>();
        // Rain drops spawn every 0.5 in the rectangle the start and end vectors give.
        pr.rainDrop = rainDrop; pr.time = 0.5f; pr.startRect = new Vector2(-6, 6); pr.endRect = new Vector2(6, 8);
        var grounds = Enumerable.Range(1, 4).Select(s => { var g = Engine.Prefab(Obj("ground" + s)).Box(1.6f, 1); g.Renderer(); return g; }).ToArray();
        var scenery = Enumerable.Range(1, 4).Select(s => new LevelGenerate.gameobjArray
        {
            gameObjArray = new[] { "tree", "stone" }.Select(n => { var o = Engine.Prefab(Obj(n + s)); o.Renderer(); return o; }).ToArray()
        }).ToArray();
        // Stage s gets warrior s (melee) and archer s (ranged), eight mob prefabs in all sharing
        // the same bar, points, hit and crystal.
        var mobs = Enumerable.Range(1, 4).Select(s => new LevelGenerate.gameobjArray
        {
            gameObjArray = new[] { Mob("warrior" + s, false, bar, pts, hit, cryst), Mob("archer" + s, true, bar, pts, hit, cryst) }
        }).ToArray();
        // A child of the level camera at z 20, behind the battle.
        var backgroundImage = Obj("backgroundImage", 0, 3, levelCam.transform, 20);
        backgroundImage.Renderer();
        var fadeLevel = Obj("fadeLevel", 0, 3, null, -5);
        // fadeLevel starts with the fadeout controller.
        fadeLevel.Renderer(); fadeLevel.Anim(fadeout);

        // the board and its clock, seen by the main camera
        var cam = MainCamera("Main Camera", 0, -18);
        // Orthographic size 8 shows 16 units in height, so the camera at y -18 sees y -26 to -10,
        // which covers the timer, bar, desk and dialog.
        cam.orthographicSize = 8;
        var fadeDesk = Fade("fadeDesk", 0, -18);
        var timer = Obj("timer", 0, -11).Box(2, 1);
        var ts = timer.Add<timerScript>();
        var clock = Digits(timer, 4, 0.4f);
        // Four digits spaced 0.4: the first two show minutes, the last two seconds.
        ts.minutes = new[] { clock[0], clock[1] }; ts.seconds = new[] { clock[2], clock[3] };
        // Renderer returns the SpriteRenderer, so Dots and pauseButton hold renderers, not
        // objects.
        ts.Dots = Obj("dots", 0.6f, -11, timer.transform).Renderer();
        ts.pauseButton = Obj("pauseButton", -1, -11, timer.transform).Renderer();
        ts.numbers = digits; ts.dots = Sprite("dots");
        ts.backButton = Obj("backbutton", 2.5f, -11).Box(1, 1).Off();
        ts.backButton.Renderer();

        var desk = Obj("desk", 0, -21);
        desk.Audio();
        // UI is index 5 in the table Player.Start fills, so both layer masks below are 1 << 5 =
        // 32.
        var tileLayer = LayerMask.NameToLayer("UI");
        var frame = Engine.Prefab(Obj("selectionFrame"));
        frame.Renderer();
        var tile = Engine.Prefab(Obj("tile")).Box();
        tile.layer = tileLayer;
        tile.Renderer();
        // The tile controller has six clips; tileTypes lists five of them, and bomb appears only
        // here and as a sound.
        tile.Anim(Ctrl("tile", new[] { "coin", "hp", "sp", "def", "fail", "bomb" }.Select(n => Clip(n)).ToArray()));
        var tc = tile.Add<tileController>();
        tc.layerMask = 1 << tileLayer; tc.SelectionFrame = frame;
        var dc = desk.Add<deskController>();
        // The board is 8 by 8 tiles.
        dc.layerMask = 1 << tileLayer; dc.tile = tile; dc.xSize = dc.ySize = 8;
        dc.tileTypes = new System.Collections.Generic.List<string> { "coin", "hp", "sp", "def", "fail" };
        dc.coin = Sound("coin"); dc.hp = Sound("hp"); dc.sp = Sound("sp"); dc.def = Sound("def"); dc.fail = Sound("fail"); dc.bomb = Sound("bomb");

        var expBar = Obj("expBar", 0, -12);
        Obj("bar", 0, -12, expBar.transform).Renderer();
        Obj("icon", -2, -12, expBar.transform).Renderer();
        var eb = expBar.Add<expBarController>();
        Digits(expBar, 3);
        // The bar gets 100 sprites, exp0 to exp99, and three digits.
        eb.bar = Sprites("exp", 100); eb.numbers = digits;

        // the death dialog: revive, give up, and its woops popup
        var dialog = Engine.Prefab(Obj("deathDialog", 0, -18, null, -3));
        dialog.Renderer();
        var woops = Obj("woops", 0, -18, dialog.transform, -4).Off();
        woops.Renderer();
        Obj("woopsText", 0, -18, woops.transform, -4).Box(4, 3).Add<woopsScript>();
        var revive = Obj("revive", -1.5f, -18, dialog.transform, -3).Box(2, 1);
        revive.Renderer();
        // Revive and give up share the same woops object.
        revive.Add<resu>().woops = woops;
        var giveUp = Obj("giveUp", 1.5f, -18, dialog.transform, -3).Box(2, 1);
        giveUp.Renderer();
        giveUp.Add<gameoverScript>().woops = woops;
        kc.DeathDialog = dialog;

        lg.knight = knight; lg.screen1 = screen1; lg.screen2 = screen2; lg.backgroundImage = backgroundImage; lg.timer = timer;
        lg.fadeLevel = fadeLevel; lg.fadeDesk = fadeDesk; lg.desk = desk; lg.backGround = backgrounds; lg.ground = grounds;
        // Items runs again here, building a second set of the 19 item prefabs for this scene.
        lg.allItems = Items().ToArray(); lg.obj = scenery; lg.mobs = mobs; lg.backGroundImage = Sprites("stageImage", 4);
        // Each stage track is a 60-second clip, music1 to music4.
        lg.fadein = fadein; lg.fadeout = fadeout; lg.levelMusic = Enumerable.Range(1, 4).Select(s => Sound("music" + s, 60)).ToArray();
        lg.expTestMultiplier = 1; lg.aspdLvl = 10;
    }
}
