// Stand-in for the Unity engine's object model (objects, components, scripts, the transform
// hierarchy and the built-in components): only what the game's scripts call, written from those
// calls. Not Unity's code; it lets the game's own code run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // A destroyed object compares equal to null and converts to false.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Alive(a), Alive(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o) != null;
        static Object Alive(Object o) => o is null || o.destroyed ? null : o;

        public static void Destroy(Object o, float delay = 0) => Engine.MarkDestroy(o, delay);
        /// <summary>
        /// Only a GameObject argument is honoured here, and the flag goes on its root. A component
        /// passed in is ignored, whereas Unity also keeps the component's whole object hierarchy.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { if (o is GameObject g) g.transform.root.gameObject.keep = true; }
        public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
        /// <summary>
        /// Gives the bare name. Unity's Object.ToString also adds the type in parentheses after the
        /// name.
        /// </summary>
        public override string ToString() => name;
    }
#pragma warning restore CS0660, CS0661

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, isAsset;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.Register(this);
        }

        internal void Attach(Component c) { c.gameObject = this; components.Add(c); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            Engine.Added(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => GetComponents(type).FirstOrDefault();
        public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();

        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Light light => GetComponent<Light>();
        public AudioSource audio => GetComponent<AudioSource>();

        /// <summary>
        /// Matches whole names only and skips no inactive objects. Unity also reads a
        /// slash-separated hierarchy path and finds only active objects.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => !g.destroyed && g.name == name);

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Every primitive type gets a MeshRenderer and a flat box 10 by 0 by 10, the size of
            // Unity's plane. Unity instead adds a MeshFilter and a collider shaped to the
            // primitive, such as a SphereCollider for a sphere or a unit BoxCollider for a cube.
            GameObject g = new GameObject(type.ToString());
            g.AddComponent<MeshRenderer>();
            BoxCollider box = g.AddComponent<BoxCollider>();
            box.size = new Vector3(10, 0, 10);
            return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component[] GetComponents(Type type) => gameObject.GetComponents(type);
        public Renderer renderer => gameObject.renderer;
        public Collider collider => gameObject.collider;
        public Rigidbody rigidbody => gameObject.rigidbody;
        public Light light => gameObject.light;
        public AudioSource audio => gameObject.audio;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool started;
        // Called each frame after the scripts' Update, for the engine's own components.
        internal virtual void EngineUpdate() { }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string method, float delay) => Engine.invokes.Add(new Engine.Invocation(this, method, Time.time + delay, 0));
        public void InvokeRepeating(string method, float delay, float rate) => Engine.invokes.Add(new Engine.Invocation(this, method, Time.time + delay, rate));
        public void CancelInvoke(string method) => Engine.invokes.RemoveAll(i => i.target == this && i.method == method);
        public bool IsInvoking(string method) => Engine.invokes.Any(i => i.target == this && i.method == method);
    }

    public enum Space { World }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public Transform FindChild(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        internal Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition);
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                Vector3 s = parentTransform.lossyScale;
                Vector3 l = parentTransform.rotation.Inverse() * (value - parentTransform.position);
                localPosition = new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : parentTransform.rotation.Inverse() * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public void LookAt(Vector3 target) { if ((target - position).magnitude > 1e-5f) rotation = Quaternion.LookRotation(target - position); }
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
        public void Translate(Vector3 move, Space space) => position += move;
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Font : Object { }
    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureScale = new Vector2(1, 1);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public bool castShadows = true;
        Material own;
        public Material material { get => own ??= new Material(); set => own = value; }
    }
    public class MeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1;
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Gravity is off by default here, while Unity's Rigidbody starts with useGravity true.
        /// </summary>
        public bool useGravity;
        /// <summary>
        /// Does nothing here, where Unity applies the force to the body.
        /// </summary>
        public void AddForce(Vector3 force) { }
    }

    /// <summary>Keeps the state the game sets; no sound is played.</summary>
    public class AudioSource : Behaviour
    {
        public bool mute;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void PlayDelayed(float delay) => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// Removes nothing and leaves isPlaying as it is; Unity's Clear removes all live particles.
        /// </summary>
        public void Clear() { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        internal Vector3 WorldCenter => transform.position + Vector3.Scale(transform.lossyScale, center);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal Vector3 HalfExtents { get { Vector3 s = Vector3.Scale(transform.lossyScale, size) / 2; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
    }

    /// <summary>
    /// Animation clips are art and can't be had. The prefab says instead how the clips move the
    /// object and which script methods they call: "walk" units a second forward times speed while
    /// the parameters in walkWhen hold, and the method "call" once every 1/speed seconds while
    /// those in callWhen hold. A condition is a parameter name, or !name for false.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        public float walk;
        public string walkWhen = "", call = "", callWhen = "";
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        float clip = 1;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;

        bool Holds(string conditions) => conditions.Split(',', StringSplitOptions.RemoveEmptyEntries)
            .All(c => c.StartsWith("!") ? !GetBool(c.Substring(1)) : GetBool(c));

        internal override void EngineUpdate()
        {
            if (walk != 0 && Holds(walkWhen))
                transform.position += transform.forward * (walk * speed * Time.deltaTime);
            // The first call comes as soon as the parameters hold.
            if (call.Length == 0 || !Holds(callWhen)) { clip = 1; return; }
            if (clip >= 1)
            {
                clip -= 1;
                Engine.SendMessage(gameObject, call);
            }
            clip += speed * Time.deltaTime;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main => Engine.objects.FirstOrDefault(g => !g.destroyed && g.tag == "MainCamera")?.GetComponent<Camera>();

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        float Aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = transform.rotation.Inverse() * (p - transform.position);
            return new Vector3((l.x / (l.z * TanHalf * Aspect) + 1) / 2 * Screen.width, (l.y / (l.z * TanHalf) + 1) / 2 * Screen.height, l.z);
        }

        Vector3 Local(Vector3 s) => new Vector3((2 * s.x / Screen.width - 1) * TanHalf * Aspect, (2 * s.y / Screen.height - 1) * TanHalf, 1);

        public Vector3 ScreenToWorldPoint(Vector3 s) => transform.position + transform.rotation * (Local(s) * s.z);
        public Ray ScreenPointToRay(Vector3 s) => new Ray(transform.position, transform.rotation * Local(s));
    }
}
