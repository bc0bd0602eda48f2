// The start: does Unity's part for the game's scripts and nothing more. It registers the scene
// table, loads the first scene and runs the frame loop in real time, printing the log, each scene
// change and each dialog that opens or closes. Typed commands on standard input stand for a
// player's touches and for what the Android side would send.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program
{
    private const string Help =
        "commands: load <Scene> | call <Component>[#N] <Method> [args...] | tap <Component>[#N][/child] [x y] | " +
        "click <x> <y> | back | wait <seconds> | quit";

    private static readonly BlockingCollection<string> commands = new BlockingCollection<string>();
    private static volatile bool quit;
    private static Dialog[] dialogs = new Dialog[0];

    public static int Main(string[] args)
    {
        Application.logMessageReceived += (message, stack, type) =>
            Console.WriteLine(type == LogType.Log ? message : "[" + type + "] " + message + (type == LogType.Exception ? "\n" + stack : ""));
        Application.quitting += () => quit = true;
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("== scene " + scene.name);
        Scenes.Register();
        Console.WriteLine(Help);

        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        SceneManager.LoadScene(Scenes.First);
        float waitUntil = 0f;
        while (!quit)
        {
            FrameLoop.Tick(FrameLoop.DefaultFrameTime);
            ReportDialogs();
            Thread.Sleep((int)(FrameLoop.DefaultFrameTime * 1000));
            if (Time.realtimeSinceStartup < waitUntil)
            {
                continue;
            }
            if (commands.TryTake(out string command))
            {
                waitUntil = Run(command);
            }
            else if (commands.IsCompleted)
            {
                break;
            }
        }
        return 0;
    }

    private static float Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return 0f;
        }
        Console.WriteLine("> " + line.Trim());
        try
        {
            switch (words[0])
            {
                case "load":
                    SceneManager.LoadScene(words[1]);
                    break;
                case "call":
                    Call(Find(words[1]), words[2], words.Skip(3).ToArray());
                    break;
                case "tap":
                    Tap(Find(words[1]), words.Length > 3 ? new Vector2(Float(words[2]), Float(words[3])) : (Vector2?)null);
                    break;
                case "click":
                    Click(new Vector2(Float(words[1]), Float(words[2])));
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "wait":
                    return Time.realtimeSinceStartup + Float(words[1]);
                case "quit":
                    quit = true;
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("! " + (e is TargetInvocationException t ? t.InnerException : e));
        }
        return 0f;
    }

    /// <summary>Prints each dialog that opens or closes, as the player would see it.</summary>
    private static void ReportDialogs()
    {
        Dialog[] live = UnityEngine.Object.FindObjectsOfType<Dialog>();
        foreach (Dialog d in live.Except(dialogs, ReferenceEqualityComparer.Instance))
        {
            Console.WriteLine("== dialog " + d.GetType().Name);
        }
        foreach (Dialog d in dialogs.Except(live, ReferenceEqualityComparer.Instance))
        {
            Console.WriteLine("== dialog " + d.GetType().Name + " closed");
        }
        dialogs = live;
    }

    private static float Float(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The live component of that type; "Type#N" picks the N-th of several (from 1), and
    /// "Type/child/path" the object of that name under it (a button a dialog holds, say).
    /// </summary>
    private static Component Find(string name)
    {
        int slash = name.IndexOf('/');
        if (slash > 0)
        {
            Transform child = Find(name.Substring(0, slash)).transform.Find(name.Substring(slash + 1));
            return child != null ? child : throw new ArgumentException("no " + name);
        }
        string[] parts = name.Split('#');
        int index = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) - 1 : 0;
        Component found = UnityEngine.Object.FindObjectsOfType<Component>().Where(c => c.GetType().Name == parts[0]).ElementAtOrDefault(index);
        if (found == null)
        {
            throw new ArgumentException("no live " + name);
        }
        return found;
    }

    /// <summary>Calls a handler by name, as a wired button or a message from Android does.</summary>
    private static void Call(Component target, string method, string[] args)
    {
        MethodInfo m = null;
        for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
        {
            m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
        }
        if (m == null)
        {
            throw new ArgumentException(target.GetType().Name + " has no " + method + " taking " + args.Length + " arguments");
        }
        ParameterInfo[] ps = m.GetParameters();
        object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        m.Invoke(target, values);
    }

    private static object Convert(string s, Type type)
    {
        if (type.IsEnum)
        {
            return Enum.Parse(type, s);
        }
        return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }

    /// <summary>Delivers pointer down, up and click to the component's object at a screen point.</summary>
    private static void Tap(Component target, Vector2? at)
    {
        Vector2 position = at ?? (Vector2)target.transform.position;
        var data = new PointerEventData(EventSystem.current) { position = position, pressPosition = position };
        Component[] handlers = target.GetComponents<Component>();
        foreach (IPointerDownHandler h in handlers.OfType<IPointerDownHandler>())
        {
            h.OnPointerDown(data);
        }
        foreach (IPointerUpHandler h in handlers.OfType<IPointerUpHandler>())
        {
            h.OnPointerUp(data);
        }
        foreach (IPointerClickHandler h in handlers.OfType<IPointerClickHandler>())
        {
            h.OnPointerClick(data);
        }
    }

    /// <summary>Presses and releases the mouse at a screen point over two frames.</summary>
    private static void Click(Vector2 at)
    {
        Input.SetMouse(at, true);
        FrameLoop.Tick(FrameLoop.DefaultFrameTime);
        Input.SetMouse(at, false);
    }
}
