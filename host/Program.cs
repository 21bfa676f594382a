// The start program: loads "Ready" and reads commands, one a line, from standard input (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static int Main()
    {
        // Scenes are registered before the first load so that "Ready" can be loaded by name.
        Scenes.Register();
        Engine.LoadScene("Ready");
        string line;
        // Reading stops at end of input, on a quit line, or once Engine.QuitRequested is set, as
        // the Android stub does for ILBridge.exit.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Splitting drops empty entries, so "wait   2" gives the two words wait and 2. A blank
            // line, or one whose first word starts with #, is skipped.
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            if (words[0] == "quit") break;
            // Run's output ends in its own newline or is empty. A failure prints as one line
            // starting with "! ", unwrapped one level so that an exception thrown inside a method
            // invoked by Click shows its own message.
            try { Console.Write(Run(words)); }
            catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
        }
        // PlayerPrefs is saved once, after the loop ends on quit, on end of input or on a quit
        // request.
        PlayerPrefs.Save();
        return 0;
    }

    public static string Run(string[] words)
    {
        // Num parses word i with the invariant culture, so 0.5 reads the same in every locale. A
        // missing or non-numeric word throws, which Main prints as a "! " line.
        float Num(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "wait": Engine.Run(Num(1)); return "";
            // press and move make the same calls. Each of these three then runs frames until the
            // next physics step.
            case "press": Engine.SetMouse(Num(1), true); InputFrames(); return "";
            case "move": Engine.SetMouse(Num(1), true); InputFrames(); return "";
            case "release": Engine.SetMouseHeld(false); InputFrames(); return "";
            // The word must name a KeyCode member, such as Space, or Enum.Parse throws.
            case "key": Engine.PressKey(Enum.Parse<KeyCode>(words[1])); Engine.Frame(); return "";
            // The words after the target become the method's arguments, so "click Type.Method 3"
            // passes "3", converted to the first parameter's type.
            case "click": Click(words[1], words.Skip(2).ToArray()); return "";
            case "show": return Show();
            default: return "! unknown command " + words[0] + "\n";
        }
    }

    /// <summary>Runs frames until the next physics step, where the ball reads the mouse (one frame, or a few when time is slowed).</summary>
    static void InputFrames()
    {
        int steps = Engine.FixedSteps;
        // At least one frame always runs, since i is 0 on the first pass. Frames continue while
        // the physics step count is unchanged and time is not stopped, up to 60. With timeScale 0,
        // exactly one frame runs.
        for (int i = 0; i < 60 && (i == 0 || (steps == Engine.FixedSteps && Time.timeScale > 0)); i++) Engine.Frame();
    }

    /// <summary>Calls a public method on the live scene object of that type, the active one where there are several.</summary>
    public static object Click(string target, params string[] args)
    {
        // The target is split at its last dot, so "A.B.M" gives type A.B and method M. A target
        // with no dot makes Substring(0, -1) throw.
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
        int nth = 0, bracket = typeName.IndexOf('[');  // Type[N]: the N-th active object of that type, e.g. the N-th list node
        // "Type[2]" gives nth 2 and typeName Type. A bracket at position 0 is not treated as an
        // index.
        if (bracket > 0) { nth = int.Parse(typeName.Substring(bracket + 1).TrimEnd(']')); typeName = typeName.Substring(0, bracket); }
        // Only the assembly holding GameController is searched, so a type inside a namespace needs
        // its full name.
        var type = typeof(GameController).Assembly.GetType(typeName) ?? throw new ArgumentException("no type " + typeName);
        var objects = Engine.FindAll(type, true).ToList();
        // With an index, only active objects are counted, from 1, and an index past the end gives
        // null. Without one, the first active object is taken, else the first of any kind. Null
        // ends in "no live".
        var obj = (nth > 0 ? objects.Where(o => o.gameObject.activeInHierarchy).ElementAtOrDefault(nth - 1)
            : objects.FirstOrDefault(o => o.gameObject.activeInHierarchy) ?? objects.FirstOrDefault())
            ?? throw new ArgumentException("no live " + typeName);
        // Overloads qualify when their required parameters fit in the given args and their total
        // is at least that many; the fewest parameters win. For one arg, M() is out, and M(int)
        // beats M(int, int = 0).
        var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == methodName && m.GetParameters().Count(p => !p.HasDefaultValue) <= args.Length && m.GetParameters().Length >= args.Length)
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault() ?? throw new ArgumentException("no method " + target);
        // This check comes before any argument is converted, so such a method is never invoked
        // from a command.
        if (IsStoreAnswer(method)) throw new ArgumentException(target + " is not a button: only a paid purchase calls it");
        var ps = method.GetParameters();
        // Parameters beyond the given words take their declared default values.
        var values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        var result = method.Invoke(obj, values);
        // One frame runs after the call, so its effects show in the next command.
        Engine.Frame();
        return result;
    }

    /// <summary>
    /// What only a paid purchase calls: the purchase delegate's members, the credits they hand on to,
    /// and property setters such as GameInfo.Coin.
    /// </summary>
    static bool IsStoreAnswer(MethodInfo m) =>
        m.IsSpecialName
        || typeof(IPurchaseDelegate).IsAssignableFrom(m.DeclaringType) && typeof(IPurchaseDelegate).GetMethod(m.Name) != null
        || m.DeclaringType == typeof(UIReady) && m.Name == nameof(UIReady.OnSuccessBuyCoin)
        || m.DeclaringType == typeof(GameStateEnd) && m.Name == nameof(GameStateEnd.OnBuyReviveLifeSuccess);

    /// <summary>
    /// Enum parameters are parsed by member name. Other types go through ChangeType with the
    /// invariant culture, so "1.5" becomes a float 1.5.
    /// </summary>
    static object Convert(string s, Type t) =>
        t.IsEnum ? Enum.Parse(t, s) : System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);

    /// <summary>The open screens with their visible texts, then the state of the run.</summary>
    public static string Show()
    {
        var sb = new System.Text.StringBuilder();
        var ui = UI.Instance;
        // Several UI fields can hold the same screen, as ready, readyNew and
        // ready_BestScoreUIClassic do in Scenes.Main. The set lists each GameObject once, under
        // the first field name.
        var seen = new HashSet<GameObject>();
        if (ui != null)
            foreach (var f in typeof(UI).GetFields())
            {
                // Skips fields that hold no Component, destroyed components (by Unity's bool
                // test), inactive screens and screens already listed.
                if (!(f.GetValue(ui) is Component screen) || !screen || !screen.gameObject.activeInHierarchy || !seen.Add(screen.gameObject)) continue;
                // Every Text and TMP_Text under the screen gives "name=text". Empty texts are
                // dropped, and the rest are joined with " | ".
                var texts = screen.GetComponentsInChildren<Component>()
                    .Select(c => c is Text t ? (c.name, t.text) : c is TMPro.TMP_Text tm ? (c.name, tm.text) : (null, null))
                    .Where(t => !string.IsNullOrEmpty(t.Item2)).Select(t => t.Item1 + "=" + t.Item2);
                sb.AppendLine($"screen {screen.GetType().Name} ({f.Name}): " + string.Join(" | ", texts));
            }
        var gc = GameController.Instance;
        // Without a GameController, or when none of its three checks holds, the state is "-".
        string state = gc == null ? "-" : gc.IsReady() ? "READY" : gc.IsPlaying() ? "PLAYING" : gc.IsEnd() ? "END" : "-";
        var info = GameInfo.Instance;
        // Each further part is printed only when its singleton exists, so the line still works in
        // the Ready scene.
        sb.AppendLine($"scene {Engine.ActiveScene} state {state} mode {GameLogic.gameMode}" +
            (info == null ? "" : $" score {(int)info.Score} best {info.BestScore} coins {info.Coin} lives {info.ReviveLife}") +
            (Player.Instance == null ? "" : $" track {Player.Instance.Track} colour {Player.Instance.sphere.tag} live {Player.Instance.IsLive}") +
            (SkinManager.Instance == null ? "" : $" skin {SkinManager.Instance.skinId} road {RoadManager.Instance.roadId} tail {TailManager.Instance?.tailId}"));
        return sb.ToString();
    }
}
