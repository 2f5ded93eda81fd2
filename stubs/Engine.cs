// Stand-in for the Unity engine's core (UnityEngine): objects, components, messages, coroutines,
// Instantiate and Destroy, scenes, time, input and prefs, run frame by frame by a host (the player)
// through Engine. There is no renderer, audio or physics solver; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// The host's handle on the engine: scene registration, the frame step, and the queue that
    /// delivers the services' replies on a later frame.
    /// </summary>
    public static class Engine
    {
        static List<GameObject> _objects = new List<GameObject>();
        static List<Coroutine> _coroutines = new List<Coroutine>();
        static List<Object> _destroyQueue = new List<Object>();
        static List<Action> _replies = new List<Action>();
        static Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
        static Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static int _pendingScene = -1;
        static bool _loading;
        internal static int ActiveScene = -1;
        internal static int FrameCount;

        /// <summary>Exceptions thrown by scripts; logged and kept, as Unity's console does.</summary>
        public static List<Exception> Errors = new List<Exception>();

        public static IReadOnlyList<GameObject> Objects => _objects;

        public static void RegisterScene(int buildIndex, Action build) => _scenes[buildIndex] = build;

        internal static void Post(Action reply) => _replies.Add(reply);

        internal static void Add(GameObject go) => _objects.Add(go);

        internal static void LoadScene(int index) => _pendingScene = index;

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds; t += Time.deltaTime)
                Step();
        }

        /// <summary>One frame: replies, scene swap, Start, physics, Update, coroutines, end of
        /// frame, then the destroys of this frame.</summary>
        public static void Step()
        {
            FrameCount++;
            Time.time += Time.deltaTime;
            var replies = _replies.ToList();
            _replies.Clear();
            foreach (var reply in replies)
                Guard(reply);
            if (_pendingScene >= 0)
                SwapScene();

            var behaviours = LiveBehaviours().ToList();
            foreach (var mb in behaviours.Where(b => !b.started && b.isActiveAndEnabled))
            {
                mb.started = true;
                if (Send(mb, "Start") is IEnumerator routine)
                    mb.StartCoroutine(routine);
            }
            foreach (var body in _objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
                body.Simulate(Time.deltaTime);
            foreach (var mb in behaviours.Where(b => b.started && b.isActiveAndEnabled))
                Send(mb, "Update");

            foreach (var co in _coroutines.Where(c => c.Ready(false)).ToList())
                co.Resume();
            foreach (var co in _coroutines.Where(c => c.Ready(true)).ToList())
                co.Resume();

            while (_destroyQueue.Count > 0)
            {
                var obj = _destroyQueue[0];
                _destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            Input.EndFrame();
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours() =>
            _objects.SelectMany(g => g.components).OfType<MonoBehaviour>();

        static void SwapScene()
        {
            int index = _pendingScene;
            _pendingScene = -1;
            foreach (var go in _objects.Where(g => g.transform.parent == null && !g.persistent).ToList())
                DestroyNow(go);
            ActiveScene = index;
            _loading = true;
            try { _scenes[index](); }
            finally { _loading = false; }
            foreach (var go in _objects.Where(g => g.transform.parent == null && !g.persistent && g.activeSelf).ToList())
                Activate(go, true);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj && !_destroyQueue.Contains(obj))
                _destroyQueue.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList())
                    DestroyNow(child.gameObject);
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToList())
                        Disable(c);
                foreach (var c in go.components.ToList())
                    DestroyComponent(c);
                go.transform.SetParent(null);
                go.destroyed = true;
                _objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c.gameObject.activeInHierarchy)
                    Disable(c);
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            StopCoroutines(c, null);
            if (c is MonoBehaviour && c.awoken)
                Send(c, "OnDestroy");
            c.destroyed = true;
        }

        /// <summary>Awake and OnEnable for an object that became active in the hierarchy, then its
        /// active children; OnDisable and coroutine stop when it became inactive.</summary>
        internal static void Activate(GameObject go, bool active)
        {
            if (_loading)
                return;
            foreach (var c in go.components.ToList())
            {
                if (active)
                    Wake(c);
                else
                    Disable(c);
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf)
                    Activate(child.gameObject, active);
        }

        internal static void Wake(Component c)
        {
            if (_loading || c.destroyed || !(c is MonoBehaviour mb))
                return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (mb.enabled && !c.destroyed && c.gameObject.activeInHierarchy)
                Send(c, "OnEnable");
        }

        static void Disable(Component c)
        {
            if (c is MonoBehaviour mb && c.awoken)
            {
                if (mb.enabled)
                    Send(c, "OnDisable");
                StopCoroutines(c, null);
            }
        }

        internal static void StopCoroutines(Component owner, Func<Coroutine, bool> which)
        {
            foreach (var co in _coroutines.Where(c => c.owner == owner && (which == null || which(c))).ToList())
            {
                co.done = true;
                _coroutines.Remove(co);
            }
        }

        internal static void Track(Coroutine co) => _coroutines.Add(co);

        internal static void Untrack(Coroutine co) => _coroutines.Remove(co);

        /// <summary>Calls a message (private ones included) on a script, as Unity does.</summary>
        public static object Send(Component c, string message, params object[] args)
        {
            var method = Find(c.GetType(), message, args.Length);
            if (method == null)
                return null;
            object result = null;
            Guard(() => result = method.Invoke(c, args));
            return result;
        }

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            if (_methods.TryGetValue((type, name + argCount), out var found))
                return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            return _methods[(type, name + argCount)] = found;
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                Errors.Add(e);
                Debug.Log(e.ToString());
            }
        }

        // ---- serialization: Unity's defaults for new components and the copy made by Instantiate

        static Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out var list))
                return list;
            var fields = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
            return _fields[type] = fields.ToArray();
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
            && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        /// <summary>"" for strings, empty arrays and lists, new instances of [Serializable]
        /// classes: what Unity gives serialized fields that the scene leaves unset.</summary>
        internal static void ApplyDefaults(object target, int depth = 0)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null)
                    continue;
                var t = f.FieldType;
                object value = null;
                if (t == typeof(string))
                    value = "";
                else if (t.IsArray)
                    value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    value = Activator.CreateInstance(t);
                else if (depth < 8 && IsSerializableClass(t))
                {
                    value = Activator.CreateInstance(t, true);
                    ApplyDefaults(value, depth + 1);
                }
                if (value != null)
                    f.SetValue(target, value);
            }
        }

        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(original, map);
            foreach (var pair in map.Where(p => p.Key is Component))
                CopyFields(pair.Key, pair.Value, map, 0);
            copy.name = original.name + "(Clone)";
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.activeSelfField = original.activeSelf;
            if (original.transform is RectTransform)
                copy.AddComponent<RectTransform>();
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(nc);
                map[c] = nc;
            }
            foreach (var child in original.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string)
                return value;
            if (value is Object o)
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list)
                    copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (depth < 8 && IsSerializableClass(t))
            {
                var copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }

    public class Object
    {
        internal bool destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => (object)o == null || o.destroyed;

        /// <summary>A destroyed Object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b) =>
            IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => Copy(original, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Copy(original, t => { t.position = position; t.rotation = rotation; });

        static T Copy<T>(T original, Action<Transform> place) where T : Object
        {
            var go = original is Component c ? c.gameObject : original as GameObject;
            var copy = Engine.Clone(go);
            place?.Invoke(copy.transform);
            if (copy.activeSelf)
                Engine.Activate(copy, true);
            if (original is Component comp)
                return (T)(Object)copy.components[go.components.IndexOf(comp)];
            return (T)(Object)copy;
        }

        /// <summary>Takes effect at the end of the frame; null does nothing.</summary>
        public static void Destroy(Object obj) => Engine.QueueDestroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.gameObject : (GameObject)target;
            // The root of the given object is kept, even when the target is a child. Unity only
            // keeps root objects and only warns when it is given a child.
            go.transform.root.gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault(c => c);
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool persistent;

        public string tag = "Untagged";

        public GameObject(string name = "")
        {
            this.name = name;
            Attach(new Transform());
            Engine.Add(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfField;

        public bool activeInHierarchy => activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfField || destroyed)
                return;
            bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            activeSelfField = value;
            if (parentActive)
                Engine.Activate(this, value);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component
        {
            if (typeof(Transform).IsAssignableFrom(typeof(T)))
            {
                // A UI object: its Transform becomes a RectTransform in place.
                var rect = new RectTransform();
                transform.MoveTo(rect);
                components[0] = rect;
                rect.go = this;
                return (T)(Component)rect;
            }
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Engine.ApplyDefaults(c);
            Attach(c);
            if (activeInHierarchy)
                Engine.Wake(c);
            return c;
        }

        /// <summary>Calls the named method, private ones included, on every script of the
        /// object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // When no script on the object has the method, nothing happens and nothing is logged,
            // whereas Unity's default SendMessage logs a "has no receiver" error.
            foreach (var c in components.OfType<MonoBehaviour>().ToList())
                if (value == null)
                    Engine.Send(c, methodName);
                else
                    Engine.Send(c, methodName, value);
        }

        /// <summary>An active object by name, or by path from a root ("Basket 2/Net").</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            foreach (var root in Engine.Objects.Where(g => g.name == parts[0] && g.activeInHierarchy))
            {
                var found = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                if (found != null && found.gameObject.activeInHierarchy)
                    return found.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;

        public override string name { get => go.name; set => go.name = value; }

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public string tag { get => go.tag; set => go.tag = value; }

        public bool CompareTag(string tag) => go.CompareTag(tag);

        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (this is MonoBehaviour && awoken && go.activeInHierarchy)
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => m_Enabled && go.activeInHierarchy && !destroyed;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done;
        object _wait;
        int _frame;
        float _until;

        /// <summary>Whether it may go on now: in the coroutine pass (after Update) or at the end
        /// of the frame.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (done)
                return false;
            if (_wait is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame || _frame >= Engine.FrameCount)
                return false;
            if (_wait is WaitForSeconds)
                return Time.time >= _until - 1e-5f;
            if (_wait is WWW www)
                return www.isDone;
            return true;
        }

        internal void Resume()
        {
            bool more = false;
            Engine.Guard(() => more = routine.MoveNext());
            if (done)
                return;
            if (!more)
            {
                done = true;
                Engine.Untrack(this);
                return;
            }
            _wait = routine.Current;
            _frame = Engine.FrameCount;
            if (_wait is WaitForSeconds w)
                _until = Time.time + w.seconds;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            var method = Engine.Find(GetType(), methodName, 0);
            return Begin((IEnumerator)method.Invoke(this, null), methodName);
        }

        Coroutine Begin(IEnumerator routine, string method)
        {
            var co = new Coroutine { owner = this, routine = routine, method = method };
            Engine.Track(co);
            co.Resume();
            return co;
        }

        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.routine == routine);

        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.method == methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public static class Time
    {
        public static float time;
        /// <summary>
        /// The frame time is a fixed sixtieth of a second that only the host may change. In Unity,
        /// deltaTime is measured anew each frame.
        /// </summary>
        public static float deltaTime = 1f / 60f;
    }

    /// <summary>Pointer and key state that the host sets; Down, Up and key presses hold for the
    /// frame of the change only.</summary>
    public static class Input
    {
        static bool _pressed, _wasPressed;
        static HashSet<KeyCode> _keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 is tracked, so the other buttons always report false here. Unity also
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && _pressed && !_wasPressed;

        public static bool GetMouseButtonUp(int button) => button == 0 && !_pressed && _wasPressed;

        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key);

        public static void SetPointer(Vector3 position, bool pressed)
        {
            mousePosition = position;
            _pressed = pressed;
        }

        public static void PressKey(KeyCode key) => _keys.Add(key);

        internal static void EndFrame()
        {
            _wasPressed = _pressed;
            _keys.Clear();
        }
    }

    public enum KeyCode { Space = 32 }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void DrawRay(Vector3 start, Vector3 dir) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    /// <summary>Editor drawing: nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius) { }

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Random
    {
        static System.Random _random = new System.Random();

        public static void InitState(int seed) => _random = new System.Random(seed);

        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);

        /// <summary>
        /// Since NextDouble stays below 1, max itself is never returned. Unity's float Range
        /// includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);
    }

    /// <summary>Kept in $GAME_DATA_DIR/prefs-&lt;device&gt;.json where that is set, else in
    /// memory.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _data;
        static string _file;

        static string FilePath()
        {
            var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            return string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, "prefs-" + SystemInfo.deviceUniqueIdentifier + ".json");
        }

        static Dictionary<string, string> Data
        {
            get
            {
                var file = FilePath();
                if (_data == null || file != _file)
                {
                    _file = file;
                    _data = file != null && File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                }
                return _data;
            }
        }

        static void Set(string key, string value)
        {
            Data[key] = value;
            // Every change is written to the file at once. Unity holds prefs in memory and writes
            // them to disk on quit or on PlayerPrefs.Save.
            Persist();
        }

        static void Persist()
        {
            if (_file == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            File.WriteAllText(_file, JsonSerializer.Serialize(_data));
        }

        static string Get(string key, string type) =>
            Data.TryGetValue(key, out var v) && v.StartsWith(type) ? v.Substring(2) : null;

        public static void SetInt(string key, int value) => Set(key, "i:" + value);

        public static int GetInt(string key, int defaultValue = 0) => Get(key, "i:") is string v ? int.Parse(v) : defaultValue;

        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Get(key, "f:") is string v ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;

        public static void SetString(string key, string value) => Set(key, "s:" + value);

        public static string GetString(string key, string defaultValue = "") => Get(key, "s:") ?? defaultValue;

        public static bool HasKey(string key) => Data.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Data.Remove(key))
                Persist();
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The identifier comes from the DEVICE_ID environment variable, with a fixed fallback,
        /// rather than from the hardware as in Unity.
        /// </summary>
        public static string deviceUniqueIdentifier =>
            Environment.GetEnvironmentVariable("DEVICE_ID") is string id && id != "" ? id : "device-1";
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>
        /// The platform is always Android and the identifier is fixed, whatever the machine. Unity
        /// reports the real platform and the build's bundle identifier.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string identifier => "com.example.ballgame";
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// The file name is only logged and no image file is written. Unity saves a PNG at the end
        /// of the frame.
        /// </summary>
        public static void CaptureScreenshot(string filename) => Debug.Log("screenshot: " + filename);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so AddComponent never adds required components here. Unity adds
        /// them along with the component.
        /// </summary>
        public RequireComponent(Type type) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    /// <summary>
    /// This AsyncOperation has no members. Unity's reports isDone and progress and can be yielded
    /// on until the load ends.
    /// </summary>
    public class AsyncOperation { }

    /// <summary>Loads replace, at the next frame, every root object not kept by
    /// DontDestroyOnLoad with a fresh build of the scene the host registered.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            Engine.LoadScene(sceneBuildIndex);
            return new AsyncOperation();
        }

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.ActiveScene };
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Present so that the namespace exists; the scripts use nothing of it.</summary>
    internal static class RenderingNamespace { }
}
