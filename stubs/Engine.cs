// Stand-in for the Unity engine's core (UnityEngine): objects, components, the frame loop with
// coroutines, scene loading, input, PlayerPrefs and Resources. Plain: it draws nothing. Player plays
// the part of Unity's player; the host registers the scenes with it and runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Runs the frames, loads the scenes the host registers and keeps the objects alive.</summary>
    public static class Player
    {
        /// <summary>Virtual seconds per frame; WaitForSeconds and tweens count them.</summary>
        public const float FrameTime = 0.05f;
        public static float time;
        public static bool quitRequested;

        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Action> later = new List<Action>();
        static object pendingLoad;

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>Drops every object, scene, coroutine and pending call (tests start from here).</summary>
        public static void Reset()
        {
            scenes.Clear();
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            coroutines.Clear();
            later.Clear();
            pendingLoad = null;
            quitRequested = false;
            Input.keys.Clear();
        }

        /// <summary>Loads a scene at once, as the player does with the first one.</summary>
        public static void Load(object scene)
        {
            var index = scene is int i ? i : scenes.FindIndex(s => s.name == (string)scene);
            if (index < 0 || index >= scenes.Count)
                throw new ArgumentException("Scene not in the build: " + scene);
            // Objects left behind are only flagged and dropped; no OnDisable or OnDestroy reaches
            // them, unlike Unity, which sends both when a scene change destroys an object.
            objects.FindAll(o => !o.transform.root.gameObject.persistent).ForEach(o => o.destroyed = true);
            objects.RemoveAll(o => o.destroyed);
            coroutines.RemoveAll(c => !c.owner.gameObject.Alive);
            Application.loadedLevel = index;
            Application.loadedLevelName = scenes[index].name;
            scenes[index].build();
        }

        internal static void LoadAtEndOfFrame(object scene) => pendingLoad = scene;

        internal static void Later(Action action) => later.Add(action);

        /// <summary>A prefab: an object outside any scene, only copied by Instantiate.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.prefab = true;
            return go;
        }

        /// <summary>The objects of the loaded scene and the persistent ones.</summary>
        public static IEnumerable<GameObject> Objects => objects.Where(o => o.Alive).ToList();

        static IEnumerable<MonoBehaviour> Behaviours(bool started) =>
            Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>())
                .Where(b => b.enabled && b.started == started).ToList();

        public static bool Pending =>
            pendingLoad != null || later.Count > 0 || coroutines.Count > 0 || Behaviours(false).Any()
            || Behaviours(true).OfType<UITweener>().Any();

        /// <summary>One frame: Start, Update, coroutines, calls put off to it, LateUpdate, then a load.</summary>
        public static void Frame()
        {
            time += FrameTime;
            for (var fresh = Behaviours(false); fresh.Any(); fresh = Behaviours(false))
                foreach (var b in fresh)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (var b in Behaviours(true))
                Call(b, "Update");
            // Coroutines step here even when their owner's object is inactive; Unity stops the
            // coroutines of a behaviour whose object is deactivated.
            foreach (var c in coroutines.ToList())
                if (c.Ready) c.Step();
            var calls = later.ToList();
            later.Clear();
            calls.ForEach(a => a());
            foreach (var b in Behaviours(true))
                Call(b, "LateUpdate");
            Input.keys.Clear();
            if (pendingLoad != null)
            {
                var scene = pendingLoad;
                pendingLoad = null;
                Load(scene);
            }
        }

        /// <summary>Calls a message by name, as SendMessage does, if the component has it.</summary>
        internal static bool Call(Component target, string method, params object[] args)
        {
            MethodInfo m = null;
            for (var t = target.GetType(); m == null && t != null; t = t.BaseType)
                m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, args.Select(a => a.GetType()).ToArray(), null);
            if (m == null) return false;
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        /// <summary>Sends a message to every active object, like OnApplicationPause from the system.</summary>
        public static void Broadcast(string method, params object[] args)
        {
            foreach (var o in Objects.Where(o => o.activeInHierarchy))
                o.SendMessage(method, args);
        }

        internal static void Add(Coroutine c) => coroutines.Add(c);
        internal static void Remove(Coroutine c) => coroutines.Remove(c);
    }

    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original) where T : Object
        {
            var go = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = go.Copy(map, null);
            copy.name = go.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>().ToList())
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is object v && map.TryGetValue(v, out var mapped))
                            f.SetValue(c, mapped);
            // Awake runs on every cloned behaviour, including those on inactive objects; Unity
            // puts off Awake for an inactive object until it is first activated.
            foreach (var b in map.Values.OfType<MonoBehaviour>())
                Player.Call(b, "Awake");
            return (T)map[original];
        }

        public static void DontDestroyOnLoad(Object target)
        {
            (target as GameObject ?? (target as Component).gameObject).transform.root.gameObject.persistent = true;
        }

        internal Object Clone() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab, persistent, destroyed;
        bool active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Player.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public string tag = "Untagged";
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>In the loaded scene or persistent, and not part of a prefab.</summary>
        internal bool Alive => !destroyed && !transform.root.gameObject.destroyed && !transform.root.gameObject.prefab;

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent, unlike Unity's SetActive.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var own = GetComponent<T>();
            return own != null ? own : transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (Alive) Player.Call(c, "Awake");
            return c;
        }

        public void SendMessage(string method, params object[] args)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                Player.Call(b, method, args);
        }

        public static GameObject Find(string name) => Player.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        internal GameObject Copy(Dictionary<object, object> map, Transform parent)
        {
            var copy = new GameObject(name) { active = active, tag = tag };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (var c in components.Skip(1))
            {
                var cc = (Component)c.Clone();
                cc.gameObject = copy;
                if (cc is MonoBehaviour b) b.started = false;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in transform.children.ToList())
                child.gameObject.Copy(map, copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => GetComponent<T>() ?? (transform.parent == null ? default : transform.parent.GetComponentInParent<T>());
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform root => parent == null ? this : parent.root;

        public Vector3 position => parent == null ? localPosition
            : parent.position + new Vector3(localPosition.x * parent.lossyScale.x, localPosition.y * parent.lossyScale.y, localPosition.z * parent.lossyScale.z);

        Vector3 lossyScale => parent == null ? localScale
            : new Vector3(localScale.x * parent.lossyScale.x, localScale.y * parent.lossyScale.y, localScale.z * parent.lossyScale.z);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag in this stub; in Unity, setting enabled sends OnEnable or OnDisable to the
        /// behaviour.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine to its first yield at once; the rest runs on later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            Player.Add(c);
            c.Step();
            return c;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        float resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready => Player.time >= resumeAt - 1e-4f;

        internal void Step()
        {
            if (!routine.MoveNext())
            {
                Player.Remove(this);
                return;
            }
            // Any yielded value other than WaitForSeconds waits one frame, including a yielded
            // Coroutine; Unity resumes after a yielded Coroutine only once that coroutine has
            // finished.
            resumeAt = Player.time + Math.Max(routine.Current is WaitForSeconds w ? w.seconds : 0, Player.FrameTime);
        }
    }

    public static class Application
    {
        public static int loadedLevel;
        public static string loadedLevelName;

        public static void LoadLevel(int index) => Player.LoadAtEndOfFrame(index);
        public static void LoadLevel(string name) => Player.LoadAtEndOfFrame(name);

        public static void Quit()
        {
            Console.WriteLine("Application: quit");
            Player.quitRequested = true;
        }

        public static void OpenURL(string url) => Console.WriteLine("Application: open " + url);
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        /// <summary>Stand-in: the key goes down in the next frame.</summary>
        public static void Press(KeyCode key) => keys.Add(key);

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    /// <summary>Typed values, written as JSON to the file that Open names on every change.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        /// <summary>Stand-in: keeps the prefs in this file (read now if it exists), or in memory only for null.</summary>
        public static void Open(string path)
        {
            file = path;
            values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (var p in JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateObject())
                values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Save();
        }

        static void Set(string key, object value)
        {
            values[key] = value;
            Save();
        }

        public static void Save()
        {
            // Called after every Set and DeleteKey, so the file follows each change; Unity's
            // PlayerPrefs writes to disk on Save or when the application quits.
            if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    /// <summary>Text files under Resources/ beside the program.</summary>
    public static class Resources
    {
        public static Object Load(string path, Type type = null)
        {
            // The type argument is ignored and only a .txt file is found, always returned as a
            // TextAsset; Unity loads any asset under a Resources folder that matches the requested
            // type.
            var file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }
    }
}
