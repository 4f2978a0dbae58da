// The example host: it does the part of Unity's player and editor that the scripts rely on. It loads
// "Home", then turns typed commands into the player's clicks, keys and axes and the engine's physics,
// visibility and edit-mode events, and shows what the scene holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads commands from standard input one line at a time. Each command becomes an Engine handle or
/// a direct change on the named scene objects, and the line is echoed first so the output reads as
/// a transcript. Start must run before any command because it registers the scene builders and asks
/// for Home. Names resolve through Each, exceptions thrown by scripts during clicks and calls are
/// logged through Guard, and Show, Inspect and Format print state by reflection.
/// </summary>
public static class Host
{
    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Execute(line);
        }
    }

    public static void Start()
    {
        // Number parses with the invariant culture anyway; this line makes the numbers printed by
        // Show, Inspect and Format use a dot whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Home");
        // One frame is stepped so that the first command finds Home in place.
        Engine.Step();
    }

    public static void Execute(string line)
    {
        Console.WriteLine("> " + line);
        // Empty entries are dropped, so extra spaces are harmless. A missing word, as in "wait"
        // alone, makes a[1] throw, and the catch below prints it.
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return;
        try
        {
            switch (a[0])
            {
                // Run turns seconds into whole frames, so "wait 1" steps 50 frames of 0.02 s.
                case "wait": Engine.Run(Number(a[1])); break;
                case "click": Each(a[1], g => Click(g.GetComponent<Button>())); break;
                // Step clears pressed keys at its end, so key steps one frame itself for scripts
                // to see the press. Hold and release only change the held set, and scripts react
                // at the next wait.
                case "key": Engine.Press(Key(a[1])); Engine.Step(); break;
                case "hold": Engine.Hold(Key(a[1]), true); break;
                case "release": Engine.Hold(Key(a[1]), false); break;
                case "axis": Engine.SetAxis(a[1], Number(a[2])); break;
                case "enter":
                // The message goes to every pair of matches: with two objects named Crate and one
                // Truck, "enter Crate Truck" handles two pairs.
                case "exit": Each(a[1], x => Each(a[2], y => Engine.Trigger(x, y, a[0] == "enter"))); break;
                case "hit": Each(a[1], x => Each(a[2], y => Engine.Collide(x, y, Number(a[3])))); break;
                case "push": Each(a[1], g => g.GetComponent<Rigidbody>().velocity = Vector(a)); break;
                case "move": Each(a[1], g => g.transform.position = Vector(a)); break;
                case "seen":
                case "unseen": Each(a[1], g => g.SendMessage(a[0] == "seen" ? "OnBecameVisible" : "OnBecameInvisible")); break;
                case "slide": Each(a[1], g => g.GetComponent<Slider>().value = Number(a[2])); break;
                case "pick": Each(a[1], g => g.GetComponent<TMP_Dropdown>().value = int.Parse(a[2])); break;
                case "call": Each(a[1], g => Call(g, a[2])); break;
                case "edit": Engine.EditMode = a[1] == "on"; break;
                case "show": Show(); break;
                case "inspect": Each(a[1], Inspect); break;
                default: Console.WriteLine($"unknown command: {a[0]}"); break;
            }
        }
        catch (Exception e)
        {
            // Bad numbers, missing words and unknown key names all land here. Matches that Each
            // had already handled keep their changes.
            Console.WriteLine($"cannot do that: {e.Message}");
        }
    }

    private static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    private static Vector3 Vector(string[] a) => new Vector3(Number(a[2]), Number(a[3]), Number(a[4]));
    private static KeyCode Key(string s) => Enum.Parse<KeyCode>(s);

    /// <summary>NAME is every live active object so named, NAME#k the k-th of them.</summary>
    private static void Each(string name, Action<GameObject> act)
    {
        var parts = name.Split('#');
        var found = Engine.Objects.Where(g => g.name == parts[0]).ToList();
        // Crate#2 gives Skip(1).Take(1), which keeps the second match. A k past the end finds
        // nothing, and #0 keeps the first, since Skip treats counts below one as zero.
        if (parts.Length > 1) found = found.Skip(int.Parse(parts[1]) - 1).Take(1).ToList();
        if (found.Count == 0) Console.WriteLine($"no object named {name}");
        found.ForEach(act);
    }

    private static void Click(Button button)
    {
        if (button == null) Console.WriteLine("not a button");
        else if (!button.interactable) Console.WriteLine($"{button.name} is locked");
        else Guard(button.onClick.Invoke);
    }

    /// <summary>An inspector button: a public method without arguments on the object's components.</summary>
    private static void Call(GameObject g, string method)
    {
        // Components are searched in their order on the object, and the first with a public
        // parameterless method of that name is used; inherited methods count.
        var found = g.GetComponents<Component>().Select(c => (c, m: c.GetType().GetMethod(method, Type.EmptyTypes))).FirstOrDefault(x => x.m != null);
        if (found.m == null) Console.WriteLine($"no method {method} on {g.name}");
        else Guard(() =>
        {
            object result = found.m.Invoke(found.c, null);
            if (found.m.ReturnType != typeof(void)) Console.WriteLine($"{method}: {Format(result)}");
        });
    }

    /// <summary>An exception from a script is logged, as Unity does, and the game goes on.</summary>
    private static void Guard(Action act)
    {
        try { act(); }
        catch (Exception e)
        {
            // Reflection wraps a script's exception in TargetInvocationException, so the inner one
            // is logged to show the script's own error.
            Engine.LogException(e is TargetInvocationException ? e.InnerException : e);
        }
    }

    private static void Show()
    {
        Console.WriteLine($"scene {Engine.SceneName}{(Time.timeScale == 0 ? " (paused)" : "")}, quality {QualitySettings.names[QualitySettings.GetQualityLevel()]}");
        foreach (var g in Engine.Objects)
        {
            foreach (var c in g.GetComponents<Component>())
            {
                switch (c)
                {
                    case TMP_Text t: Console.WriteLine($"text {g.name}: {t.text}"); break;
                    case Button b: Console.WriteLine($"button {g.name}{(b.interactable ? "" : " (locked)")}"); break;
                    case Slider s: Console.WriteLine($"slider {g.name}: {s.value:0.00}"); break;
                    case TMP_Dropdown d: Console.WriteLine($"dropdown {g.name}: {d.options[d.value].text}"); break;
                    case AudioSource s when s.isPlaying:
                        Console.WriteLine($"audio {g.name}: {s.clip.name}, pitch {s.pitch:0.00}, volume {s.volume:0.00}");
                        break;
                }
            }
        }
        if (Scenes.Mixer.GetFloat("MusicVolume", out float volume)) Console.WriteLine($"mixer MusicVolume: {volume:0.00} dB");
    }

    private static void Inspect(GameObject g)
    {
        var t = g.transform;
        Console.WriteLine($"{g.name}: position {t.position}, rotation {t.rotation}, {(g.activeInHierarchy ? "active" : "inactive")}, {t.childCount} children");
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (var c in g.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            var members = new Dictionary<string, string>();
            // Walks from the component's type up through its bases, stopping before Component.
            // DeclaredOnly lists each level's own members, so TryAdd keeps the most derived one
            // when two share a name.
            for (var type = c.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var f in type.GetFields(flags).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    members.TryAdd(f.Name, Format(f.GetValue(c)));
                foreach (var p in type.GetProperties(flags).Where(p => p.GetMethod?.IsPublic == true && p.GetIndexParameters().Length == 0))
                    members.TryAdd(p.Name, Format(p.GetValue(c)));
            }
            Console.WriteLine($"  {c.GetType().Name}: {string.Join(", ", members.Select(m => $"{m.Key}={m.Value}"))}");
        }
    }

    /// <summary>One level deep: objects by name, lists by their items, plain structs by their fields.</summary>
    private static string Format(object value, bool nested = false)
    {
        switch (value)
        {
            case null: return "null";
            case UnityEngine.Object o: return o ? o.name : "null";
            case string s: return s;
            // At most two decimals: 3.14159 prints 3.14 and 2 prints 2.
            case float f: return f.ToString("0.##");
            // Strings were matched above, so they don't print as characters. Inside a list, nested
            // is true, so an inner list falls through and prints only its type name.
            case IEnumerable e when !nested: return "[" + string.Join(", ", e.Cast<object>().Select(x => Format(x, true))) + "]";
        }
        var type = value.GetType();
        // A struct that is neither primitive nor enum and keeps ValueType's ToString prints its
        // public fields, each formatted one level down.
        if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.GetMethod("ToString", Type.EmptyTypes).DeclaringType == typeof(ValueType))
        {
            return "{" + string.Join(", ", type.GetFields().Select(f => $"{f.Name}={Format(f.GetValue(value), true)}")) + "}";
        }
        // Ints, enums and structs with their own ToString use ToString; reference types print
        // their type name.
        return type.IsValueType ? value.ToString() : type.Name;
    }
}
