/*
 * Runs the game from the console. Main reads one command per line, and Run turns it into an Escape
 * press, a pause broadcast, a tap on a level item, a drag across board cells, a viewport test or a
 * reflected button call. Settle then runs frames until Player reports nothing pending, and Print
 * renders the screen as text. Start must run before any of this. A command aimed at something
 * hidden, switched off or covered throws InvalidOperationException; Main prints the message and
 * reads the next line.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The start: plays the part of Unity's player. It builds the scenes, runs frames until nothing is
/// pending after each typed command and prints the screen. Prefs are kept in the named file.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // With no argument, prefs go to prefs.json in the working directory.
        Start(args.Length > 0 ? args[0] : "prefs.json");
        Console.WriteLine(Print());
        string line;
        // The loop ends on the quit command, at end of input, or when the game sets
        // Player.quitRequested.
        while (!Player.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                // Commands run through MethodInfo.Invoke, which wraps the thrown error in a
                // TargetInvocationException; the inner exception carries the real message.
                Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
            }
            Console.WriteLine(Print());
        }
    }

    /// <summary>A new world on the given prefs file (null: in memory), with the menu loaded.</summary>
    public static void Start(string prefsFile)
    {
        Player.Reset();
        PlayerPrefs.Open(prefsFile);
        Scenes.Register();
        Player.Load(0);
        // Settling here finishes the menu's load, so the first Print shows a steady screen.
        Settle();
    }

    public static void Settle()
    {
        var frames = 0;
        // The do-while runs at least one frame even when nothing is pending. The counter stops the
        // loop after 5000 frames, so a state that never settles cannot hang the console.
        do Player.Frame();
        while (Player.Pending && ++frames < 5000);
    }

    public static void Run(string line)
    {
        // words[0] exists only for non-blank input; Main skips blank lines before calling this.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "escape":
                Input.Press(KeyCode.Escape);
                break;
            case "pause":
            case "resume":
                // The broadcast carries true for pause and false for resume.
                Player.Broadcast("OnApplicationPause", words[0] == "pause");
                break;
            case "level":
                Uncovered("level");
                // The first Lvl whose value matches is used. A non-numeric argument makes
                // int.Parse throw, and Main reports it.
                var lvl = Player.Objects.Select(o => o.GetComponent<Lvl>()).FirstOrDefault(l => l != null && l.value == int.Parse(words[1]));
                // A level item whose collider is disabled counts as not tappable.
                if (lvl == null || !lvl.GetComponent<BoxCollider>().enabled) throw new InvalidOperationException("level " + words[1] + " can't be tapped");
                lvl.OnPlay();
                break;
            case "path":
                Uncovered("path");
                // Each argument is a row,col pair. For "path 0,0 0,1 0,2", the press goes to
                // GameField[0,0], OnDragOver goes to [0,1] and then [0,2], and the release is sent
                // to the first cell, [0,0].
                var cells = words.Skip(1).Select(w => w.Split(',').Select(int.Parse).ToArray()).Select(p => Game.GameField[p[0], p[1]]).ToList();
                cells[0].SendMessage("OnPress", true);
                cells.Skip(1).ToList().ForEach(c => c.SendMessage("OnDragOver"));
                cells[0].SendMessage("OnPress", false);
                break;
            case "viewport":
                Viewport(words.Skip(1).Select(float.Parse).ToArray());
                // Viewport runs its own frame and prints the result, so this returns before
                // Settle.
                return;
            default:
                // Any other word is taken as a button method name, with at most one argument.
                Press(words[0], words.Skip(1).FirstOrDefault());
                break;
        }
        Settle();
    }

    /// <summary>A button: a public method of the screen's component, else of Main.</summary>
    static void Press(string method, string arg)
    {
        // Only the buttons registered in Scenes.Buttons are checked for visibility and an enabled
        // collider.
        if (Scenes.Buttons.TryGetValue(method, out var button) && (!Visible(button) || !button.GetComponent<BoxCollider>().enabled))
            throw new InvalidOperationException(method + ": the button is hidden or switched off");
        foreach (MonoBehaviour target in new MonoBehaviour[] { Scenes.Screen, Scenes.Main })
        {
            // The screen is searched before Main. A method matches on name and on parameter count,
            // which is 1 when an argument was given and 0 otherwise.
            var m = target.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
            if (m == null) continue;
            // The panel is the button's parent when a registered button is found; otherwise it is
            // the panel that Scenes.Places names for the method.
            var panel = Scenes.Panels.FirstOrDefault(p => p == button?.transform.parent.gameObject || Scenes.Places.TryGetValue(method, out var name) && p.name == name);
            if (panel != null && !Visible(panel))
                throw new InvalidOperationException(method + ": " + panel.name + " is not open");
            // Screen methods with no panel sit on the main panel, so they are refused while the
            // fog or credits cover it. Methods of Main skip this check.
            if (panel == null && target == Scenes.Screen)
                Uncovered(method);
            // Convert.ChangeType turns the text argument into the parameter's type, for example
            // "3" into an int.
            m.Invoke(target, arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType) });
            return;
        }
        throw new InvalidOperationException("unknown command: " + method);
    }

    /// <summary>The main panel's buttons and board lie under the fog and the credits while they are up.</summary>
    static void Uncovered(string what)
    {
        var cover = Scenes.Panels.FirstOrDefault(p => (p.name == "FogPanel" || p.name == "CreditsPanel") && Visible(p));
        if (cover != null) throw new InvalidOperationException(what + ": covered by " + cover.name);
    }

    /// <summary>A camera with UIViewport between two screen points, printed after a frame.</summary>
    static void Viewport(float[] corners)
    {
        // The source camera is tagged MainCamera and centred on the screen, with orthographic size
        // equal to half the screen height.
        var source = new GameObject("Main Camera") { tag = "MainCamera" };
        source.transform.localPosition = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        source.AddComponent<Camera>().orthographicSize = UnityEngine.Screen.height / 2f;
        var go = new GameObject("Viewport");
        var cam = go.AddComponent<Camera>();
        var viewport = go.AddComponent<UIViewport>();
        viewport.topLeft = new GameObject("topLeft").transform;
        viewport.topLeft.localPosition = new Vector3(corners[0], corners[1]);
        viewport.bottomRight = new GameObject("bottomRight").transform;
        viewport.bottomRight.localPosition = new Vector3(corners[2], corners[3]);
        // One frame lets UIViewport work out the camera's rect and size from the two corners.
        Player.Frame();
        Console.WriteLine($"viewport: rect {cam.rect}, size {cam.orthographicSize:F2}");
    }

    static bool Visible(GameObject go)
    {
        // The walk goes up through every ancestor. An inactive object hides everything below it. A
        // registered panel whose TweenPosition factor is still 0 has not slid in, so it counts as
        // hidden too.
        for (var t = go.transform; t != null; t = t.parent)
        {
            var slide = t.GetComponent<TweenPosition>();
            if (!t.gameObject.activeSelf || (slide != null && Scenes.Panels.Contains(t.gameObject) && slide.tweenFactor == 0)) return false;
        }
        return true;
    }

    /// <summary>The screen: its labels, sprites and open panels, then the board or the level grid.</summary>
    public static string Print()
    {
        var s = new StringBuilder("== " + Application.loadedLevelName + " ==\n");
        // Widgets under a Cell or a Lvl are skipped here, because Board and the level grid print
        // them.
        foreach (var w in Player.Objects.SelectMany(o => o.GetComponents<UIWidget>()))
            if (w.enabled && Visible(w.gameObject) && w.GetComponentInParent<Cell>() == null && w.GetComponentInParent<Lvl>() == null)
                s.Append(w is UILabel l ? $"{w.gameObject.name}: {l.text}\n"
                    : w is UISprite sp && sp.spriteName != null ? $"{w.gameObject.name}: [{sp.spriteName}]{(w.GetComponent<BoxCollider>()?.enabled == false ? " (off)" : "")}\n" : "");
        s.Append("panels: " + string.Join(", ", Scenes.Panels.Where(Visible).Select(p => p.name)) + "\n");
        if (Application.loadedLevelName == "game" && Game.GameField != null)
            s.Append(Board());
        // Each level prints its value, its sprite name and as many asterisks as the highest active
        // star. With star1 and star2 active this gives "**"; with none active, Max over zeros
        // gives no asterisks.
        var items = Player.Objects.Select(o => o.GetComponent<Lvl>()).Where(l => l != null).Select(l => $"{l.value} {l.GetComponent<UISprite>().spriteName}"
            + new string('*', new[] { l.star1, l.star2, l.star3 }.Select((g, i) => g.activeSelf ? i + 1 : 0).Max())).ToList();
        // Levels print five to a row, each padded to 23 characters.
        for (var i = 0; i < items.Count; i += 5)
            s.Append(string.Concat(items.Skip(i).Take(5).Select(t => t.PadRight(23))).TrimEnd()).Append('\n');
        return s.ToString();
    }

    /// <summary>Numbers, x for a hidden end, . for an empty cell, - and | along drawn paths.</summary>
    static string Board()
    {
        var s = new StringBuilder();
        var n = Game.FieldSize;
        Cell At(int i, int j) => Game.GameField[i, j].GetComponent<Cell>();
        for (var i = 0; i < n; i++)
        {
            for (var j = 0; j < n; j++)
            {
                var c = At(i, j);
                // A hidden end shows "x" only while its label is empty; any other blank label
                // shows ".".
                var text = c.xSprite.enabled && c.Lbl.text == "" ? "x" : c.Lbl.text.Trim() == "" ? "." : c.Lbl.text;
                s.Append(text.PadLeft(3));
                // A dash joins columns j and j+1 when either cell shows its line toward the other.
                s.Append(j + 1 < n && (c.right.gameObject.activeSelf || At(i, j + 1).left.gameObject.activeSelf) ? "-" : " ");
            }
            s.Append('\n');
            if (i + 1 < n)
                s.Append(string.Concat(Enumerable.Range(0, n).Select(j => At(i, j).down.gameObject.activeSelf || At(i + 1, j).up.gameObject.activeSelf ? "  | " : "    ")).TrimEnd()).Append('\n');
        }
        return s.ToString();
    }
}
