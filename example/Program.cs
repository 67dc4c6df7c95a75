// Unity's part: loads the game scene (or the title scene: argument "title"), then plays frames and reads commands from
// standard input, one a line: wait SECONDS (frames of 1/30 s), click Object.Method [arg ...], key K, mouse down|move|up X Y
// (key and mouse play one frame), show PATH, quit. `--server URL` sets the PlayerPrefs key the game reads its server from.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads commands one per line and plays them against the scene that Scene.Build made. Each
/// command's echo, its results and its errors go to the writer that Run was given.
/// </summary>
public static class Program
{
    /// <summary>
    /// Every frame played advances time by this fixed step, so "wait 0.5" plays round(0.5 / (1/30))
    /// = 15 frames.
    /// </summary>
    const float F_Frame = 1f / 30f;

    public static void Main(string[] args)
    {
        // The URL is the argument right after the flag, so "--server" must not be the last
        // argument.
        int iserver = Array.IndexOf(args, "--server");
        if (iserver >= 0) PlayerPrefs.SetString("serverurl", args[iserver + 1]);
        // "title" anywhere among the arguments picks the title scene. Both scene files are looked
        // up beside the executable, not in the working directory.
        Scene.Build(Path.Combine(AppContext.BaseDirectory, args.Contains("title") ? "TitleScene.txt" : "GameScene.txt"));
        Run(Console.In, Console.Out);
    }

    public static void Run(TextReader input, TextWriter output)
    {
        // Console.Out is redirected so that game code writing to the console also lands in the
        // given writer. The finally block puts the old writer back even when reading or a command
        // throws.
        TextWriter old = Console.Out;
        Console.SetOut(output);
        try
        {
            string line;
            // The loop ends at end of input, at "quit", or as soon as play mode stops. Execute
            // does all the work, so the body is empty.
            while (Application.isPlaying && (line = input.ReadLine()) != null && Execute(line)) { }
        }
        finally
        {
            Console.SetOut(old);
        }
    }

    // one command; false at quit or when play mode has ended
    public static bool Execute(string line)
    {
        line = line.Trim();
        // Blank lines and "#" lines are skipped without an echo. They still end the run if play
        // mode has already stopped.
        if (line.Length == 0 || line.StartsWith("#")) return Application.isPlaying;
        // The echo pairs each command with the output that follows it in the transcript.
        Console.Out.WriteLine("> " + line);
        try
        {
            return Command(line);
        }
        catch (Exception ex)
        {
            // A failing command, such as a bad number or an unknown key name, prints its message
            // and the run goes on.
            Console.Out.WriteLine("error: " + ex.Message);
            return Application.isPlaying;
        }
    }

    static bool Command(string line)
    {
        // Runs of spaces count as one separator, so words[1] is the first argument however the
        // line is spaced.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "wait":
                // The frame count is rounded: 0.02 s gives round(0.6) = 1 frame, and 0.01 s gives
                // 0 frames. The loop also stops early if a frame ends play mode.
                for (int n = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / F_Frame); n > 0 && Application.isPlaying; n--)
                    PlayerLoop.Frame(F_Frame);
                break;
            case "click":
                // Everything after the target is kept as one string with its inner spaces, so
                // "click A.B 1 2" passes "1 2" for Click to split per overload.
                Click(words[1], line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries).Skip(2).FirstOrDefault() ?? "");
                break;
            case "key":
                // The key name is matched to KeyCode ignoring case, so "space" and "Space" are the
                // same.
                Input.SetKeyDown(Enum.Parse<KeyCode>(words[1], true));
                PlayerLoop.Frame(F_Frame);
                break;
            case "mouse":
                // Only button 0 is driven. Any word but "up" holds it pressed, so "down" and
                // "move" both report it as held at the new position.
                Input.SetMouse(0, words[1] != "up", new Vector3(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture), 0f));
                PlayerLoop.Frame(F_Frame);
                break;
            case "show":
                Show(words[1]);
                break;
            case "quit":
                return false;
            default:
                Console.Out.WriteLine("unknown command: " + words[0]);
                break;
        }
        return Application.isPlaying;
    }

    /// <summary>
    /// Depth-first, with each parent before its children, in sibling order.
    /// </summary>
    static IEnumerable<Transform> Walk(Transform t)
    {
        yield return t;
        for (int i = 0; i < t.childCount; i++)
            foreach (Transform c in Walk(t.GetChild(i))) yield return c;
    }

    // the scene's objects, active ones first
    static IEnumerable<Transform> All()
    {
        // The truthiness test drops roots that Unity has destroyed. The list is materialised so
        // that both passes below walk the same snapshot.
        List<Transform> all = Scene.Roots.Where(r => r).SelectMany(r => Walk(r.transform)).ToList();
        return all.Where(t => t.gameObject.activeInHierarchy).Concat(all.Where(t => !t.gameObject.activeInHierarchy));
    }

    // Object.Method args: Object is a component's type name or a GameObject's name (or path); the method may be static
    static void Click(string target, string rest)
    {
        // The split is on the last dot, so the method name is always the final segment.
        int dot = target.LastIndexOf('.');
        string strobj = target.Substring(0, dot), strmethod = target.Substring(dot + 1);
        Type type = Scene.FindType(strobj);
        object obj = null;
        if (type != null && typeof(Component).IsAssignableFrom(type))
            obj = All().Select(t => t.GetComponent(type)).FirstOrDefault(c => c != null) ?? UnityEngine.Object.FindObjectOfType(type);
        else if (type == null)
        {
            // A name with "/" is a hierarchy path for GameObject.Find. A plain name matches the
            // first object with that name, preferring active ones.
            GameObject go = strobj.Contains('/') ? GameObject.Find(strobj) : All().FirstOrDefault(t => t.name == strobj)?.gameObject;
            // The component chosen is the first one on the object that has a public method of that
            // name, overloads included.
            obj = go?.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetMethods().Any(m => m.Name == strmethod));
            if (obj == null) { Console.Out.WriteLine("click: no " + target); return; }
        }
        // A type that is not a component leaves obj null, so only its static methods can run.
        Type t = obj?.GetType() ?? type;
        // Overloads are tried fewest parameters first, and the first one the arguments fit is the
        // one invoked.
        foreach (MethodInfo m in t.GetMethods().Where(m => m.Name == strmethod).OrderBy(m => m.GetParameters().Length))
        {
            ParameterInfo[] ps = m.GetParameters();
            // The rest is split into at most as many pieces as there are parameters, so the last
            // parameter keeps any remaining spaces. With one string parameter, "a b" arrives
            // whole.
            string[] args = rest.Length == 0 ? new string[0] : rest.Split(' ', Math.Max(ps.Length, 1), StringSplitOptions.RemoveEmptyEntries);
            // An overload is skipped when it gets too many arguments or when a parameter left
            // unfilled has no default.
            if (args.Length > ps.Length || ps.Skip(args.Length).Any(p => !p.HasDefaultValue)) continue;
            if (!m.IsStatic && obj == null) continue;
            // Omitted trailing parameters take their defaults. Class-typed parameters, other than
            // strings and arrays, are read as JSON, and everything else goes through
            // Scene.Convert.
            object[] values = ps.Select((p, i) => i >= args.Length ? p.DefaultValue
                : p.ParameterType.IsClass && p.ParameterType != typeof(string) && !p.ParameterType.IsArray ? JsonUtility.FromJson(args[i], p.ParameterType)
                : Scene.Convert(args[i], p.ParameterType)).ToArray();
            try
            {
                object result = m.Invoke(m.IsStatic ? null : obj, values);
                if (m.ReturnType != typeof(void)) Console.Out.WriteLine("= " + result);
            }
            catch (TargetInvocationException ex)
            {
                // An exception thrown inside the game method is logged through Unity rather than
                // printed as "error:", and the command still counts as done.
                Debug.LogException(ex.InnerException);
            }
            return;
        }
        Console.Out.WriteLine("click: no " + target + " taking " + (rest.Length == 0 ? "no args" : rest));
    }

    // the active subtree at a path "Root/child/...": what the screen would show
    static void Show(string path)
    {
        string[] parts = path.Split('/', 2);
        // The first path segment must be a root's name. The rest is looked up under it with
        // Transform.Find, and the first root that has it wins.
        Transform t = Scene.Roots.Where(r => r && r.name == parts[0]).Select(r => parts.Length > 1 ? r.transform.Find(parts[1]) : r.transform).FirstOrDefault(x => x != null);
        if (t == null) Console.Out.WriteLine("show: no " + path);
        else if (!t.gameObject.activeInHierarchy) Console.Out.WriteLine(path + " (inactive)");
        else Print(t, 0);
    }

    static void Print(Transform t, int depth)
    {
        // Two spaces of indent per level of depth.
        StringBuilder sb = new StringBuilder(new string(' ', depth * 2) + t.name);
        bool bshown = true;
        foreach (Component c in t.GetComponents<Component>())
        {
            if (c is TextMeshProUGUI txt) sb.Append(" \"" + txt.text.Replace("\n", "\\n") + "\"");
            if (c is Image img && img.sprite) sb.Append(" [" + img.sprite.name + "]");
            if (c is SpriteRenderer sr && sr.sprite) sb.Append(" [" + sr.sprite.name + "]");
            if (c is Slider sld) sb.Append(" " + sld.value.ToString("0.###", CultureInfo.InvariantCulture));
            if (c is SkeletonAnimation sk && sk.AnimationName != null) sb.Append(" <" + sk.AnimationName + ">");
            if (c is Selectable sel && !sel.interactable) sb.Append(" (not interactable)");
            if (c is AudioSource au && au.isPlaying) sb.Append(" (playing" + (au.clip ? " " + au.clip.name : "") + ")");
            if (c is Toggle tgl) sb.Append(tgl.isOn ? " [x]" : " [ ]");
            Color clr = c is Graphic g ? g.color : c is SpriteRenderer s ? s.color : Color.white;
            // A non-white color is printed as RRGGBBAA hex: (1, 0, 0, 1) gives "#FF0000FF".
            if (clr != Color.white) sb.Append(" #" + string.Concat(new[] { clr.r, clr.g, clr.b, clr.a }.Select(f => ((int)Math.Round(f * 255)).ToString("X2"))));
            bool benabled = c is Behaviour b ? b.enabled : c is Renderer rd ? rd.enabled : true;
            if (!benabled) sb.Append(" (" + c.GetType().Name + " off)");
            // A disabled Canvas hides its subtree, so its own line is printed but its children are
            // not.
            if (c is Canvas && !benabled) bshown = false;
        }
        Console.Out.WriteLine(sb);
        if (!bshown) return;
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) Print(t.GetChild(i), depth + 1);
    }
}
