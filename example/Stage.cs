// The player's stage: the engine's part, and no more. It builds one screen as its scene would (a
// GameObject with the screen's component, an object for each of its UI fields, a filled instance for
// each public field of a serializable class, and the objects the screen finds by plain names), calls
// Awake and Start, runs frames, and carries out typed commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Crosstales.Common.Util;
using Crosstales.FB;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public sealed class Stage
{
    /// <summary>
    /// Instance members of any access, so private Awake methods and private SerializeField fields
    /// are found; static members are left out.
    /// </summary>
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // the objects that each screen finds with GameObject.Find under plain names
    static readonly Dictionary<string, (string name, Type type)[]> FoundObjects = new Dictionary<string, (string, Type)[]>
    {
        // Keyed by the name given to Load; a screen with no entry gets no extra objects. Each name
        // becomes a GameObject holding one component of the listed type.
        ["Zerobouncetest"] = new[] { ("startpanel", typeof(Canvas)), ("pleasewaitpanel", typeof(Canvas)), ("donepanel", typeof(Canvas)) },
        ["Voilanorberttest"] = new[] { ("startpanel", typeof(Canvas)), ("pleasewaitpanel", typeof(Canvas)), ("donepanel", typeof(Canvas)) },
        ["People"] = new[] { ("PeopleHeadingCanvas", typeof(Canvas)), ("PeopleCanvas", typeof(Canvas)), ("PeopleJobTitleLocationCanvas", typeof(Canvas)), ("PeopleDomainCanvas", typeof(Canvas)), ("ContToggleGroup", typeof(ToggleGroup)), ("ContToggleGroup2", typeof(ToggleGroup)), ("UploadCanvas", typeof(Canvas)) },
    };

    /// <summary>
    /// Every object this stage made: the screen's root first, which Show skips, then one per field,
    /// then the found objects. Unload destroys them all.
    /// </summary>
    readonly List<GameObject> objects = new List<GameObject>();

    public MonoBehaviour Screen { get; private set; }

    /// <summary>
    /// Builds the screen named by its class, then calls its Awake and Start.
    /// </summary>
    public static Stage Load(string screenName)
    {
        // Only this assembly is searched, and GetType needs the full type name, so a screen inside
        // a namespace must be named with it.
        Type type = typeof(AppConfig).Assembly.GetType(screenName);
        if (type == null || !typeof(MonoBehaviour).IsAssignableFrom(type))
        {
            throw new ArgumentException("No screen named " + screenName);
        }
        Stage stage = new Stage();
        GameObject root = stage.Make(screenName);
        stage.Screen = (MonoBehaviour)Add(root, type);
        foreach (FieldInfo field in type.GetFields(Members))
        {
            // Public or SerializeField fields of a Component type each get their own GameObject,
            // named after the field, holding a fresh component of the field's declared type.
            bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
            if (serialized && typeof(Component).IsAssignableFrom(field.FieldType))
            {
                field.SetValue(stage.Screen, Add(stage.Make(field.Name), field.FieldType));
            }
            else if (field.IsPublic && field.FieldType.IsClass && field.FieldType.IsDefined(typeof(SerializableAttribute)) && field.FieldType.Assembly != typeof(object).Assembly && field.GetValue(stage.Screen) == null)
            {
                // Only still-null fields get an instance, so field initializers are kept; a class
                // without a parameterless constructor makes Activator throw out of Load.
                field.SetValue(stage.Screen, Activator.CreateInstance(field.FieldType));
            }
        }
        // These are made before Awake, so GameObject.Find in Awake or Start already sees them.
        if (FoundObjects.TryGetValue(screenName, out (string name, Type type)[] found))
        {
            foreach ((string name, Type objectType) in found)
            {
                Add(stage.Make(name), objectType);
            }
        }
        // Each message runs under Run, so a throwing Awake is logged and Start still runs.
        stage.Call("Awake");
        stage.Call("Start");
        return stage;
    }

    GameObject Make(string name)
    {
        GameObject gameObject = new GameObject(name);
        objects.Add(gameObject);
        return gameObject;
    }

    static Component Add(GameObject gameObject, Type type)
    {
        return (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(gameObject, null);
    }

    /// <summary>
    /// Calls one of the screen's engine messages, if it has it; an exception is logged, as the engine logs it.
    /// </summary>
    public void Call(string message)
    {
        // Only a parameterless method with this exact name matches; a screen without it is
        // skipped.
        MethodInfo method = Screen.GetType().GetMethod(message, Members, null, Type.EmptyTypes, null);
        if (method != null)
        {
            Run(() => method.Invoke(Screen, null));
        }
    }

    /// <summary>
    /// Logs and swallows every exception, so a failing message or pressed method never stops the
    /// frame loop. Invoke wraps what the method threw, hence the inner exception is logged.
    /// </summary>
    static void Run(Action action)
    {
        try
        {
            action();
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void Frame()
    {
        // The input frame begins before Update. Update and RunInvokes each run under Run, so a
        // throwing Update still lets the pending invokes run.
        Input.BeginFrame();
        Call("Update");
        Run(Screen.RunInvokes);
    }

    public void Wait(double seconds)
    {
        // Runs at least one frame, even for zero seconds; with 20 ms of sleep per frame, 'wait 1'
        // runs at most about 50 frames.
        Stopwatch clock = Stopwatch.StartNew();
        do
        {
            Frame();
            Thread.Sleep(20);
        }
        while (clock.Elapsed.TotalSeconds < seconds);
    }

    /// <summary>
    /// Ends the scene: the screen's OnDestroy runs and its objects go.
    /// </summary>
    public void Unload()
    {
        Call("OnDestroy");
        objects.ForEach(UnityEngine.Object.Destroy);
    }

    T Find<T>(string name) where T : class
    {
        // A missing object and an object without a T component both throw ArgumentException, which
        // Program prints as a failed command.
        T component = GameObject.Find(name)?.GetComponent<T>();
        if (component == null)
        {
            throw new ArgumentException("No " + typeof(T).Name + " named " + name);
        }
        return component;
    }

    /// <summary>
    /// Carries out one typed command; false when the command was quit.
    /// </summary>
    public bool Execute(string line, out Stage next)
    {
        // Set first, so every command but load leaves the caller on this stage.
        next = this;
        // Splits off the command word. The rest keeps its inner spaces for type and answer, and is
        // split again into args for the other commands. A blank line does nothing.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        string rest = words.Length > 1 ? words[1] : string.Empty;
        string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "type":
                // The text is everything after the field name, trimmed: 'type Name Ann  Lee' puts
                // 'Ann  Lee' into the InputField found under 'Name'.
                Find<InputField>(args[0]).text = rest.Substring(args[0].Length).Trim();
                break;
            case "toggle":
                // Any second word other than exactly 'on' turns the toggle off.
                Find<Toggle>(args[0]).isOn = args[1] == "on";
                break;
            case "select":
                Dropdown dropdown = Find<Dropdown>(args[0]);
                // The caption is set apart from the value: 'select Country 2 United Kingdom' gives
                // value 2 and caption 'United Kingdom', whatever option 2 is.
                dropdown.value = int.Parse(args[1], CultureInfo.InvariantCulture);
                dropdown.captionText.text = string.Join(" ", args.Skip(2));
                break;
            case "key":
                // Key names match without regard to case; an unknown name throws.
                Input.PressForNextFrame(Enum.Parse<KeyCode>(args[0], true));
                break;
            case "press":
                Press(args[0], args.Skip(1).ToArray());
                break;
            case "answer":
                Singleton<FileBrowser>.Instance.Answer = rest;
                break;
            case "wait":
                Wait(double.Parse(args[0], CultureInfo.InvariantCulture));
                break;
            case "show":
                Show();
                break;
            case "load":
                // The old screen's OnDestroy runs before the new screen's Awake.
                Unload();
                next = Load(args[0]);
                break;
            case "quit":
                // Only OnApplicationQuit runs, not Unload; false makes Program return 0.
                Call("OnApplicationQuit");
                return false;
            default:
                Console.WriteLine("Commands: type FIELD TEXT, toggle FIELD on|off, select FIELD INDEX CAPTION, key KEY, press METHOD [ARG...], answer PATH, wait SECONDS, show, load SCREEN, quit");
                break;
        }
        return true;
    }

    /// <summary>
    /// Calls a public method of the screen with string arguments, as a button does.
    /// </summary>
    void Press(string name, string[] args)
    {
        // Public methods only, static ones included. Among overloads with the same argument count,
        // the first one that GetMethods returns wins.
        MethodInfo method = Screen.GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
        if (method == null)
        {
            Console.WriteLine("The screen has no public method " + name + " taking " + args.Length + " arguments.");
            return;
        }
        // Converts with the invariant culture, so 'press SetRate 0.5' passes 0.5 to a double. This
        // runs outside Run, so a bad argument reaches Program as a failed command, while an
        // exception from inside the method is only logged.
        object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        Run(() =>
        {
            object result = method.Invoke(Screen, values);
            if (method.ReturnType != typeof(void))
            {
                Console.WriteLine(name + " = " + result);
            }
        });
    }

    public void Show()
    {
        foreach (GameObject gameObject in objects.Skip(1))
        {
            // Each line joins what Describe says of every component in the object and its
            // children, dropping the components it returns null for.
            string state = string.Join(" ", gameObject.GetComponentsInChildren<Component>().Select(Describe).Where(s => s != null));
            Console.WriteLine(gameObject.name + ": " + state + " at " + gameObject.transform.localPosition);
        }
    }

    static string Describe(Component component)
    {
        // The first matching case wins.
        switch (component)
        {
            case Text text:
                return "text \"" + text.text + "\"";
            case InputField input:
                return "input \"" + input.text + "\"";
            case Toggle toggle:
                return toggle.isOn ? "on" : "off";
            case Dropdown dropdown:
                return "selected " + dropdown.value + " \"" + dropdown.captionText.text + "\"";
            case Canvas canvas:
                return canvas.enabled ? "enabled" : "disabled";
            case UIWidgets.ProgressbarDeterminateBase bar:
                return "value " + bar.Value;
            case UIWidgets.Examples.LVInputFields list:
                return list.DataSource.Count + " items" + (list.DataSource.Count > 0 ? ":\n" + list.GetDebugInfo() : string.Empty);
            default:
                return null;
        }
    }
}
