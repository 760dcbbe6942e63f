/*
 * Drives the game from text commands. Main takes a data folder, and Start sets layers, physics and
 * logging before building the first scene. Each stdin line then goes through Command until
 * Engine.Quit is set. Command splits a line into words and Run dispatches it; input commands push
 * mouse, touch or key state into Engine and run frames, so scripts see press and release on
 * separate frames. Show, Fields and Text print an object's state. All output goes to Out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The host that does the engine's part: sets the project up, builds the scenes and turns typed
/// commands into frames and input.
/// </summary>
public static class Player
{
    /// <summary>
    /// Console output by default; it can be replaced to capture what the commands print.
    /// </summary>
    public static TextWriter Out = Console.Out;

    public static void Main(string[] args)
    {
        int i = Array.IndexOf(args, "--data");
        // The folder after --data is used only if one follows; with args {"--data"}, i + 1 = 1 is
        // not below 1, so data under the current directory is used.
        Start(i >= 0 && i + 1 < args.Length ? args[i + 1] : Path.Combine(Environment.CurrentDirectory, "data"));
        string line;
        while (!Engine.Quit && (line = Console.ReadLine()) != null) Command(line);
        // If input ends without a quit command, the quit still happens once here.
        if (!Engine.Quit) Engine.ApplicationQuit();
    }

    /// <summary>Project settings, the data folder, then the first scene.</summary>
    public static void Start(string dataDir, string scene = "start")
    {
        Engine.Boot();
        Directory.CreateDirectory(dataDir);
        Application.persistentDataPath = Path.GetFullPath(dataDir);
        Array.Clear(LayerMask.names);
        // Index is the layer number: UI 5, level 9, weaps 10, dead 11, mobs 12, Dialogs 13; the
        // null slots stay unnamed.
        string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, null, "level", "weaps", "dead", "mobs", "Dialogs" };
        layers.CopyTo(LayerMask.names, 0);
        // Raycasts and overlap queries that start inside a collider do not report that collider.
        Physics2D.queriesStartInColliders = false;
        // The loop starts at 1, so it covers dead against layers 1 to 31 and leaves the
        // dead/Default pair unchanged.
        for (int layer = 1; layer < 32; layer++) Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("dead"), layer);
        Debug.Output = s => Out.WriteLine(s);
        // These hooks are set before Build so that the first scene's logs and load message are
        // printed too.
        Engine.SceneLoaded = n => Out.WriteLine("scene " + n);
        Scenes.Register();
        Engine.Build(scene);
        Engine.Frame();
    }

    public static void Command(string line)
    {
        var a = Split(line);
        if (a.Count == 0) return;
        // Only ArgumentException is caught and printed; that covers a missing word (the list
        // indexer throws ArgumentOutOfRangeException), an unknown key name and Target's missing
        // object, while a non-numeric number throws FormatException and leaves Command.
        try { Run(a); }
        catch (ArgumentException e) { Out.WriteLine(e.Message); }
    }

    static void Run(List<string> a)
    {
        switch (a[0])
        {
            case "wait": Wait(Num(a[1])); break;
            case "tap":
                {
                    var p = Target(a, 1, out _);
                    Engine.Mouse(p, true); Engine.Frame();
                    // Press and release each get their own frame.
                    Engine.Mouse(p, false); Engine.Frame();
                    break;
                }
            case "drag":
                {
                    var p = Target(a, 1, out int next);
                    var q = Target(a, next, out _);
                    Engine.Mouse(p, true); Engine.Frame();
                    // Steps run i / 10 from 0.1 to 1.0, so the last held position is q; p (0, 0)
                    // to q (100, 0) passes 10, 20, ..., 100.
                    for (int i = 1; i <= 10; i++) { Engine.Mouse(Vector2.Lerp(p, q, i / 10f), true); Engine.Frame(); }
                    Engine.Mouse(q, false); Engine.Frame();
                    break;
                }
            case "swipe":
                {
                    // The distance is in screen pixels from the screen centre; after ten steps of
                    // d / 10 the touch ends at the centre plus d.
                    var d = new Vector2(Num(a[1]), Num(a[2]));
                    var p = new Vector2(Screen.width / 2f, Screen.height / 2f);
                    Engine.Touches(new Touch { phase = TouchPhase.Began, position = p }); Engine.Frame();
                    for (int i = 0; i < 10; i++)
                    {
                        p += d / 10;
                        Engine.Touches(new Touch { phase = TouchPhase.Moved, position = p, deltaPosition = d / 10 }); Engine.Frame();
                    }
                    Engine.Touches(new Touch { phase = TouchPhase.Ended, position = p }); Engine.Frame();
                    // After the Ended frame, Touches is called with no touches.
                    Engine.Touches();
                    break;
                }
            case "key":
                // Enum.Parse is case-sensitive; an unknown name throws ArgumentException, which
                // Command prints.
                Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1]));
                Engine.Frame();
                break;
            case "send":
                {
                    var g = GameObject.Find(a[1]);
                    if (g == null) Out.WriteLine("no object " + a[1]);
                    else g.SendMessage(a[2], a.Count > 3 ? a[3] : null);
                    break;
                }
            case "show":
                {
                    var all = Engine.Live().Where(o => o.name == a[1]).ToList();
                    // When no live object has the name, Engine.Any is asked once more.
                    if (all.Count == 0 && Engine.Any(a[1]) != null) all.Add(Engine.Any(a[1]));
                    if (all.Count == 0) Out.WriteLine("no object " + a[1]);
                    foreach (var g in all) Out.Write(Show(g));
                    break;
                }
            case "pause":
                foreach (var g in Engine.Live())
                    foreach (var m in g.GetComponents<MonoBehaviour>()) Engine.Call(m, "OnApplicationPause", true);
                break;
            case "quit":
                Engine.ApplicationQuit();
                break;
            default: Out.WriteLine("unknown command " + a[0]); break;
        }
    }

    /// <summary>Runs frames until S seconds of game time have passed (S real seconds while time stands still).</summary>
    public static void Wait(float seconds)
    {
        // Game time counts deltaTime; a frame with zero deltaTime counts 1/60 toward a separate
        // limit, so Wait(1) stops after 60 frames whether time runs at 1/60 or stands still. The
        // 1e-4 margin keeps float sums just under the target from adding a frame.
        float game = 0, still = 0;
        while (game < seconds - 1e-4f && still < seconds - 1e-4f && !Engine.Quit)
        {
            Engine.Frame();
            if (Time.deltaTime == 0) still += 1 / 60f; else game += Time.deltaTime;
        }
    }

    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    /// <summary>
    /// The index check makes a missing word count as not a number.
    /// </summary>
    static bool IsNum(List<string> a, int i) => i < a.Count && float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out _);

    /// <summary>
    /// A live object's name (the centre of its collider, seen by the camera that draws it) or world coordinates
    /// X Y of the main camera, as screen pixels.
    /// </summary>
    static Vector2 Target(List<string> a, int i, out int next)
    {
        // Coordinates use two words, a name one; next tells the caller where the following target
        // starts.
        next = i + 2;
        // Coordinates are converted with Camera.main, whatever layer is under them.
        if (IsNum(a, i) && IsNum(a, i + 1)) return Camera.main.WorldToScreenPoint(new Vector3(Num(a[i]), Num(a[i + 1])));
        next = i + 1;
        var g = GameObject.Find(a[i]) ?? throw new ArgumentException("no object " + a[i]);
        var c = g.GetComponent<Collider2D>();
        // Picks the deepest camera whose culling mask includes the object's layer: an item on UI
        // in the inventory resolves to invCamera at depth 1. If no camera draws that layer, First
        // throws InvalidOperationException.
        var cam = Camera.allCameras.OrderByDescending(k => k.depth).First(k => (k.cullingMask & 1 << g.layer) != 0);
        return cam.WorldToScreenPoint(c != null ? c.bounds.center : g.transform.position);
    }

    static List<string> Split(string line)
    {
        var r = new List<string>();
        var sb = new StringBuilder();
        bool q = false, any = false;
        foreach (char ch in line.Trim())
        {
            // Quotes toggle grouping and are dropped; a quoted empty string still yields an empty
            // word because any is set. tap "level Camera" gives ["tap", "level Camera"].
            if (ch == '"') { q = !q; any = true; }
            else if (char.IsWhiteSpace(ch) && !q) { if (any) r.Add(sb.ToString()); sb.Clear(); any = false; }
            else { sb.Append(ch); any = true; }
        }
        if (any) r.Add(sb.ToString());
        return r;
    }

    /// <summary>
    /// Prints a header, one line per component except Transform, then one line per direct child
    /// with its animator state and sprite.
    /// </summary>
    public static string Show(GameObject g)
    {
        var sb = new StringBuilder();
        sb.AppendLine($"{g.name} active={g.activeSelf} position={g.transform.position} layer={g.layer}");
        foreach (var c in g.GetComponents<Component>())
        {
            if (c is Transform) continue;
            sb.Append("  ").Append(c.GetType().Name).Append(':');
            foreach (var (k, v) in Fields(c)) sb.Append(' ').Append(k).Append('=').Append(Text(v));
            sb.AppendLine();
        }
        for (int i = 0; i < g.transform.childCount; i++)
        {
            var ch = g.transform.GetChild(i).gameObject;
            var anim = ch.GetComponent<Animator>();
            var rnd = ch.GetComponent<SpriteRenderer>();
            sb.AppendLine($"  child {i}: {ch.name} active={ch.activeSelf} position={ch.transform.position}" + (anim != null ? " state=" + State(anim) : "") + (rnd != null ? " sprite=" + Text(rnd.sprite) : ""));
        }
        return sb.ToString();
    }

    /// <summary>
    /// The first clip name playing on layer 0, or null if none.
    /// </summary>
    public static string State(Animator a) => a.GetCurrentAnimatorClipInfo(0).Select(i => i.clip.name).FirstOrDefault();

    static IEnumerable<(string, object)> Fields(Component c)
    {
        switch (c)
        {
            case Animator a: yield return ("state", State(a)); yield break;
            case SpriteRenderer s: yield return ("sprite", s.sprite); yield return ("color", s.color); yield break;
            case UnityEngine.UI.Image im: yield return ("sprite", im.sprite); yield return ("color", im.color); yield break;
            case AudioSource au: yield return ("volume", au.volume); yield return ("isPlaying", au.isPlaying); yield break;
            case Collider2D col: yield return ("enabled", col.enabled); yield return ("center", col.bounds.center); yield break;
            case Rigidbody2D rb: yield return ("velocity", rb.velocity); yield break;
            // Cameras print no fields.
            case Camera cam: yield break;
        }
        // For other components only public instance fields declared outside Engine's assembly are
        // shown, so the game scripts' fields appear and the engine base classes' do not.
        foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            if (f.DeclaringType.Assembly != typeof(Engine).Assembly) yield return (f.Name, f.GetValue(c));
    }

    static string Text(object v) => v switch
    {
        null => "null",
        UnityEngine.Object o => o ? o.name : "null",
        string s => '"' + s + '"',
        float f => f.ToString("0.###", CultureInfo.InvariantCulture),
        IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Text)) + "]",
        _ => Convert.ToString(v, CultureInfo.InvariantCulture),
    };
}
