// A plain stand-in for the Unity engine, not a rebuild of it: only the types and members that the
// scripts, the other stand-ins and the start call, doing just enough for the scripts to run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public static class Engine
    {
        public static string Scene;
        internal static List<GameObject> objs = new();
        internal static List<(GameObject g, double due)> doomed = new();
        internal static List<Routine> routines = new();
        static HashSet<(Collider, Collider)> touching = new();
        internal static double now;

        internal class Routine { public MonoBehaviour owner; public string name; public IEnumerator it; public double due; }

        internal static List<T> Live<T>() => objs.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToList();

        internal static object Call(object o, string m, params object[] a) =>
            o.GetType().GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(o, a);

        internal static void Step(Routine r)
        {
            if (r.it.MoveNext()) r.due = now + ((r.it.Current as WaitForSeconds)?.seconds ?? 0);
            else routines.Remove(r);
        }

        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            now += Time.deltaTime;
            while (Live<MonoBehaviour>().Where(b => !b.awoke).ToList() is { Count: > 0 } asleep)
                foreach (var b in asleep) { b.awoke = true; Call(b, "Awake"); }
            foreach (var b in Live<MonoBehaviour>().Where(b => b.enabled && !b.started)) { b.started = true; Call(b, "Start"); }
            foreach (var b in Live<MonoBehaviour>().Where(b => b.enabled)) Call(b, "Update");
            foreach (var r in routines.ToList()) if (routines.Contains(r) && now >= r.due - 1e-4) Step(r);
            foreach (var n in Live<NavMeshAgent>()) n.Move(Time.deltaTime);
            var cs = Live<Collider>().Where(c => c.enabled).ToList();
            var touch = new HashSet<(Collider, Collider)>();
            // Triggers fire when two enabled colliders' positions are within 1 unit; collider
            // size, isTrigger and rigidbodies are ignored, though Unity takes them into account.
            foreach (var a in cs) foreach (var b in cs)
                if (!ReferenceEquals(a, b) && Vector3.Distance(a.transform.position, b.transform.position) <= 1 && touch.Add((a, b)) && !touching.Contains((a, b)))
                    foreach (var m in a.gameObject.comps.OfType<MonoBehaviour>()) Call(m, "OnTriggerEnter", b);
            touching = touch;
            doomed.RemoveAll(d => now >= d.due - 1e-4 && (d.g.destroyed = true));
            objs.RemoveAll(g => Dead(g) && Kill(g));
            routines.RemoveAll(r => !r.owner);
        }

        static bool Dead(GameObject g) => g.destroyed || g.transform.parent is Transform p && Dead(p.gameObject);

        static bool Kill(GameObject g)
        {
            g.destroyed = true;
            g.comps.ForEach(c => c.destroyed = true);
            return true;
        }

        internal static void Clear()
        {
            objs.ForEach(g => Kill(g));
            objs.Clear(); doomed.Clear(); routines.Clear(); touching.Clear();
        }
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static void Destroy(GameObject g, float t = 0) => Engine.doomed.Add((g, Engine.now + t));

        /// <summary>
        /// Unlike Unity, the clone is always active, even when the original is inactive, and only
        /// the original's own components are copied, not its child objects.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var g = new GameObject(original.name + "(Clone)") { tag = original.tag };
            g.transform.position = position;
            g.transform.rotation = rotation;
            foreach (var c in original.comps.Skip(1)) g.comps.Add(c.Clone(g));
            return g;
        }

        public static Object FindObjectOfType(Type t) => Engine.Live<Component>().FirstOrDefault(t.IsInstanceOfType);
    }

    public class GameObject : Object
    {
        internal List<Component> comps = new();
        public string tag = "Untagged";
        public bool activeSelf = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objs.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;
        /// <summary>
        /// Awake waits for the next Engine.Frame here, whereas Unity calls it during AddComponent
        /// on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() { var c = new T { gameObject = this }; comps.Add(c); return c; }
        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// An undefined tag simply matches nothing here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objs.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public new string name => gameObject.name;

        internal Component Clone(GameObject g) { var c = (Component)MemberwiseClone(); c.gameObject = g; return c; }
        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            var c = GetComponent<T>();
            return c != null || transform.parent is null ? c : transform.parent.GetComponentInParent<T>();
        }

        public T GetComponentInChildren<T>() => Engine.objs.Where(g => ReferenceEquals(g.transform.parent, transform) && g.activeInHierarchy)
            .Select(g => g.transform.GetComponentInChildren<T>()).Prepend(GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoke, started;

        public void StartCoroutine(string method)
        {
            var r = new Engine.Routine { owner = this, name = method, it = (IEnumerator)Engine.Call(this, method) };
            Engine.routines.Add(r);
            Engine.Step(r);
        }

        public void StopCoroutine(string method) => Engine.routines.RemoveAll(r => ReferenceEquals(r.owner, this) && r.name == method);
    }

    public class Transform : Component
    {
        Vector3 local;
        /// <summary>
        /// Assigning parent keeps the local offset, so the world position moves with the new
        /// parent; Unity's parent setter keeps the world position instead.
        /// </summary>
        public Transform parent;
        public Quaternion rotation = Quaternion.identity;

        /// <summary>
        /// World position is the parent's position plus an offset; parent rotation and scale are
        /// ignored, though Unity applies them.
        /// </summary>
        public Vector3 position
        {
            get => parent is null ? local : parent.position + local;
            set => local = parent is null ? value : value - parent.position;
        }

        public void Translate(Vector3 v) => position += rotation * v;

        public void LookAt(Vector3 point)
        {
            var m = N.Matrix4x4.CreateWorld(N.Vector3.Zero, -(point - position).N, N.Vector3.UnitY);
            rotation = new Quaternion { q = N.Quaternion.CreateFromRotationMatrix(m) };
        }
    }

    public struct Quaternion
    {
        internal N.Quaternion q;
        public static Quaternion identity => new Quaternion { q = N.Quaternion.Identity };
        public static Vector3 operator *(Quaternion r, Vector3 v) => new Vector3(N.Vector3.Transform(v.N, r.q));
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal N.Vector3 N => new N.Vector3(x, y, z);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => N.Length();
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.N + b.N);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.N - b.N);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.N * f);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3? target;
        public Vector3 destination { get => target ?? transform.position; set => target = value; }
        public bool SetDestination(Vector3 target) { destination = target; return true; }

        /// <summary>
        /// Moves in a straight line at constant speed, with no acceleration and no path around
        /// obstacles, unlike a Unity NavMeshAgent.
        /// </summary>
        internal void Move(float dt)
        {
            if (!enabled || target is not Vector3 to) return;
            var way = to - transform.position;
            transform.position = way.magnitude <= speed * dt ? to : transform.position + way * (speed * dt / way.magnitude);
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        List<string> raised = new();
        public void SetBool(string name, bool value) { raised.Remove(name); if (value) raised.Add(name); }
        /// <summary>
        /// The current state is the last bool set true, not a state reached through an Animator
        /// Controller's transitions as in Unity.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = raised.LastOrDefault() ?? "" };
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"Sound {clip.name} at volume {volume}");
    }

    public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class Collider : Behaviour { }
    public class BoxCollider : Collider { }
    public class SpriteRenderer : Behaviour { }
    public class Light : Behaviour { public float intensity = 1; }
    public class Terrain : Behaviour { public TerrainData terrainData; }
    public class TerrainData : Object { public SplatPrototype[] splatPrototypes; }
    public class SplatPrototype { public Texture2D texture; }
    public class Texture2D : Object { }
    public class AudioClip : Object { }

    public static class Time { public static float deltaTime, timeScale = 1; }
    public static class Debug { public static void Log(object message) => Console.WriteLine(message); }

    public static class Random
    {
        static System.Random generator = new System.Random(1);
        public static void InitState(int seed) => generator = new System.Random(seed);
        public static float value => (float)generator.NextDouble();
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory only, whereas Unity's PlayerPrefs are saved to disk.
        /// </summary>
        static Dictionary<string, object> prefs = new();
        public static string GetString(string key) => prefs.GetValueOrDefault(key) as string ?? "";
        public static int GetInt(string key) => prefs.GetValueOrDefault(key) is int i ? i : 0;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static void SetInt(string key, int value) => prefs[key] = value;
    }

    public static class Application
    {
        public static void OpenURL(string url) => Console.WriteLine("Open " + url);
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Clears the world at once and builds nothing; Unity completes a scene load in the next
        /// frame and creates that scene's objects.
        /// </summary>
        public static void LoadScene(string name)
        {
            Console.WriteLine("Load scene " + name);
            Engine.Clear();
            Engine.Scene = name;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; }
}
