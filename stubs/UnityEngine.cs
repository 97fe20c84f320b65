// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): not Unity, only the members that src/
// calls, plus the host's Engine class that runs the frames. No renderer, audio device or real physics:
// gravity, resting on colliders and sphere overlap tests, enough for the game's own code to run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();

        internal virtual void Kill() => destroyed = true;

        /// <summary>Destroys now, or t seconds of game time later.</summary>
        public static void Destroy(Object obj, float t = 0)
        {
            // With no delay the object is killed at once here, unlike Unity, which destroys it
            // after the current Update loop.
            if (t > 0) Engine.pending.Add((obj, Time.time + t));
            else if (obj) obj.Kill();
        }

        public static GameObject Instantiate(GameObject original)
        {
            var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
            copy.transform.localScale = original.transform.localScale;
            copy.transform.rotation = original.transform.rotation;
            copy.transform.position = original.transform.position;
            foreach (var c in original.components.Where(c => c is not Transform))
            {
                // A shallow copy: references to objects inside the original still point at the
                // originals, unlike Unity, which remaps them to the copies.
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour b) b.started = false;
                copy.Add(clone);
            }
            foreach (var child in original.transform.children.ToList())
                Instantiate(child.gameObject).transform.parent = copy.transform;
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf = true;
        /// <summary>Set by the host on a prefab: it and its children take no part in the scene.</summary>
        public bool template;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public bool activeInHierarchy => this && activeSelf && !template && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag here; Unity also sends OnEnable or OnDisable and, on a first
        /// activation, Awake.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T { gameObject = this });

        internal Component Add(Component c)
        {
            components.Add(c);
            Engine.components.Add(c);
            if (c is MonoBehaviour && activeInHierarchy) Engine.Send(c, "Awake");
            return c;
        }

        public T GetComponent<T>() => components.Where(c => c).OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        internal override void Kill()
        {
            base.Kill();
            components.ForEach(c => c.Kill());
            transform.children.ToList().ForEach(c => c.gameObject.Kill());
            transform.parent?.children.Remove(transform);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal bool live => this && gameObject.activeInHierarchy;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        private Vector3 localPosition;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // Adds the parent's position only; unlike Unity, the parent's rotation and scale are
            // not applied.
            get => parentTransform ? parentTransform.position + localPosition : localPosition;
            set => localPosition = parentTransform ? value - parentTransform.position : value;
        }

        /// <summary>Keeps the world position; from then on the position follows the parent's.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public void Translate(Vector3 translation) => position += rotation * translation;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(gameObject, routine);
    }

    public class Camera : Component
    {
        /// <summary>
        /// The first live camera in the list; Unity instead picks the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Engine.components.OfType<Camera>().FirstOrDefault(c => c.live);
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;

        internal void Step(float dt)
        {
            if (isKinematic) return;
            // Every body needs a SphereCollider here, since its radius drives the ground test;
            // Unity's Rigidbody needs none. Any touching collider that is not a trigger stops the
            // fall, with no bounce or friction.
            var resting = Physics.OverlapSphere(transform.position, GetComponent<SphereCollider>().radius)
                .Any(c => !c.isTrigger && c.gameObject != gameObject);
            if (!resting) velocity.y -= 9.81f * dt;
            else if (velocity.y < 0) velocity.y = 0;
            transform.position += velocity * dt;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        internal abstract bool Touches(Vector3 center, float radius);
    }

    /// <summary>A unit box scaled by size and the transform's scale, turned with its rotation.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override bool Touches(Vector3 center, float radius)
        {
            var local = Quaternion.Inverse(transform.rotation) * (center - transform.position);
            var s = transform.localScale;
            var gap = new Vector3(Outside(local.x, s.x * size.x), Outside(local.y, s.y * size.y), Outside(local.z, s.z * size.z));
            return gap.sqrMagnitude <= radius * radius;
        }

        private static float Outside(float v, float extent) => Math.Max(Math.Abs(v) - extent / 2, 0);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override bool Touches(Vector3 center, float r) =>
            (center - transform.position).sqrMagnitude <= (r + radius) * (r + radius);
    }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Engine.components.OfType<Collider>().Where(c => c.live && c.Touches(position, radius)).ToArray();
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        /// <summary>There is no audio device: the clip's name goes to the console.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine("sound: " + clip.name);
    }

    /// <summary>Keeps its values in a file in the working folder, so they survive a restart.</summary>
    public static class PlayerPrefs
    {
        private const string Path = "playerprefs.txt";

        private static Dictionary<string, int> Load() => File.Exists(Path)
            ? File.ReadAllLines(Path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key) => Load().TryGetValue(key, out var v) ? v : 0;

        /// <summary>
        /// Writes the file on every SetInt; Unity writes preferences to disk on Save or when the
        /// application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            var all = Load();
            all[key] = value;
            File.WriteAllLines(Path, all.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        public static float deltaTime, time;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        /// <summary>
        /// NextDouble is below 1, so max is never returned; Unity's float Range includes it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static int Max(int a, int b) => Math.Max(a, b);
    }

    public class WaitForEndOfFrame { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public float sqrMagnitude => x * x + y * y + z * z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 operator *(float f, Vector3 a) => a * f;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public override string ToString() => FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1})");
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float degrees, Vector3 axis)
        {
            var half = degrees * Math.PI / 360;
            var v = axis * (float)(Math.Sin(half) / Math.Sqrt(axis.sqrMagnitude));
            return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
        }

        /// <summary>Turns around z, then x, then y, as the engine does.</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = Vector3.Cross(u, v) * 2;
            return v + t * q.w + Vector3.Cross(u, t);
        }
    }

    /// <summary>
    /// The host's side of the engine: it calls Frame once a frame with that frame's deltaTime. Start runs
    /// before an object's first frame; coroutines resume after the physics step, WaitForEndOfFrame last.
    /// </summary>
    public static class Engine
    {
        private class Routine
        {
            public GameObject owner;
            public IEnumerator body;
            public float until;
            public int frame;
        }

        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<(Object obj, float at)> pending = new List<(Object, float)>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static int frame;

        /// <summary>Empties the scene and sets the clock back to zero.</summary>
        public static void Reset()
        {
            components.Clear();
            pending.Clear();
            routines.Clear();
            frame = 0;
            Time.time = Time.deltaTime = 0;
        }

        internal static void StartCoroutine(GameObject owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Step(routine)) routines.Add(routine);
        }

        private static bool Step(Routine routine)
        {
            if (!routine.body.MoveNext()) return false;
            routine.frame = frame;
            if (routine.body.Current is WaitForSeconds wait) routine.until = Time.time + wait.seconds;
            return true;
        }

        /// <summary>Calls the component's method of that name, private ones too, as the engine does.</summary>
        internal static void Send(Component c, string method) =>
            c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);

        /// <summary>
        /// Sends Start but never Update, FixedUpdate or LateUpdate, unlike Unity; only coroutines
        /// and the gravity step move things from frame to frame.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var due in pending.Where(p => p.at <= Time.time).ToList())
            {
                pending.Remove(due);
                Object.Destroy(due.obj);
            }
            components.RemoveAll(c => !c);
            foreach (var b in components.OfType<MonoBehaviour>().Where(b => !b.started && b.live).ToList())
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var body in components.OfType<Rigidbody>().Where(r => r.live).ToList()) body.Step(deltaTime);
            Resume(false);
            Resume(true);
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (var r in routines.ToList())
            {
                var due = r.body.Current is WaitForEndOfFrame ? endOfFrame
                    : !endOfFrame && (r.body.Current is WaitForSeconds ? Time.time >= r.until : r.frame < frame);
                if (!r.owner.activeInHierarchy || due && !Step(r)) routines.Remove(r);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}
