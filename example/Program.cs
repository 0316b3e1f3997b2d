// The start of "Tug of Magic", standing in for the Unity player: it registers the scenes, loads the first one
// and passes the player's actions, read from standard input one a line, to the game:
//   wait S | click NAME | call NAME METHOD [ARG ...] | show NAME | list [TEXT] | drag DX DY | pinch D | key Escape | quit
// The first scene is "MainMenuScene", or the one named by the first argument (as the editor plays any scene).
// A name that several objects share is told apart as NAME#2, NAME#3 ... (as `list` shows them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Host.Boot(args.Length > 0 ? args[0] : MainMenuLogic.MainMenuSceneName);
        Host.Step();
        string line;
        while (!Host.HasQuit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Act(line.Trim());
            }
            catch (Exception e)
            {
                // The scripts' own errors are logged by the engine; what gets here is an action that can't be read.
                Console.WriteLine("Can't do \"" + line.Trim() + "\": " + (e is IndexOutOfRangeException ? "a value is missing." : e.Message));
            }
        }

        Application.Quit();
    }

    /// <summary>Carries out one of the player's actions.</summary>
    public static void Act(string line)
    {
        var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        var action = words.Length > 0 ? words[0] : string.Empty;
        var rest = words.Length > 1 ? line.Substring(action.Length).Trim() : string.Empty;
        var target = action == "click" || action == "show" ? Find(rest) : null;
        if ((action == "click" || action == "show") && target == null)
        {
            Console.WriteLine("No object called " + rest);
            return;
        }

        switch (action)
        {
            case "wait":
                Host.Run(Number(words[1]));
                break;
            case "click":
                Host.Click(target);
                Host.Run(0.1f);
                break;
            case "call":
                Call(words.Skip(1).ToArray());
                break;
            case "show":
                Show(target);
                break;
            case "list":
                Console.WriteLine(string.Join(Environment.NewLine, Named().Select(n => n.Key).Where(n => n.Contains(rest))));
                break;
            case "drag":
                Host.Drag(Number(words[1]), Number(words[2]));
                Host.Run(0.5f);
                break;
            case "pinch":
                Host.Pinch(Number(words[1]));
                Host.Run(0.5f);
                break;
            case "key":
                Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                Host.Step();
                break;
            case "quit":
                Application.Quit();
                break;
            case "":
                break;
            default:
                Console.WriteLine("Unknown action: " + line);
                break;
        }
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>The scene's objects by name, a name that several share numbered from its second on.</summary>
    private static List<KeyValuePair<string, GameObject>> Named()
    {
        var seen = new Dictionary<string, int>();
        var named = new List<KeyValuePair<string, GameObject>>();
        foreach (var o in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            seen[o.name] = seen.TryGetValue(o.name, out var count) ? count + 1 : 1;
            named.Add(new KeyValuePair<string, GameObject>(seen[o.name] == 1 ? o.name : o.name + "#" + seen[o.name], o.gameObject));
        }

        return named;
    }

    private static GameObject Find(string name)
    {
        return Named().FirstOrDefault(n => n.Key == name).Value;
    }

    /// <summary>Fires a dfGUI event binding: the longest leading words that name an object, then the method and its arguments.</summary>
    private static void Call(string[] words)
    {
        for (var n = words.Length - 1; n > 0; n--)
        {
            var target = Find(string.Join(" ", words.Take(n)));
            if (target == null)
            {
                continue;
            }

            foreach (var script in target.GetComponents<MonoBehaviour>())
            {
                var method = script.GetType().GetMethod(words[n], BindingFlags.Public | BindingFlags.Instance);
                if (method != null)
                {
                    var args = new Queue<string>(words.Skip(n + 1));
                    try
                    {
                        var result = method.Invoke(script, method.GetParameters().Select(p => Argument(p.ParameterType, target, args)).ToArray());
                        if (method.ReturnType != typeof(void))
                        {
                            Console.WriteLine(result);
                        }
                    }
                    catch (TargetInvocationException e)
                    {
                        Console.Error.WriteLine(e.InnerException);
                    }

                    return;
                }
            }
        }

        Console.WriteLine("No such object or method: " + string.Join(" ", words));
    }

    /// <summary>A word parsed to the parameter's type; a component parameter gets it from the object that the leading words name, or else from the called object.</summary>
    private static object Argument(Type type, GameObject target, Queue<string> args)
    {
        if (typeof(Component).IsAssignableFrom(type))
        {
            var owner = target;
            for (var n = args.Count; n > 0; n--)
            {
                var named = Find(string.Join(" ", args.Take(n)));
                if (named != null)
                {
                    owner = named;
                    for (; n > 0; n--)
                    {
                        args.Dequeue();
                    }
                }
            }

            return owner.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType);
        }

        return args.Count > 0 ? Convert.ChangeType(args.Dequeue(), type, CultureInfo.InvariantCulture) : (type.IsValueType ? Activator.CreateInstance(type) : null);
    }

    /// <summary>Prints the public fields and properties of the object's scripts, static ones included.</summary>
    private static void Show(GameObject target)
    {
        foreach (var script in target.GetComponents<MonoBehaviour>())
        {
            Console.WriteLine("[" + script.GetType().Name + "]");
            const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var type = script.GetType();
            foreach (var field in type.GetFields(Flags).Where(f => !f.IsLiteral))
            {
                Console.WriteLine("  " + field.Name + " = " + Text(field.GetValue(field.IsStatic ? null : script)));
            }

            foreach (var property in type.GetProperties(Flags).Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.DeclaringType != typeof(Component) && p.DeclaringType != typeof(Behaviour) && p.DeclaringType != typeof(UnityEngine.Object)))
            {
                object value;
                try
                {
                    value = property.GetValue(property.GetGetMethod().IsStatic ? null : script);
                }
                catch (TargetInvocationException e)
                {
                    value = e.InnerException.GetType().Name;
                }

                Console.WriteLine("  " + property.Name + " = " + Text(value));
            }
        }
    }

    private static string Text(object value)
    {
        return value is System.Collections.IEnumerable list && !(value is string)
            ? "[" + string.Join(", ", list.Cast<object>().Select(Text)) + "]"
            : value == null ? "null" : value.ToString();
    }
}
