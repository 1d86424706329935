/*
 * Runs the game from a text console. Main starts the host with a server address, taken from the
 * first argument or a local default, prints the screen, and then passes each input line to
 * Command. If a command throws, Main prints the base message and carries on. Command either acts
 * on the scene directly (show, hide, type, track, lose, focus, wait) or, for any other word, calls
 * a script method through Press by reflection. Every command except wait then advances one 1/60 s
 * frame and prints Screen. Objects, a depth-first walk of the active scene, is shared by Find,
 * Press, typing and Screen's drawing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// Plays Unity's part for the game's scripts: loads the scenes, runs frames at 60 a second, turns
/// typed commands into button presses, typing, camera sightings and focus, and prints the screen.
/// </summary>
public static class Game
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "http://127.0.0.1:8765");
        Console.WriteLine(string.Join("\n", Screen()));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Command(line, Console.Out);
            }
            catch (Exception e)
            {
                // GetBaseException unwraps the TargetInvocationException that Press's reflective
                // Invoke throws, so the script's own message is printed.
                Console.WriteLine(e.GetBaseException().Message);
            }
        }
    }

    public static void Start(string server)
    {
        // Registration must come first, because Boot builds mainmenu by calling the builder
        // registered under that name.
        Scenes.Register(server);
        Host.Boot("mainmenu");
    }

    /// <summary>
    /// METHOD [ARG], show NAME, hide NAME, type TEXT, track N, lose N, wait SECONDS, focus on|off.
    /// </summary>
    public static void Command(string line, TextWriter output)
    {
        // The split is at the first space only, so "type 555 123" gives the whole argument "555
        // 123".
        var words = line.Trim().Split(' ', 2);
        var arg = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0])
        {
            case "":
                return;
            case "wait":
                var before = Screen();
                // Seconds become a whole number of frames at 60 a second, rounded: "wait 0.5" runs
                // 30 frames, "wait 0.01" rounds 0.6 up to 1, and "wait 0.005" runs none.
                var frames = Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) * 60);
                for (int frame = 1; frame <= frames; frame++)
                {
                    Host.Frame(1 / 60f);
                    var now = Screen();
                    // Only lines that changed in this frame are printed, stamped with the elapsed
                    // time; frame 45 prints as 0.75s. Except is a set difference, so two identical
                    // screen lines count as one.
                    foreach (var gone in before.Except(now)) output.WriteLine($"{frame / 60f:0.00}s - {gone.Trim()}");
                    foreach (var shown in now.Except(before)) output.WriteLine($"{frame / 60f:0.00}s + {shown.Trim()}");
                    before = now;
                }
                break;
            case "show":
            case "hide":
                Find(arg).SetActive(words[0] == "show");
                break;
            case "type":
                // The text goes into the first InputField, in depth-first order, whose object is
                // active in the hierarchy; First throws when none is shown.
                Objects().Select(o => o.GetComponent<InputField>()).First(f => f != null && f.gameObject.activeInHierarchy).text = arg;
                break;
            case "track":
            case "lose":
                // N picks markerN. track makes the camera report it as seen, lose as not found.
                Find("marker" + arg).GetComponent<ImageTargetBehaviour>().CurrentStatus = words[0] == "track" ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND;
                break;
            case "focus":
                Host.Broadcast("OnApplicationFocus", arg == "on");
                break;
            default:
                Press(words[0], arg);
                break;
        }
        // wait has already stepped its own frames. Every other command gets one frame so the
        // scripts react before the screen is printed.
        if (words[0] != "wait") Host.Frame(1 / 60f);
        output.WriteLine(string.Join("\n", Screen()));
    }

    // A button: the public method of that name on a script of the scene.
    private static void Press(string name, string arg)
    {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        // The first script in scene order whose own class declares a public instance method of
        // that name is the target; inherited methods are skipped, and an overloaded name makes
        // GetMethod throw AmbiguousMatchException.
        var button = Objects().SelectMany(o => o.GetComponents<MonoBehaviour>()).Select(s => (script: s, method: s.GetType().GetMethod(name, flags))).FirstOrDefault(b => b.method != null);
        if (button.method == null) throw new ArgumentException("no command or button " + name);
        var parameters = button.method.GetParameters();
        // A method with a parameter gets the argument converted, with invariant culture, to that
        // parameter's type: "2" becomes the int 2, while an empty argument for a number type
        // throws FormatException.
        button.method.Invoke(button.script, parameters.Length == 0 ? null : new[] { Convert.ChangeType(arg, parameters[0].ParameterType, CultureInfo.InvariantCulture) });
    }

    public static IEnumerable<GameObject> Objects() => SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(o => Tree(o.transform));

    /// <summary>
    /// Depth-first walk with each parent before its children; inactive objects are included.
    /// </summary>
    private static IEnumerable<GameObject> Tree(Transform top) => new[] { top.gameObject }.Concat(Enumerable.Range(0, top.childCount).SelectMany(i => Tree(top.GetChild(i))));

    /// <summary>
    /// Inactive objects count too, so "show" can reach a hidden object.
    /// </summary>
    public static GameObject Find(string name) => Objects().FirstOrDefault(o => o.name == name) ?? throw new ArgumentException("nothing named " + name);

    /// <summary>
    /// The scene's name, each shown UI object with its text or fill, and the markers in view.
    /// </summary>
    public static List<string> Screen()
    {
        var lines = new List<string> { "scene: " + SceneManager.GetActiveScene().name };
        foreach (var top in SceneManager.GetActiveScene().GetRootGameObjects().Where(o => o.activeInHierarchy))
        {
            // A root named Canvas gets no line of its own; only its active descendants are drawn.
            if (top.name == "Canvas") Tree(top.transform).Where(o => o != top && o.activeInHierarchy).ToList().ForEach(o => lines.Add(Draw(o)));
            // A root carrying an ImageTargetBehaviour is a marker. While it is active it is listed
            // with the names of its active children.
            if (top.GetComponent<ImageTargetBehaviour>() == null) continue;
            var shown = Enumerable.Range(0, top.transform.childCount).Select(top.transform.GetChild).Where(c => c.gameObject.activeInHierarchy);
            lines.Add("  in view: " + string.Join(" ", new[] { top.name }.Concat(shown.Select(c => c.name))));
        }
        return lines;
    }

    private static string Draw(GameObject shown)
    {
        // The indent is two spaces per ancestor, so a child of Canvas gets 2 and a grandchild 4.
        var line = new string(' ', 2 * Depth(shown.transform)) + shown.name;
        var text = shown.GetComponent<Text>();
        var bar = shown.GetComponent<Image>();
        var outline = shown.GetComponent<BetterOutline>();
        if (text != null) line += ": " + text.text;
        if (bar != null) line += $" {bar.fillAmount:0.00}";
        // The mesh step runs only for an object that has both a Text and a BetterOutline.
        if (text == null || outline == null) return line;

        // The canvas rebuild: a quad (two triangles) a character, then the mesh effect.
        var quads = Enumerable.Range(0, text.text.Length * 6).Select(i => new UIVertex { position = new Vector3(i / 6 + (i % 6 is 1 or 2 or 4 ? 1 : 0), i % 6 is 2 or 4 or 5 ? 1 : 0, 0) }).ToList();
        var mesh = new VertexHelper();
        // For character k, quads holds corners (k,0),(k+1,0),(k+1,1) and (k,0),(k+1,1),(k,1), so
        // "Hi" gives 12 vertices.
        mesh.AddUIVertexTriangleStream(quads);
        outline.ModifyMesh(mesh);
        mesh.GetUIVertexStream(quads);
        // The count is read after ModifyMesh, so it shows what the outline effect left in the
        // stream.
        return line + $" [outlined, {quads.Count} vertices]";
    }

    /// <summary>
    /// Counts ancestors recursively; a root object gives 0.
    /// </summary>
    private static int Depth(Transform transform) => transform.parent == null ? 0 : 1 + Depth(transform.parent);
}
