/*
 * Registers five scene builders by name and holds the helpers they share. Obj creates an object at
 * a world position, optionally under a parent; the extension helpers add colliders, renderers,
 * audio and animators and return what the caller chains on next. Sprites, sounds, clips and
 * controllers are new in-memory objects carrying only names, lengths and flags. Digit sprites and
 * the two fade controllers are static fields built once and reused by every scene that asks for
 * them.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The scenes, built in code as plainly as the scripts allow: the names, tags, layers, children,
/// components and inspector values they look up, with blank sprites, sounds and clips.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        // The keys are the names Engine.Build takes; start is the default of Player.Start.
        Engine.Scenes["start"] = StartScene;
        Engine.Scenes["stageSelect"] = StageSelectScene;
        Engine.Scenes["shop"] = ShopScene;
        Engine.Scenes["inventory"] = InventoryScene;
        Engine.Scenes["match3"] = Match3Scene;
    }

    // ---------------------------------------------------------------- helpers

    static GameObject Obj(string name, float x = 0, float y = 0, Transform parent = null, float z = 0)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent);
        // Setting position after parenting makes x, y, z world coordinates: under a parent at (5,
        // 5), Obj at (1, 2) ends at world (1, 2), local (-4, -3).
        g.transform.position = new Vector3(x, y, z);
        return g;
    }

    /// <summary>
    /// Returns the object, not the collider, so calls chain.
    /// </summary>
    static GameObject Box(this GameObject g, float w = 1, float h = 1, bool trigger = false)
    {
        var c = g.AddComponent<BoxCollider2D>();
        c.size = new Vector2(w, h);
        c.isTrigger = trigger;
        return g;
    }

    static GameObject Off(this GameObject g) { g.SetActive(false); return g; }
    static T Add<T>(this GameObject g) where T : Component, new() => g.AddComponent<T>();
    /// <summary>
    /// A second call returns the existing renderer instead of adding another.
    /// </summary>
    static SpriteRenderer Renderer(this GameObject g) => g.GetComponent<SpriteRenderer>() ?? g.AddComponent<SpriteRenderer>();
    /// <summary>
    /// Each call adds a new AudioSource.
    /// </summary>
    static AudioSource Audio(this GameObject g, float volume = 1) { var a = g.AddComponent<AudioSource>(); a.volume = volume; return a; }
    static Sprite Sprite(string name) => new Sprite { name = name };
    static Sprite[] Sprites(string name, int n) => Enumerable.Range(0, n).Select(i => Sprite(name + i)).ToArray();
    static AudioClip Sound(string name, float length = 0.5f) => new AudioClip { name = name, length = length };
    static AnimationClip Clip(string name, float length = 1, bool loop = true, params string[] shows) =>
        new AnimationClip { name = name, length = length, isLooping = loop, shows = shows };
    static RuntimeAnimatorController Ctrl(string name, params AnimationClip[] clips) => new RuntimeAnimatorController { name = name, animationClips = clips };
    static Animator Anim(this GameObject g, RuntimeAnimatorController c) { var a = g.AddComponent<Animator>(); a.runtimeAnimatorController = c; return a; }
    /// <summary>
    /// Sprites named 0 to 9, so the index is the digit; all counters share this array.
    /// </summary>
    static Sprite[] digits = Enumerable.Range(0, 10).Select(i => Sprite("" + i)).ToArray();

    static Camera MainCamera(string name = "Main Camera", float x = 0, float y = 0)
    {
        // Cameras sit at z -10; the MainCamera tag is what Camera.main finds.
        var g = Obj(name, x, y, null, -10);
        g.tag = "MainCamera";
        return g.AddComponent<Camera>();
    }

    /// <summary>
    /// invCamera: it draws the scrolling list (the layers UI and Dialogs) above the main camera, which no longer
    /// sees them.
    /// </summary>
    static GameObject ListCamera(Camera main)
    {
        var g = Obj("invCamera", 0, 0, null, -10);
        var cam = g.Add<Camera>();
        cam.depth = 1;
        cam.cullingMask = 1 << LayerMask.NameToLayer("UI") | 1 << LayerMask.NameToLayer("Dialogs");
        // With UI 5 and Dialogs 13 the list mask is 32 + 8192 = 8224; the main camera gets every
        // other bit, and depth 1 draws the list above it.
        main.cullingMask = ~cam.cullingMask;
        return g;
    }

    static SpriteRenderer[] Digits(GameObject parent, int n, float dx = 0.3f)
    {
        return Enumerable.Range(0, n).Select(i =>
        {
            var d = Obj("digit" + i, 0, 0, parent.transform);
            // localPosition replaces the world position Obj set, so digit i sits i * dx right of
            // the parent: with dx 0.3, five digits at 0, 0.3, 0.6, 0.9, 1.2.
            d.transform.localPosition = new Vector3(i * dx, 0);
            return d.Renderer();
        }).ToArray();
    }

    /// <summary>A crystal counter: the crystals script and its five digits.</summary>
    static crystals Counter(string name, float x, float y, Transform parent = null)
    {
        var g = Obj(name, x, y, parent);
        var c = g.Add<crystals>();
        // Five digits, backed by the shared digit sprites.
        c.numbers = Digits(g, 5);
        c.numberSprites = digits;
        return c;
    }

    /// <summary>
    /// Both are half-second clips that do not loop, shared by every scene.
    /// </summary>
    static readonly RuntimeAnimatorController fadein = Ctrl("fadein", Clip("fadein", 0.5f, false));
    static readonly RuntimeAnimatorController fadeout = Ctrl("fadeout", Clip("fadeout", 0.5f, false));

    static GameObject Fade(string name = "fade", float x = 0, float y = 0)
    {
        // Fade objects sit at z -5 and start with the fadeout controller.
        var g = Obj(name, x, y, null, -5);
        g.Renderer();
        g.Anim(fadeout);
        return g;
    }

    /// <summary>A status bar prefab: armour, hp and sp children.</summary>
    static GameObject StatusBar()
    {
        var g = Engine.Prefab(Obj("statusBar"));
        g.Add<statusBar>();
        var arm = Obj("armor", 0, 0, g.transform); arm.Renderer(); arm.Add<statusBarArmor>().arm = Sprites("armor", 10);
        // Each bar row gets ten sprites; hp and sp sit 0.003 and 0.006 below armour.
        var hp = Obj("hp", 0, -0.003f, g.transform); hp.Renderer(); hp.Add<statusBarHP>().hp = Sprites("hp", 10);
        var sp = Obj("sp", 0, -0.006f, g.transform); sp.Renderer(); sp.Add<statusBarSP>().sp = Sprites("sp", 10);
        // Engine.Prefab is applied both to the bare object and to the finished bar.
        return Engine.Prefab(g);
    }

    /// <summary>An emotion bubble: the cloud and, as child 0, the face.</summary>
    static GameObject Emote(Transform parent, float x, float y)
    {
        var g = Obj("emote", x, y, parent);
        g.Renderer();
        g.Anim(Ctrl("cloud", Clip("none"), Clip("emote", 1, false)));
        g.Add<emote>();
        // The face is created first under the cloud, so it is child 0.
        var face = Obj("face", x, y, g.transform);
        face.Renderer();
        // Only none loops; the emotion clips play once for a second each.
        face.Anim(Ctrl("face", new[] { "none", "angry", "omg", "ho", "cry", "wah" }.Select(n => Clip(n, 1, n == "none")).ToArray()));
        return g;
    }

    // ---------------------------------------------------------------- start

    static void StartScene()
    {
        MainCamera();
        var fade = Fade();
        var bg = Obj("background", 0, 0, null, 10);
        var crys = Counter("crystals", -1.5f, 4.3f, bg.transform);

        var music = Obj("music", -2, 3.3f).Box(0.8f, 0.8f);
        music.Renderer(); music.Audio(0.8f); music.Add<musicButton>();
        Obj("note", -2, 3.3f, music.transform).Anim(Ctrl("note", Clip("idle"), Clip("ho", 0.5f, false), Clip("silence", 0.5f, false)));
        var sfx = Obj("sfx", 2, 3.3f).Box(0.8f, 0.8f);
        sfx.Renderer(); sfx.Audio(1); sfx.Add<sfxButton>().bubles = new[] { Sound("buble0"), Sound("buble1") };
        Obj("note", 2, 3.3f, sfx.transform).Anim(Ctrl("note", Clip("idle"), Clip("ho", 0.5f, false), Clip("silence", 0.5f, false)));

        // The calendar starts inactive at z -1 and holds the crystal counter and the sfx button.
        var cal = Obj("calendar", 0, 0.5f, null, -1).Box(4, 4).Off();
        cal.Renderer(); cal.Audio();
        var calScript = cal.Add<calendar>();
        calScript.crystals = crys.gameObject;
        calScript.sfx = sfx;

        var stage = Obj("stageButton", 0, 0.5f).Box(2, 1);
        stage.Renderer(); stage.Audio();
        var sb = stage.Add<stageButton>();
        // Both buttons share the sfx button, the fade and the fadeout controller.
        sb.sfx = sfx; sb.fade = fade; sb.fadeout = fadeout; sb.stageexist = true;
        var shop = Obj("shopButton", 0, -1).Box(2, 1);
        shop.Renderer(); shop.Audio();
        var sh = shop.Add<shopButton>();
        sh.sfx = sfx; sh.fade = fade; sh.fadeout = fadeout; sh.shopexist = true;

        var buble = Engine.Prefab(Obj("buble", 0, -5));
        buble.Renderer();
        var back = bg.Add<backgroundScript>();
        back.buble = buble; back.calendar = cal; back.music = music; back.sfx = sfx; back.fade = fade;
        // The background script gets the bubble prefab, and time 1.
        back.time = 1; back.fadein = fadein;

        // The ground is 40 wide and 1 tall, so its top is at y -4.0.
        Obj("ground", 0, -4.5f).Box(40, 1);
        // Half of 1.5 below y -3.25 is -4.0, so player2's box starts exactly on the ground top.
        var p2 = Obj("player2", 1.5f, -3.25f).Box(1, 1.5f);
        p2.Add<Rigidbody2D>();
        p2.Renderer();
        p2.Anim(Ctrl("player2", Clip("run"), Clip("atack", 0.5f, false, "sword"), Clip("hurt", 0.3f, false), Clip("die", 1, false)));
        for (int i = 0; i < 7; i++) Obj("part" + i, 1.5f, -3.25f, p2.transform).Renderer();
        // The sword is an inactive trigger on weaps, 0.5 left of player2.
        Obj("sword", 1, -3.25f, p2.transform).Box(0.8f, 0.3f, true).Off().layer = LayerMask.NameToLayer("weaps");
        Emote(p2.transform, 2.2f, -2);
        Obj("shield", 1.5f, -3.25f, p2.transform).Renderer();
        var ps = p2.Add<player2script>();
        ps.runningSpeed = 1; ps.shieldSprite = Sprite("shield"); ps.StatusBar = StatusBar(); ps.atkAnim = Clip("atack", 0.5f, false);
        // Starting stats: level 1, hp 100 of 100, sp 50 of 100, def 25 of 50.
        ps.animationTrigger = ""; ps.lvl = 1; ps.maxHp = 100; ps.hp = 100; ps.maxSp = 100; ps.sp = 50; ps.maxDef = 50; ps.def = 25;
    }
}
