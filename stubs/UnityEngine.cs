// Stand-in for the game engine's scripting API (UnityEngine, UnityEngine.Events, UnityEngine.UI,
// UnityEngine.SceneManagement): not the engine. It holds the members the scripts call, behaving as the
// engine documents them, and the few hooks that the player in example/ uses to do the engine's part
// (invoke timers, key presses).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only drops a GameObject from the list that Find searches, and does so at once. Unity
        /// defers destruction to the end of the frame and also destroys a component passed to it,
        /// which this stub ignores.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                lock (GameObject.live)
                {
                    GameObject.live.Remove(gameObject);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        class Repeating
        {
            public string method;
            public float next;
            public float rate;
        }

        readonly List<Repeating> invokes = new List<Repeating>();
        readonly List<Repeating> added = new List<Repeating>();

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            lock (added)
            {
                added.Add(new Repeating { method = methodName, next = Time.time + time, rate = repeatRate });
            }
        }

        public void CancelInvoke(string methodName)
        {
            lock (added)
            {
                invokes.RemoveAll(r => r.method == methodName);
                added.RemoveAll(r => r.method == methodName);
            }
        }

        /// <summary>
        /// The host's frame hook: calls, by name, each repeating invoke that is due at Time.time.
        /// </summary>
        public void RunInvokes()
        {
            List<Repeating> due;
            lock (added)
            {
                invokes.AddRange(added);
                added.Clear();
                due = invokes.Where(r => r.next <= Time.time).ToList();
            }
            foreach (Repeating r in due)
            {
                r.next += r.rate;
                MethodInfo method = GetType().GetMethod(r.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + r.method + " couldn't be called.");
                    continue;
                }
                method.Invoke(this, null);
            }
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
    }

    public class Canvas : Behaviour
    {
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();

        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            lock (live)
            {
                live.Add(this);
            }
        }

        public Transform transform { get; }

        public static GameObject Find(string name)
        {
            lock (live)
            {
                return live.FirstOrDefault(g => g.name == name);
            }
        }

        public T GetComponent<T>() where T : class
        {
            lock (components)
            {
                return components.OfType<T>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns only this object's own components, since there is no hierarchy here. Unity also
        /// searches the children.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : class
        {
            lock (components)
            {
                return components.OfType<T>().ToArray();
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.name = name;
            component.gameObject = this;
            lock (components)
            {
                components.Add(component);
            }
            return component;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(string.Format(format, args), LogType.Log);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(string.Format(format, args), LogType.Error);
        }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.OnLog(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void OnLog(string text, LogType type)
        {
            logMessageReceived?.Invoke(text, string.Empty, type);
        }

        /// <summary>
        /// The folder the engine keeps the program's data in; PERSISTENT_DATA_PATH moves it.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "player");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only prints the address, where Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>
        /// Reads a live clock, so the value changes within a frame. Unity's Time.time stays fixed
        /// for the whole frame.
        /// </summary>
        public static float time
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }
    }

    public static class PlayerPrefs
    {
        static readonly object gate = new object();

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, int> Read()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();
        }

        public static int GetInt(string key)
        {
            lock (gate)
            {
                return Read().TryGetValue(key, out int value) ? value : 0;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (gate)
            {
                Dictionary<string, int> prefs = Read();
                prefs[key] = value;
                // Each SetInt rewrites the file at once. Unity keeps changes in memory until
                // PlayerPrefs.Save or quit.
                File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
            }
        }
    }

    public enum KeyCode
    {
        None,
        Return,
        Escape,
        Space
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> next = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            lock (pressed)
            {
                return pressed.Contains(key);
            }
        }

        /// <summary>
        /// The host's hook: the key counts as pressed down during the next frame.
        /// </summary>
        public static void PressForNextFrame(KeyCode key)
        {
            lock (pressed)
            {
                next.Add(key);
            }
        }

        /// <summary>
        /// The host's hook, called as a frame begins.
        /// </summary>
        public static void BeginFrame()
        {
            lock (pressed)
            {
                pressed.Clear();
                pressed.UnionWith(next);
                next.Clear();
            }
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
            }
        }
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }
            return value;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Fills the public fields of a new T whose names match the JSON keys exactly.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            T result = Activator.CreateInstance<T>();
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (document.RootElement.TryGetProperty(field.Name, out JsonElement value))
                    {
                        field.SetValue(result, value.Deserialize(field.FieldType));
                    }
                }
            }
            return result;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToList())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;

        public static void LoadScene(string sceneName)
        {
            // The name changes at once and nothing is loaded. Unity finishes loading the scene in
            // a later frame.
            active = new Scene { name = sceneName };
            Console.WriteLine("LoadScene: " + sceneName);
        }

        public static Scene GetActiveScene()
        {
            return active;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class InputField : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class ToggleGroup : MonoBehaviour
    {
    }

    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        bool on;

        /// <summary>
        /// Setting a new value runs the listeners, as a click does.
        /// </summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : MonoBehaviour
    {
        /// <summary>
        /// This is a plain field here, so setting it neither refreshes captionText nor raises an
        /// event, unlike Unity's property.
        /// </summary>
        public int value;
        public Text captionText = new Text();
    }
}
