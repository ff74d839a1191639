// A plain stand-in for Unity, not Unity: only the members the scripts in src/ call, and the few the start (example/)
// needs to build a scene and run its frames. No rendering, no sound (clips started are listed), boxes for physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeFieldAttribute : Attribute { }
    public enum KeyCode { R }
    public enum Space { World }

    public static class Engine
    {
        internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static List<GameObject> all = new(), doomed = new();
        static List<(MonoBehaviour b, float due, IEnumerator e)> waits = new();
        static HashSet<(Collider2D, Collider2D)> touching = new();

        public static List<T> Live<T>() => all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<T>().ToList();
        internal static void Send(GameObject g, string m, params object[] a) { foreach (var b in g.comps.OfType<MonoBehaviour>().ToList()) b.Call(m, a); }
        internal static void Run(MonoBehaviour b, IEnumerator e) { if (e.MoveNext()) waits.Add((b, Time.time + ((e.Current as WaitForSeconds)?.seconds ?? 0), e)); }
        internal static void Clear() { all.Clear(); doomed.Clear(); waits.Clear(); touching.Clear(); }

        public static void Frame()
        {
            // Every frame is a fixed 1/60 second scaled by timeScale, whereas Unity measures the
            // real frame time.
            Time.deltaTime = Time.timeScale / 60; Time.time += Time.deltaTime;
            var live = Live<MonoBehaviour>();
            foreach (var b in live.Where(b => !b.started)) { b.started = true; b.Call("Start"); }
            foreach (var b in live.Where(b => b.gameObject.activeInHierarchy)) b.Call("Update");
            foreach (var r in Live<Rigidbody2D>()) r.transform.position += (Vector3)r.velocity * Time.deltaTime;
            var cs = Live<Collider2D>();
            var now = (from a in cs from b in cs where a != b && a.Overlaps(b) select (a, b)).ToHashSet();
            foreach (var (a, b) in now.Except(touching)) Send(a.gameObject, "OnTriggerEnter2D", b);
            foreach (var (a, b) in touching.Except(now).Where(p => cs.Contains(p.Item1) && cs.Contains(p.Item2))) Send(a.gameObject, "OnTriggerExit2D", b);
            touching = now;
            foreach (var a in Live<Animator>()) a.Tick();
            foreach (var w in waits.ToList().Where(w => w.due <= Time.time)) { waits.Remove(w); if (all.Contains(w.b.gameObject)) Run(w.b, w.e); }
            doomed.ForEach(Remove);
            doomed.Clear(); Input.pressed.Clear();
        }
        static void Remove(GameObject g) { all.Remove(g); g.transform.children.ForEach(c => Remove(c.gameObject)); }
    }

    public class Object
    {
        public static T Instantiate<T>(T o) where T : Object
        {
            var g = o as GameObject ?? (o as Component).gameObject;
            var n = Copy(g);
            return (T)(o is GameObject ? n : (Object)n.comps[g.comps.IndexOf(o as Component)]);
        }
        public static T Instantiate<T>(T o, Vector3 position, Quaternion rotation) where T : Object
        {
            var c = Instantiate(o);
            var t = (c as GameObject)?.transform ?? (c as Component).transform;
            t.position = position; t.rotation = rotation;
            return c;
        }
        static GameObject Copy(GameObject g)
        {
            var n = new GameObject(g.name) { tag = g.tag, activeSelf = g.activeSelf };
            n.transform.localPosition = g.transform.localPosition; n.transform.localAngle = g.transform.localAngle;
            foreach (var c in g.comps.Skip(1))
            {
                var k = n.AddComponent(c.GetType());
                foreach (var f in c.GetType().GetFields(Engine.All).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeFieldAttribute))))
                    f.SetValue(k, f.GetValue(c));
            }
            foreach (var t in g.transform.children) Copy(t.gameObject).transform.parent = n.transform;
            return n;
        }
        /// <summary>
        /// The object only leaves the scene lists at the end of the frame. Its references stay
        /// non-null afterwards, unlike Unity, where a destroyed object compares equal to null.
        /// </summary>
        public static void Destroy(GameObject g) => Engine.doomed.Add(g);
        public static T FindObjectOfType<T>() => Engine.Live<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public string name, tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public readonly Transform transform;
        internal List<Component> comps = new();

        public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); Engine.all.Add(this); }
        public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);
        /// <summary>
        /// This only sets the flag, while Unity also calls OnEnable and OnDisable.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t) { var c = (Component)Activator.CreateInstance(t); c.gameObject = this; comps.Add(c); return c; }
        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public bool CompareTag(string t) => tag == t;
        public static GameObject FindGameObjectWithTag(string t) => Engine.all.FirstOrDefault(g => g.activeInHierarchy && g.tag == t);
        public static GameObject FindWithTag(string t) => FindGameObjectWithTag(t);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string t) => gameObject.CompareTag(t);
    }

    public class Transform : Component
    {
        Transform up;
        internal List<Transform> children = new();
        public Vector3 localPosition;
        public float localAngle;

        public Transform parent { get => up; set { up?.children.Remove(this); up = value; value?.children.Add(this); } }
        float angle => localAngle + (up?.angle ?? 0);
        static Vector3 Turn(Vector3 v, float degrees)
        {
            var r = degrees * MathF.PI / 180;
            return new(v.x * MathF.Cos(r) - v.y * MathF.Sin(r), v.x * MathF.Sin(r) + v.y * MathF.Cos(r), v.z);
        }
        public Vector3 position
        {
            get => up == null ? localPosition : up.position + Turn(localPosition, up.angle);
            set => localPosition = up == null ? value : Turn(value - up.position, -up.angle);
        }
        public Quaternion rotation { get => new() { z = angle }; set => localAngle = value.z - (up?.angle ?? 0); }
        public Vector3 right => Turn(new(1, 0, 0), angle);
        public void Translate(float x, float y, float z) => position += Turn(new(x, y, z), angle);
        /// <summary>
        /// Only the z angle is used and the space argument is ignored, unlike Unity, which honours
        /// all three axes and the space.
        /// </summary>
        public void Rotate(Vector3 eulers, Space space) => localAngle += eulers.z;
        public Transform Find(string n) => children.Find(c => c.gameObject.name == n);
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        internal void Call(string m, params object[] a) => GetType().GetMethod(m, Engine.All)?.Invoke(this, a);
        public void Invoke(string m, float time) => StartCoroutine(Later(m, time));
        IEnumerator Later(string m, float time) { yield return new WaitForSeconds(time); Call(m); }
        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
    }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static float Distance(Vector2 a, Vector2 b) => ((Vector3)a - b).magnitude;
        public static Vector2 MoveTowards(Vector2 a, Vector2 b, float step)
        {
            Vector3 d = (Vector3)b - a;
            return d.magnitude <= step ? b : a + d.normalized * step;
        }
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 forward => new(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : this;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float k) => new(a.x * k, a.y * k, a.z * k);
        public static Vector3 operator *(float k, Vector3 a) => a * k;
    }

    public struct Quaternion
    {
        public float z;
        public static Quaternion identity => default;
        public Vector3 eulerAngles => new(0, 0, z);
        /// <summary>
        /// Only the upwards vector sets the z angle and forward is ignored, while Unity's
        /// LookRotation uses both.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) => new() { z = MathF.Atan2(-upwards.x, upwards.y) * 180 / MathF.PI };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Time
    {
        public static float timeScale = 1, deltaTime, time;
    }

    public static class Input
    {
        public static HashSet<string> keys = new(), pressed = new();
        public static Vector3 mousePosition;
        public static bool GetKey(string k) => keys.Contains(k);
        public static bool GetKeyDown(KeyCode k) => pressed.Contains(k.ToString().ToLower());
        public static bool GetMouseButtonDown(int button) => pressed.Contains("mouse" + button);
    }

    public class Camera
    {
        public static Camera main = new();
        /// <summary>
        /// The point is returned unchanged, so screen and world coordinates are the same here,
        /// unlike Unity's camera projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
    }

    public static class Random
    {
        static System.Random random = new();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Application
    {
        public static bool quit;
        /// <summary>
        /// This only sets a flag that Game.Main checks, while Unity closes the player.
        /// </summary>
        public static void Quit() => quit = true;
    }

    public class Rigidbody2D : Component
    {
        public float gravityScale;
        public Vector2 velocity;
    }

    public class Collider2D : Component
    {
        public Vector2 size = new(1, 1);
        internal bool Overlaps(Collider2D o)
        {
            Vector3 d = transform.position - o.transform.position;
            return Math.Abs(d.x) * 2 < size.x + o.size.x && Math.Abs(d.y) * 2 < size.y + o.size.y;
        }
    }

    public class Animator : Component
    {
        public string eventBool, eventMethod;
        public float eventEvery;
        Dictionary<string, bool> bools = new();
        float time;
        public void SetBool(string n, bool value) => bools[n] = value;
        public bool GetBool(string n) => bools.GetValueOrDefault(n);
        internal void Tick()
        {
            time = eventBool != null && GetBool(eventBool) ? time + Time.deltaTime : 0;
            if (time > 0 && time >= eventEvery) { time = 0; Engine.Send(gameObject, eventMethod); }
        }
    }

    public class AudioClip
    {
        public string name;
        public float length;
    }

    public class AudioSource : Component
    {
        public static List<string> played = new();
        public AudioClip clip;
        float end;
        public bool isPlaying => Time.time < end;
        public void Play() => PlayOneShot(clip);
        public void PlayOneShot(AudioClip c) { played.Add(c.name); end = Time.time + c.length; }
        public void Stop() => end = 0;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component { public Color color; }
    public class Text : Component { public string text; }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        public static Dictionary<string, Action> scenes = new();
        static string current;
        /// <summary>
        /// The builder runs at once, whereas Unity finishes loading a scene in the next frame.
        /// </summary>
        public static void LoadScene(string name) { Engine.Clear(); current = name; scenes[name](); }
        /// <summary>
        /// The index is ignored and the current scene is always returned.
        /// </summary>
        public static Scene GetSceneAt(int index) => new() { name = current };
    }
}
