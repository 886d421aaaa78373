// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement and
// UnityEngine.Video), which no registry serves and which cannot run here: only the members that the
// game's scripts call, done plainly, and Engine, the frame loop through which a host builds a scene,
// holds keys and runs frames. Physics knows boxes only; nothing is drawn and no sound is heard.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal virtual bool gone => destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => a is null || a.gone ? b is null || b.gone : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// With no delay, the object counts as destroyed at once and compares equal to null right
        /// away. Unity destroys it only at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (t > 0f) Engine.delayed.Add((obj, Time.time + t));
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).keep = true;
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool keep;
        public string tag = "Untagged";
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            transform = AddComponent<Transform>();
        }

        internal override bool gone => destroyed || (transform.parent?.gameObject.gone ?? false);
        internal bool kept => keep || (transform.parent?.gameObject.kept ?? false);
        public GameObject gameObject => this;

        public Component AddComponent(System.Type type)
        {
            var component = (Component)System.Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.Where(c => !c.gone).OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        internal static List<GameObject> live => all.Where(g => !g.gone).ToList();
        public static GameObject Find(string name) => live.FirstOrDefault(g => g.name == name);
        /// <summary>
        /// A tag that no live object carries gives null here. Unity instead throws when the tag is
        /// not defined in the project.
        /// </summary>
        public static GameObject FindWithTag(string tag) => live.FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => live.Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool gone => destroyed || gameObject.gone;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => System.Console.WriteLine(message);
        public void StartCoroutine(IEnumerator routine) => Engine.Run(routine, this);
    }

    public class Transform : Component
    {
        private Vector3 local;
        private Transform up;
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // A world position is the parent's position plus the local offset. Unity also applies
            // rotation and scale, which do not exist here.
            get => up is null ? local : up.position + local;
            set => local = up is null ? value : value - up.position;
        }

        // The world position stays when the parent changes.
        public Transform parent
        {
            get => up;
            set { var at = position; up?.children.Remove(this); up = value; value?.children.Add(this); position = at; }
        }

        public void Translate(Vector3 translation) => position += translation;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 up => new Vector2(0f, 1f);
        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public static class Mathf
    {
        public static float Abs(float f) => System.Math.Abs(f);
    }

    public static class Random
    {
        private static System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 0.02 s. In Unity, deltaTime is the measured length of each
        /// frame.
        /// </summary>
        public const float deltaTime = 0.02f;
        internal static int frames;
        public static float time => frames * deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }

    public static class Application
    {
        // Read by the host: the game asked to close.
        public static bool quitRequested;
        /// <summary>
        /// Only raises the flag for the host; Unity closes the player.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    /// <summary>
    /// Only these five keys exist, with Unity's values, so any other key name fails to parse.
    /// </summary>
    public enum KeyCode { D = 100, E = 101, F = 102, Q = 113, Space = 32 }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
    }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class RequireComponent : System.Attribute
    {
        /// <summary>
        /// The type is ignored and nothing is added. Unity adds the required component along with
        /// the script.
        /// </summary>
        public RequireComponent(System.Type type) { }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Canvas : Behaviour { }

    public class SpriteRenderer : Component
    {
        public bool flipX;
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
    }

    // No sound device: it keeps the clips it played, in order.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public List<AudioClip> played = new List<AudioClip>();
        public void Play() => played.Add(clip);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f, mass = 1f;

        // A force acting over one physics step; a body of no mass takes none.
        public void AddForce(Vector2 force)
        {
            if (mass > 0f) velocity += force * (Time.deltaTime / mass);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    // The frame loop that Unity runs, for the host: Reset clears everything, Frame runs one frame.
    public static class Engine
    {
        private const BindingFlags messages = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>(), started = new HashSet<MonoBehaviour>();
        private static List<(IEnumerator routine, MonoBehaviour owner, float at)> routines = new List<(IEnumerator, MonoBehaviour, float)>();
        internal static List<(Object obj, float at)> delayed = new List<(Object, float)>();
        private static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        public static void Reset()
        {
            GameObject.all.ForEach(g => g.destroyed = true);
            GameObject.all.Clear();
            awoken.Clear(); started.Clear(); routines.Clear(); delayed.Clear(); contacts.Clear();
            Input.held.Clear(); Input.before.Clear();
            Time.frames = 0;
            Application.quitRequested = false;
            SceneManager.Reset();
        }

        // One frame with these keys held: Awake and Start for new scripts, FixedUpdate, one physics
        // step, Update, coroutines, delayed Destroys, then a scene load asked for during the frame.
        public static void Frame(params KeyCode[] keys)
        {
            Input.before = Input.held;
            Input.held = new HashSet<KeyCode>(keys);
            Time.frames++;
            Init();
            // FixedUpdate and the physics step run exactly once per frame. Unity may run them zero
            // or several times per frame.
            Each("FixedUpdate");
            Physics();
            Each("Update");
            foreach (var r in routines.Where(r => r.at <= Time.time).ToList())
            {
                routines.Remove(r);
                if (!r.owner.gone) Run(r.routine, r.owner);
            }
            foreach (var d in delayed.Where(d => d.at <= Time.time).ToList())
            {
                delayed.Remove(d);
                Object.Destroy(d.obj);
            }
            if (SceneManager.pending != null)
            {
                SceneManager.Load();
                Init();
            }
        }

        internal static void Run(IEnumerator routine, MonoBehaviour owner)
        {
            if (routine.MoveNext()) routines.Add((routine, owner, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
        }

        private static List<T> All<T>() where T : Component => GameObject.live.SelectMany(g => g.components.OfType<T>()).Where(c => !c.gone).ToList();

        private static void Call(MonoBehaviour script, string message, params object[] args) =>
            script.GetType().GetMethod(message, messages)?.Invoke(script, args);

        private static void Init()
        {
            // Awake runs only at the next Init, together with Start. Unity calls Awake as soon as
            // a component is added to an active object.
            foreach (var s in All<MonoBehaviour>()) if (!s.gone && awoken.Add(s)) Call(s, "Awake");
            foreach (var s in All<MonoBehaviour>()) if (!s.gone && started.Add(s)) Call(s, "Start");
        }

        private static void Each(string message)
        {
            foreach (var s in All<MonoBehaviour>()) if (!s.gone) Call(s, message);
        }

        private static void Send(GameObject target, string message, object arg)
        {
            foreach (var s in target.components.OfType<MonoBehaviour>().ToList()) if (!s.gone) Call(s, message, arg);
        }

        private static (float x, float y) Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector3 p = a.transform.position, q = b.transform.position;
            return ((a.size.x + b.size.x) / 2f - Mathf.Abs(p.x - q.x), (a.size.y + b.size.y) / 2f - Mathf.Abs(p.y - q.y));
        }

        private static void Physics()
        {
            foreach (var body in All<Rigidbody2D>())
            {
                body.velocity += Vector2.up * (-9.81f * body.gravityScale * Time.deltaTime);
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }
            var boxes = All<BoxCollider2D>();
            // A body sunk into a solid box without a body goes back out along the shorter overlap.
            foreach (var a in boxes) foreach (var b in boxes)
            {
                var body = a.GetComponent<Rigidbody2D>();
                var (x, y) = Overlap(a, b);
                if (body == null || b.GetComponent<Rigidbody2D>() != null || a.isTrigger || b.isTrigger || x <= 0f || y <= 0f) continue;
                Vector3 p = a.transform.position, q = b.transform.position;
                if (x < y) { p.x += p.x < q.x ? -x : x; body.velocity.x = 0f; }
                else { p.y += p.y < q.y ? -y : y; body.velocity.y = 0f; }
                a.transform.position = p;
            }
            // Boxes that overlap or touch, one of them with a body, are in contact.
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    var (x, y) = Overlap(boxes[i], boxes[j]);
                    if (x > -0.001f && y > -0.001f && (boxes[i].GetComponent<Rigidbody2D>() != null || boxes[j].GetComponent<Rigidbody2D>() != null))
                        now.Add((boxes[i], boxes[j]));
                }
            // Only Enter and Exit messages are sent. Unity also sends Stay messages at each step
            // while the contact lasts.
            foreach (var c in now.Except(contacts)) Touch(c, "Enter");
            foreach (var c in contacts.Except(now).Where(c => !c.Item1.gone && !c.Item2.gone)) Touch(c, "Exit");
            contacts = now;
        }

        private static void Touch((BoxCollider2D a, BoxCollider2D b) c, string phase)
        {
            bool trigger = c.a.isTrigger || c.b.isTrigger;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Send(c.a.gameObject, message, trigger ? c.b : new Collision2D { gameObject = c.b.gameObject });
            Send(c.b.gameObject, message, trigger ? c.a : new Collision2D { gameObject = c.a.gameObject });
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    // A scene is built by the host when sceneLoaded tells its name.
    public static class SceneManager
    {
        private static Scene active;
        internal static string pending;
        public static event System.Action<Scene> sceneLoaded;

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void Load()
        {
            foreach (var g in GameObject.live.Where(g => !g.kept)) g.destroyed = true;
            GameObject.all.RemoveAll(g => g.gone);
            active = new Scene { name = pending };
            pending = null;
            sceneLoaded?.Invoke(active);
        }

        internal static void Reset()
        {
            active = default;
            pending = null;
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.Video { }
