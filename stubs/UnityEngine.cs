// Stand-in for the Unity engine (UnityEngine): only what the game and the example call,
// and Engine, the frame loop that Unity itself runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object {
    public string name;
    internal bool dead;
    internal virtual bool Alive => !dead;

    public static implicit operator bool(Object o) => o is not null && o.Alive;
    public static bool operator ==(Object a, Object b) => a || b ? ReferenceEquals(a, b) : true;
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static void Destroy(Object o, float t = 0f) => Engine.destroys.Add((o, Time.time + t));

    // clones the hierarchy, points references inside it at the clones, then wakes the clone
    public static T Instantiate<T>(T original, Vector3? position = null, Quaternion rotation = default) where T : Object {
        Dictionary<Object, Object> map = new();
        GameObject clone = Clone(original is Component c ? c.gameObject : original as GameObject, map);
        clone.name += "(Clone)";
        clone.transform.position = position ?? clone.transform.position;
        foreach (Object o in map.Values) {
            for (Type t = o.GetType(); t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.GetValue(o) is Object r && map.TryGetValue(r, out Object n)) {
                        f.SetValue(o, n);
                    }
                    else if (f.FieldType == typeof(Events.UnityEvent)) {
                        f.SetValue(o, new Events.UnityEvent()); // listeners added at run time are not copied
                    }
                }
            }
        }
        foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy)) {
            Engine.Awake(b);
        }
        return (T)map[original];
    }

    static GameObject Clone(GameObject g, Dictionary<Object, Object> map) {
        var c = new GameObject(g.name) { tag = g.tag };
        c.SetActive(g.activeSelf);
        c.transform.localPosition = g.transform.localPosition;
        map[g] = c;
        map[g.transform] = c.transform;
        foreach (Component k in g.components.Skip(1)) {
            // Copies every field, private ones too, while Unity copies only serialized fields and
            // leaves the rest at their defaults.
            var n = (Component)k.MemberwiseClone();
            n.gameObject = c;
            c.components.Add(n);
            map[k] = n;
        }
        foreach (Transform child in g.transform.children) {
            Clone(child.gameObject, map).transform.SetParent(c.transform, false);
        }
        return c;
    }
}

public class GameObject : Object {
    internal static List<GameObject> all = new();
    internal List<Component> components = new();
    public string tag = "Untagged";
    public Transform transform;
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public GameObject(string name) {
        this.name = name;
        transform = AddComponent<Transform>();
        all.Add(this);
    }

    /// <summary>
    /// Sends no Awake or OnEnable here; a newly active behaviour wakes at the next Engine.Frame,
    /// while Unity wakes it during SetActive.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new() {
        T c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    internal static List<GameObject> Active() => all.Where(g => g.activeInHierarchy).ToList();
    public static GameObject Find(string name) => Active().FirstOrDefault(g => g.name == name);
    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    public static GameObject[] FindGameObjectsWithTag(string tag) => Active().Where(g => g.tag == tag).ToArray();
}

public class Component : Object {
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    internal override bool Alive => !dead && gameObject.Alive;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component {
    internal bool awoken, started;

    public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine, null);
    public void StartCoroutine(string methodName) => Engine.Run(this, (IEnumerator)Engine.Send(this, methodName), methodName);
    public void StopCoroutine(string methodName) => Engine.routines.RemoveAll(r => r.owner == this && r.name == methodName);
}

public class Transform : Component, IEnumerable {
    public Vector3 localPosition;
    public Transform parent;
    internal List<Transform> children = new();

    public Vector3 position {
        // Adds the parent's position only; Unity also applies the parent's rotation and scale.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public void SetParent(Transform p, bool worldPositionStays = true) {
        Vector3 world = position;
        parent?.children.Remove(this);
        parent = p;
        p?.children.Add(this);
        if (worldPositionStays) {
            position = world;
        }
    }

    public IEnumerator GetEnumerator() => children.GetEnumerator();
}

public class Rigidbody : Component {
    public Vector3 velocity;
    public bool isKinematic;

    /// <summary>
    /// Treats every body as mass 1 with no gravity, drag or collisions; in Unity, bodies fall under
    /// gravity by default.
    /// </summary>
    public void AddForce(Vector3 force) => velocity += force * Time.deltaTime;
}

// a box, centred on its transform
public class Collider : Component {
    public bool enabled = true, isTrigger;
    public Vector3 size = new Vector3(1f, 1f, 1f);

    /// <summary>
    /// Tests one point only, the body's origin, so a trigger fires when that point enters the box;
    /// Unity fires on any overlap with the body's colliders.
    /// </summary>
    internal bool Contains(Vector3 p) {
        Vector3 d = p - transform.position;
        return Math.Abs(d.x) <= size.x / 2 && Math.Abs(d.y) <= size.y / 2 && Math.Abs(d.z) <= size.z / 2;
    }
}

public class CanvasGroup : Component {
    public float alpha = 1f;
}

public class CanvasRenderer {
    public float alpha = 1f;

    public void SetAlpha(float value) => alpha = value;
}

public class AudioClip : Object { }

public class AudioSource : Component {
    public float volume;

    public void PlayOneShot(AudioClip clip) {
        if (AudioListener.volume != 0) {
            Console.WriteLine("sound: " + clip.name);
        }
    }
}

public static class AudioListener {
    public static float volume = 1f;
}

public class TooltipAttribute : Attribute {
    public TooltipAttribute(string tooltip) { }
}

public class WaitForSeconds {
    internal float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class WaitForEndOfFrame { }

public static class Time {
    public static float time, deltaTime, unscaledDeltaTime, timeScale = 1f;
}

public enum KeyCode { A, D, R, S, W, Escape, UpArrow, DownArrow, LeftArrow, RightArrow }

public static class Input {
    static HashSet<KeyCode> held = new(), down = new(), up = new();
    static bool tapped;

    public static bool anyKey => held.Count > 0 || tapped;
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    /// <summary>
    /// The button number is ignored here; Unity reports each mouse button separately.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => tapped;

    // stand-in only: what the player does before the next frame
    public static void Tap() => tapped = true;

    public static void Press(KeyCode key) {
        if (held.Add(key)) {
            down.Add(key);
        }
    }

    public static void Release(KeyCode key) {
        if (held.Remove(key)) {
            up.Add(key);
        }
    }

    internal static void EndFrame(bool releaseAll) {
        down.Clear();
        up.Clear();
        tapped = false;
        if (releaseAll) {
            held.Clear();
        }
    }
}

// in memory; Save writes the file given to Open, so progress survives a restart
public static class PlayerPrefs {
    static Dictionary<string, string> prefs = new();
    static string file;
    static CultureInfo inv = CultureInfo.InvariantCulture;

    // stand-in only: null keeps the prefs in memory
    public static void Open(string path) {
        file = path;
        prefs = path != null && File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(kv => kv[0], kv => kv[1]) : new();
    }

    public static void Save() {
        if (file != null) {
            File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static bool HasKey(string key) => prefs.ContainsKey(key);
    public static void DeleteKey(string key) => prefs.Remove(key);
    public static void SetString(string key, string value) => prefs[key] = value;
    public static string GetString(string key) => prefs.TryGetValue(key, out string v) ? v : "";
    public static void SetInt(string key, int value) => SetString(key, value.ToString(inv));
    public static int GetInt(string key) => int.TryParse(GetString(key), inv, out int v) ? v : 0;
    public static void SetFloat(string key, float value) => SetString(key, value.ToString(inv));
    public static float GetFloat(string key) => float.TryParse(GetString(key), inv, out float v) ? v : 0f;
}

// what lies under the inactive object named Resources
public static class Resources {
    public static Object Load(string path) => GameObject.all.FirstOrDefault(g => g.name == path && g.transform.parent?.gameObject.name == "Resources");
}

public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 zero => default;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1f;
    public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
    public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
}

public struct Quaternion {
    public static Quaternion identity => default;
}

public static class Mathf {
    public static float Abs(float f) => Math.Abs(f);
    public static int RoundToInt(float f) => (int)Math.Round(f);
    public static float MoveTowards(float current, float target, float maxDelta) => Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
}

public static class Random {
    static System.Random rng = new();
    public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
}

public static class Debug {
    public static void Log(object message) => Console.WriteLine(message);
}

// the host's loop: one call plays one frame of fixed length
public static class Engine {
    public const float FrameTime = 0.02f;
    internal class Routine { internal MonoBehaviour owner; internal string name; internal IEnumerator it; internal float until; }
    internal static List<Routine> routines = new();
    internal static List<(Object o, float at)> destroys = new();
    static HashSet<(Rigidbody, Collider)> inside = new();

    // an empty scene, empty prefs held in memory, default time, sound and ads
    public static void Reset() {
        GameObject.all.ForEach(g => g.dead = true);
        GameObject.all.Clear();
        routines.Clear();
        destroys.Clear();
        inside.Clear();
        (Time.time, Time.timeScale, AudioListener.volume, Advertisements.Advertisement.ready) = (0f, 1f, 1f, true);
        Input.EndFrame(true);
        PlayerPrefs.Open(null);
    }

    // Awake, Start, Update, coroutines, rigidbody motion and triggers, due Destroys, then input cleared
    public static void Frame() {
        Time.unscaledDeltaTime = FrameTime;
        Time.deltaTime = FrameTime * Time.timeScale;
        Time.time += Time.deltaTime;
        List<MonoBehaviour> behaviours = Components<MonoBehaviour>();
        behaviours.ForEach(Awake);
        foreach (MonoBehaviour b in behaviours.Where(b => b && !b.started)) {
            b.started = true;
            Send(b, "Start");
        }
        foreach (MonoBehaviour b in behaviours.Where(b => b && b.gameObject.activeInHierarchy)) {
            Send(b, "Update");
        }
        foreach (Routine r in routines.ToList()) {
            // Only a destroyed owner loses its coroutines here; Unity also stops them when the
            // owner's object is deactivated.
            if (!r.owner) {
                routines.Remove(r);
            }
            else if (routines.Contains(r) && Time.time >= r.until) {
                Step(r);
            }
        }
        List<Collider> colliders = Components<Collider>();
        foreach (Rigidbody body in Components<Rigidbody>()) {
            body.transform.position += body.isKinematic ? Vector3.zero : body.velocity * Time.deltaTime;
            foreach (Collider c in colliders) {
                if (!c.isTrigger || !c.enabled || !c.Contains(body.transform.position)) {
                    inside.Remove((body, c));
                }
                else if (inside.Add((body, c))) {
                    // OnTriggerEnter goes only to behaviours on the body's object; Unity also
                    // sends it to those on the trigger's object.
                    body.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => Send(b, "OnTriggerEnter", c));
                }
            }
        }
        foreach (var d in destroys.Where(d => d.at <= Time.time).ToList()) {
            destroys.Remove(d);
            Kill(d.o);
        }
        Input.EndFrame(false);
    }

    static List<T> Components<T>() => GameObject.Active().SelectMany(g => g.components.OfType<T>()).ToList();

    internal static object Send(MonoBehaviour b, string method, params object[] args) =>
        b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);

    internal static void Awake(MonoBehaviour b) {
        if (!b.awoken) {
            b.awoken = true;
            Send(b, "Awake");
        }
    }

    internal static void Run(MonoBehaviour owner, IEnumerator it, string name) {
        var r = new Routine { owner = owner, it = it, name = name };
        routines.Add(r);
        Step(r);
    }

    static void Step(Routine r) {
        if (r.it.MoveNext()) {
            // Anything but WaitForSeconds resumes in the next frame's pass, so WaitForEndOfFrame
            // waits a whole frame here, while Unity resumes it at the end of the same frame.
            r.until = r.it.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }
        else {
            routines.Remove(r);
        }
    }

    static void Kill(Object o) {
        if (o is GameObject g) {
            g.transform.children.ToList().ForEach(t => Kill(t.gameObject));
            g.transform.SetParent(null);
            GameObject.all.Remove(g);
        }
        else if (o is Component c) {
            c.gameObject.components.Remove(c);
        }
        o.dead = true;
    }
}
