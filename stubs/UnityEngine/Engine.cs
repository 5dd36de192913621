// Stand-in for the Unity engine: the frame loop that the host drives, the messages it sends by name,
// and the engine's small services (time, random numbers, log, input, preferences).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// Host side, not Unity API: runs frames, takes prefabs out of the scene, clears the scene.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Component> sleeping = new List<Component>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static bool running;

        /// <summary>
        /// Each call is one frame with exactly one FixedUpdate before physics and Update, unlike
        /// Unity, which runs as many FixedUpdate calls per frame as the elapsed time needs,
        /// possibly none.
        /// </summary>
        public static void Step()
        {
            running = true;
            try
            {
                Wake(new List<Component>(sleeping), true);
                foreach (MonoBehaviour b in Active<MonoBehaviour>())
                {
                    if (b.awake && !b.started)
                    {
                        b.started = true;
                        Send(b, "Start");
                    }
                }
                Broadcast("FixedUpdate");
                Physics.Step();
                Broadcast("Update");
                Broadcast("LateUpdate");
                GUI.labels.Clear();
                Broadcast("OnGUI");
                DestroyQueued();
                foreach (AudioSource source in Active<AudioSource>())
                {
                    source.Advance(0.02f);
                }
                Input.EndFrame();
            }
            finally
            {
                running = false;
            }
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>
        /// Destroys the whole scene and clears the engine's state, for the next test.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in scene)
            {
                destroyQueue.Add(go);
            }
            DestroyQueued();
            scene.Clear();
            sleeping.Clear();
            Physics.touching.Clear();
            GUI.labels.Clear();
            Input.SetKeys();
            Input.EndFrame();
            Time.timeScale = 1;
        }

        /// <summary>
        /// Takes a hierarchy out of the scene: it never wakes, updates, collides or is found, and can
        /// still be instantiated.
        /// </summary>
        public static GameObject Prefab(GameObject go)
        {
            go.inScene = false;
            scene.Remove(go);
            sleeping.RemoveAll(c => c.gameObject == go);
            foreach (Transform child in go.transform.children)
            {
                Prefab(child.gameObject);
            }
            return go;
        }

        internal static List<T> Active<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject go in scene.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is T && !c.destroyed)
                    {
                        found.Add((T)c);
                    }
                }
            }
            return found;
        }

        // Awake for each component whose object is active in the scene; the others wait for the next frame.
        internal static void Wake(List<Component> list, bool now)
        {
            foreach (Component c in list)
            {
                sleeping.Remove(c);
                if (now && c.gameObject.inScene && c.gameObject.activeInHierarchy)
                {
                    c.awake = true;
                }
                else
                {
                    sleeping.Add(c);
                }
            }
            foreach (Component c in list)
            {
                if (c.awake && !c.destroyed)
                {
                    Send(c, "Awake");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Active<MonoBehaviour>())
            {
                if (b.started && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Send(b, message);
                }
            }
        }

        // To every script on the object, as long as the object is active.
        internal static void SendTo(GameObject go, string message, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed && go.activeInHierarchy)
                {
                    Send(c, message, arg);
                }
            }
        }

        // Found by name through the class hierarchy, private ones too, most derived first.
        static void Send(Component c, string message, params object[] args)
        {
            Type type = c.GetType();
            string key = type.FullName + "." + message + args.Length;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (m.Name == message && m.GetParameters().Length == args.Length)
                        {
                            method = m;
                        }
                    }
                }
                methods[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (obj is GameObject)
                {
                    DestroyObject((GameObject)obj);
                }
                else if (!obj.destroyed)
                {
                    DestroyComponent((Component)obj);
                }
            }
        }

        static void DestroyObject(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyObject(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
            go.transform.SetParent(null);
            scene.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.awake)
            {
                Send(c, "OnDestroy");
            }
            c.destroyed = true;
            sleeping.Remove(c);
            if (!(c is Transform))
            {
                c.gameObject.components.Remove(c);
            }
        }

        // Unity's clone: fresh components, public values, objects and arrays of objects copied, references
        // into the original hierarchy pointed at their clones, delegates left out; the clone wakes at once.
        internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
        {
            GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = Clone(source, map);
            clone.name = source.name + "(Clone)";
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation;
            }
            List<Component> added = new List<Component>();
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields((Component)pair.Key, (Component)pair.Value, map);
                    added.Add((Component)pair.Value);
                }
            }
            Wake(added, true);
            return map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.activeSelf = source.activeSelf;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    map[c] = go.Attach(c.GetType());
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Clone(child.gameObject, map).transform.SetParent(go.transform);
            }
            return go;
        }

        /// <summary>
        /// Only public fields are copied, and among reference types only Objects and arrays of
        /// Objects. Private fields marked SerializeField, lists, and arrays of plain values are not
        /// carried over, and FillEmptyFields then leaves those lists and arrays empty. Unity, by
        /// contrast, copies every serialized field.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type type = field.FieldType;
                object value = field.GetValue(from);
                if (type.IsValueType || type == typeof(string))
                {
                    field.SetValue(to, value);
                }
                else if (typeof(Object).IsAssignableFrom(type))
                {
                    field.SetValue(to, Remap(value, map));
                }
                else if (value is Array && typeof(Object).IsAssignableFrom(type.GetElementType()))
                {
                    Array array = (Array)((Array)value).Clone();
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(Remap(array.GetValue(i), map), i);
                    }
                    field.SetValue(to, array);
                }
            }
            FillEmptyFields(to);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            return value is Object && map.TryGetValue((Object)value, out mapped) ? mapped : value;
        }

        // As Unity's serializer does: public strings, arrays and lists are never null.
        internal static void FillEmptyFields(Component c)
        {
            foreach (FieldInfo field in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type type = field.FieldType;
                if (field.GetValue(c) != null)
                {
                    continue;
                }
                if (type == typeof(string))
                {
                    field.SetValue(c, string.Empty);
                }
                else if (type.IsArray)
                {
                    field.SetValue(c, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(c, Activator.CreateInstance(type));
                }
            }
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float timeScale = 1;
        /// <summary>
        /// This is a fixed 0.02 seconds scaled by timeScale, unlike Unity, which measures the real
        /// length of the last frame. fixedDeltaTime is read-only here, where Unity lets scripts set
        /// it.
        /// </summary>
        public static float deltaTime { get { return 0.02f * timeScale; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
        /// <summary>
        /// Counts from when this class is initialized, not from application start as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // The top is excluded for whole numbers and included for floats, as in Unity.
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (v.sqrMagnitude > 1);
                return v;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        /// <summary>
        /// Here the context object is ignored, and output goes to standard error. Unity uses the
        /// context to point at that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
    }

    public static class Application
    {
        /// <summary>The host may set it.</summary>
        public static int loadedLevel;
    }

    public enum KeyCode
    {
        /// <summary>
        /// Members are numbered from 0 in this order, so their int values differ from Unity's,
        /// where Space is 32. Only the names match.
        /// </summary>
        None, Space, W, A, S, D, LeftControl, LeftAlt, LeftShift
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();

        /// <summary>Host side, not Unity API: the keys held from the next frame on.</summary>
        public static void SetKeys(params KeyCode[] keys) { held = new HashSet<KeyCode>(keys); }

        internal static void EndFrame() { heldBefore = new HashSet<KeyCode>(held); }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldBefore.Contains(key); }

        /// <summary>
        /// Returns -1, 0 or 1 at once from held keys, with no smoothing, and any name other than
        /// "Horizontal" reads W and S. Unity smooths the value and throws for an axis that is not
        /// set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Horizontal")
            {
                return (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0);
            }
            return (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0);
        }

        public static bool GetButton(string buttonName) { return GetKey(Button(buttonName)); }
        public static bool GetButtonDown(string buttonName) { return GetKeyDown(Button(buttonName)); }

        /// <summary>
        /// An unknown name maps to KeyCode.None, so the button reads as never pressed, whereas
        /// Unity throws for an undefined button.
        /// </summary>
        static KeyCode Button(string buttonName)
        {
            switch (buttonName)
            {
                case "Fire1": return KeyCode.LeftControl;
                case "Fire2": return KeyCode.LeftAlt;
                case "Fire3": return KeyCode.LeftShift;
                default: return KeyCode.None;
            }
        }
    }

    /// <summary>
    /// Kept in memory, read from and written by Save to a file in the working folder.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FileName))
                    {
                        foreach (string line in File.ReadAllLines(FileName))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                values[line.Substring(0, tab)] = line.Substring(tab + 1);
                            }
                        }
                    }
                }
                return values;
            }
        }

        static string Get(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            float value;
            return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key) ?? defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                lines.Add(pair.Key + "\t" + pair.Value);
            }
            File.WriteAllLines(FileName, lines);
        }
    }
}
