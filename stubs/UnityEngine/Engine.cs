// Stand-in for the Unity engine's player loop, scenes, time, input, resources and physics: only
// what the game's scripts call, written from those calls, plus a small Host API through which a
// host program (the console player, or a test) runs frames, feeds input and builds the scenes that
// the game asks for. Not Unity's code; it lets the game's own code run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What a host program uses to run the game.</summary>
    public static class Host
    {
        /// <summary>The scene that the game asked for since the last call, or null.</summary>
        public static string TakeSceneRequest() { string s = Engine.loadedScene; Engine.loadedScene = null; return s; }
        /// <summary>Between BeginScene and EndScene, Awake waits until all the scene's objects exist.</summary>
        public static void BeginScene() => Engine.building = new List<Component>();
        public static void EndScene() { var added = Engine.building; Engine.building = null; added.ForEach(Engine.Awake); }
        public static void Key(KeyCode key) => Input.keys.Add(key);
        public static void Mouse(Vector3 position, bool left, bool right = false, float scroll = 0)
        {
            Input.mousePosition = position;
            Input.buttons[0] = left;
            Input.buttons[1] = right;
            Input.scroll = scroll;
        }
        public static IReadOnlyList<GuiRecord> Gui => GUI.drawn;
        public static IEnumerable<GameObject> Objects => Engine.objects.Where(g => !g.destroyed);
        public static void Seed(int seed) => Random.source = new System.Random(seed);
        /// <summary>One frame of the given real time: Start, triggers, Update, Invoke, OnGUI, then destruction.</summary>
        public static void Frame(float realSeconds) => Engine.Frame(realSeconds);
    }

    internal static class Engine
    {
        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due, rate;
            public Invocation(MonoBehaviour target, string method, float due, float rate) { this.target = target; this.method = method; this.due = due; this.rate = rate; }
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object target, float due)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static List<Component> building;
        internal static bool loadingAsset;
        internal static string sceneRequest, loadedScene;

        internal static void Register(GameObject g) { if (loadingAsset) g.isAsset = true; else objects.Add(g); }

        internal static void Added(Component c)
        {
            if (c.gameObject.isAsset) return;
            if (building != null) building.Add(c); else Awake(c);
        }

        internal static void Awake(Component c) => Call(c, "Awake");

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        internal static void Call(Component c, string name, params object[] args)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo m = Method(c.GetType(), name);
            if (m == null) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            // As in Unity, a script's exception is logged and the frame goes on.
            catch (TargetInvocationException e) { Console.WriteLine($"{e.InnerException.GetType().Name} in {c.GetType().Name}.{name}: {e.InnerException.Message}\n{e.InnerException.StackTrace}"); }
        }

        internal static void SendMessage(GameObject g, string name, params object[] args)
        {
            foreach (Component c in g.components.ToArray()) Call(c, name, args);
        }

        static IEnumerable<T> Live<T>() where T : Component =>
            objects.Where(g => !g.destroyed).SelectMany(g => g.components.OfType<T>()).Where(c => !c.destroyed).ToList();

        internal static void Frame(float realSeconds)
        {
            Time.deltaTime = realSeconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            for (List<Behaviour> fresh; (fresh = Live<Behaviour>().Where(b => !b.started).ToList()).Count > 0;)
                foreach (Behaviour b in fresh) { b.started = true; Call(b, "Start"); }
            Physics.Triggers();
            foreach (Behaviour b in Live<Behaviour>()) if (b.enabled && b.started && !b.destroyed) Call(b, "Update");
            foreach (Behaviour b in Live<Behaviour>()) if (b.enabled && b.started && !b.destroyed) b.EngineUpdate();
            RunInvokes();
            GUI.BeginFrame();
            foreach (Behaviour b in Live<Behaviour>()) if (b.enabled && b.started && !b.destroyed) { GUI.ResetState(); Call(b, "OnGUI"); }
            GUI.EndFrame();
            foreach (var d in doomed.Where(d => d.due <= Time.time).ToList()) { doomed.Remove(d); DestroyNow(d.target); }
            if (sceneRequest != null)
            {
                foreach (GameObject g in objects.Where(g => !g.transform.root.gameObject.keep).ToList()) DestroyNow(g);
                doomed.Clear();
                loadedScene = sceneRequest;
                sceneRequest = null;
                GUIUtility.hotControl = 0;
            }
            Input.EndFrame();
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToList())
            {
                if (!invokes.Contains(i) || i.target.destroyed) continue;
                if (i.rate > 0) i.due += Math.Max(i.rate, Time.deltaTime); else invokes.Remove(i);
                Call(i.target, i.method);
            }
        }

        internal static void MarkDestroy(Object o, float delay) => doomed.Add((o, Time.time + delay));

        static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in g.components.ToList()) DestroyNow(c);
                g.destroyed = true;
                objects.Remove(g);
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (o is Component c)
            {
                Call(c, "OnDestroy");
                c.destroyed = true;
                if (!c.gameObject.destroyed) c.gameObject.components.Remove(c);
                invokes.RemoveAll(i => i.target == c);
            }
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            List<Component> added = new List<Component>();
            GameObject copy = CloneTree(source, null, added);
            copy.name = source.name + "(Clone)";
            if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
            if (building != null) building.AddRange(added); else added.ForEach(Awake);
            return original is Component oc ? copy.GetComponent(oc.GetType()) : copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, List<Component> added)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.transform.parent = parent;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType());
                // Only public fields that are not readonly are copied, and reference values end up
                // shared with the original; Unity's Instantiate also copies private fields marked
                // SerializeField.
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.IsInitOnly))
                    f.SetValue(n, f.GetValue(c));
                copy.Attach(n);
                added.Add(n);
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, copy.transform, added);
            return copy;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1;
    }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android }
    public enum PrimitiveType { Plane }
    public enum KeyCode { None, Space, Escape, E, F, PageUp, PageDown }
    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Application
    {
        /// <summary>
        /// Settable here so the host can choose the folders; in Unity, persistentDataPath and
        /// dataPath are read-only and set by the player.
        /// </summary>
        public static string persistentDataPath { get; set; }
        public static string dataPath { get; set; }
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever machine it runs on, unlike Unity, which
        /// reports the real platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>The scene is switched at the end of the frame; the host builds it.</summary>
        public static void LoadLevel(string name) => Engine.sceneRequest = name;
        /// <summary>Everything is local, so every scene is ready.</summary>
        public static float GetStreamProgressForLevel(string name) => 1;
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are settable here and default to 1280x720; in Unity they are read-only
        /// and report the real window size.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly bool[] buttons = new bool[2], previous = new bool[2];
        internal static float scroll;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// A key fed by Host.Key counts for one frame only, because EndFrame clears the set, so
        /// GetKey gives the same answer as GetKeyDown; in Unity, GetKey stays true for as long as
        /// the key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttons[button] && !previous[button];
        public static bool GetMouseButtonUp(int button) => !buttons[button] && previous[button];
        /// <summary>
        /// Only the scroll wheel is fed; every other axis name gives 0 here.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scroll : 0;
        internal static void EndFrame() { keys.Clear(); scroll = 0; Array.Copy(buttons, previous, 2); }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which vibrates the device on handheld
        /// platforms.
        /// </summary>
        public static void Vibrate() { }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        static HashSet<(Collider trigger, Collider other)> inside = new HashSet<(Collider, Collider)>();

        static bool Alive(Collider c) => !c.destroyed && c.enabled && !c.gameObject.destroyed;

        /// <summary>The closest collider on the ray; layer 2 (Ignore Raycast) is skipped.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            foreach (Collider c in Engine.objects.Where(g => !g.destroyed && g.layer != 2).SelectMany(g => g.components.OfType<Collider>()).Where(Alive))
            {
                float t = Distance(ray, c);
                if (t >= 0 && t <= maxDistance && t < hit.distance)
                    hit = new RaycastHit { distance = t, collider = c, point = ray.origin + ray.direction * t };
            }
            return hit.collider != null;
        }

        static float Distance(Ray ray, Collider c)
        {
            Vector3 o = ray.origin - c.WorldCenter, d = ray.direction;
            if (c is SphereCollider s)
            {
                float r = s.WorldRadius, b = Vector3.Dot(o, d), disc = b * b - (Vector3.Dot(o, o) - r * r);
                return disc < 0 ? -1 : -b - (float)Math.Sqrt(disc);
            }
            Vector3 h = ((BoxCollider)c).HalfExtents;
            float near = float.MinValue, far = float.MaxValue;
            foreach ((float oi, float di, float hi) in new[] { (o.x, d.x, h.x), (o.y, d.y, h.y), (o.z, d.z, h.z) })
            {
                if (Math.Abs(di) < 1e-9f) { if (Math.Abs(oi) > hi) return -1; continue; }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && far >= 0 ? Math.Max(near, 0) : -1;
        }

        static Vector3 Closest(BoxCollider b, Vector3 p)
        {
            Vector3 c = b.WorldCenter, h = b.HalfExtents;
            return new Vector3(Math.Clamp(p.x, c.x - h.x, c.x + h.x), Math.Clamp(p.y, c.y - h.y, c.y + h.y), Math.Clamp(p.z, c.z - h.z, c.z + h.z));
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa && b is SphereCollider sb) return (sa.WorldCenter - sb.WorldCenter).magnitude <= sa.WorldRadius + sb.WorldRadius;
            if (a is SphereCollider s1 && b is BoxCollider b1) return (Closest(b1, s1.WorldCenter) - s1.WorldCenter).magnitude <= s1.WorldRadius;
            if (a is BoxCollider) return Overlap(b, a) || (a is BoxCollider ba && b is BoxCollider bb && Box(ba, bb));
            return false;
        }

        static bool Box(BoxCollider a, BoxCollider b)
        {
            Vector3 d = a.WorldCenter - b.WorldCenter, h = a.HalfExtents + b.HalfExtents;
            return Math.Abs(d.x) <= h.x && Math.Abs(d.y) <= h.y && Math.Abs(d.z) <= h.z;
        }

        /// <summary>OnTriggerEnter and OnTriggerExit for trigger colliders; none for a destroyed collider.</summary>
        internal static void Triggers()
        {
            List<Collider> all = Engine.objects.Where(g => !g.destroyed).SelectMany(g => g.components.OfType<Collider>()).Where(Alive).ToList();
            var now = new HashSet<(Collider, Collider)>();
            // Only a trigger against a non-trigger on another object is tested, with no Rigidbody
            // needed, only the trigger's object gets the message, and there is no OnTriggerStay;
            // Unity also sends the event to the other collider's object and requires a Rigidbody
            // on one of the pair.
            foreach (Collider t in all.Where(c => c.isTrigger))
                foreach (Collider o in all.Where(c => !c.isTrigger && c.gameObject != t.gameObject))
                    if (Overlap(t, o)) now.Add((t, o));
            foreach (var p in now.Where(p => !inside.Contains(p)).ToList())
                if (Alive(p.Item1) && Alive(p.Item2)) Engine.SendMessage(p.Item1.gameObject, "OnTriggerEnter", p.Item2);
            foreach (var p in inside.Where(p => !now.Contains(p)).ToList())
                if (Alive(p.trigger) && Alive(p.other)) Engine.SendMessage(p.trigger.gameObject, "OnTriggerExit", p.other);
            inside = now;
        }
    }

    /// <summary>
    /// Loads from the Resources folder under Application.dataPath. The extension picks the asset:
    /// .txt/.bytes a TextAsset, .png a Texture2D, .wav/.ogg/.mp3 an AudioClip, .mat a Material,
    /// .guiskin a GUISkin ("customStyles=N"), .prefab a GameObject tree in this stand-in's text
    /// form: "object NAME key=value..." lines, indented two spaces under their parent, and under
    /// each object its components as "TypeName field=value..." (numbers, words, enum names, x,y,z).
    /// The same asset object is returned on every load, as Unity does. No file gives null.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] extensions = { ".txt", ".bytes", ".png", ".wav", ".ogg", ".mp3", ".mat", ".guiskin", ".prefab" };

        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out Object cached)) return cached;
            string file = Path.Combine(Application.dataPath, "Resources", path);
            string ext = extensions.FirstOrDefault(e => File.Exists(file + e));
            if (ext == null) return null;
            file += ext;
            // Images, materials and sounds come back as empty objects that hold only their name,
            // because the file is not read; in Unity, loaded assets carry the file's data.
            Object asset = ext switch
            {
                ".txt" or ".bytes" => new TextAsset { bytes = File.ReadAllBytes(file) },
                ".png" => new Texture2D(),
                ".mat" => new Material(),
                ".guiskin" => GUISkin.Parse(File.ReadAllLines(file)),
                ".prefab" => Prefab(File.ReadAllLines(file)),
                _ => new AudioClip(),
            };
            asset.name = Path.GetFileName(path);
            return cache[path] = asset;
        }

        static GameObject Prefab(string[] lines)
        {
            Engine.loadingAsset = true;
            try
            {
                var stack = new Stack<(int indent, GameObject obj)>();
                GameObject root = null;
                foreach (string line in lines.Where(l => l.Trim().Length > 0))
                {
                    int indent = line.Length - line.TrimStart().Length;
                    string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    while (stack.Count > 0 && stack.Peek().indent >= indent) stack.Pop();
                    if (words[0] == "object")
                    {
                        GameObject g = new GameObject(words[1]);
                        if (stack.Count > 0) g.transform.parent = stack.Peek().obj.transform;
                        root ??= g;
                        Set(g, words);
                        Set(g.transform, words);
                        stack.Push((indent, g));
                    }
                    else Set(stack.Peek().obj.AddComponent(TypeNamed(words[0])), words);
                }
                return root;
            }
            finally { Engine.loadingAsset = false; }
        }

        static Type TypeNamed(string name) => AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
            .First(t => t.Name == name && typeof(Component).IsAssignableFrom(t));

        static void Set(object target, string[] words)
        {
            foreach (string word in words.Skip(1).Where(w => w.Contains('=')))
            {
                string key = word.Substring(0, word.IndexOf('=')), value = word.Substring(key.Length + 1);
                FieldInfo f = target.GetType().GetField(key, BindingFlags.Public | BindingFlags.Instance);
                if (f != null) f.SetValue(target, Parse(f.FieldType, value));
            }
        }

        static object Parse(Type type, string value)
        {
            if (type == typeof(Vector3))
            {
                float[] v = value.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(v[0], v[1], v[2]);
            }
            if (type.IsEnum) return Enum.Parse(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
