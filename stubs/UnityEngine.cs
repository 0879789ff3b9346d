// Stand-in for the Unity engine (UnityEngine), which no registry serves: only the members that
// src/, play/ and tests call, in plain C#. Engine is the stand-in's own scene and loop, the part
// that Unity's player does: a built scene wakes on its first frame, and each frame advances Time
// and calls Update. Positions add up along the hierarchy without rotation or scale.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    internal bool destroyed;

    public virtual string name { get; set; }

    // A destroyed object compares equal to null, as the scripts' checks expect.
    public static bool operator ==(Object a, Object b) {
      bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
      return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) { return !(a == b); }

    public override bool Equals(object other) { return base.Equals(other); }

    public override int GetHashCode() { return base.GetHashCode(); }

    public override string ToString() { return $"{name} ({GetType().FullName})"; }

    public static Object Instantiate(Object original) {
      GameObject clone = Engine.Clone((GameObject)original, null);
      Engine.Wake(clone);
      return clone;
    }

    /// <summary>
    /// Takes effect at once in this stub, unlike Unity, which destroys the object at the end of the
    /// current frame.
    /// </summary>
    public static void Destroy(Object o) {
      if (o == null) {
        return;
      }

      GameObject go = o as GameObject;
      if (go == null) {
        o.destroyed = true;
        ((Component)o).gameObject.components.Remove((Component)o);
        return;
      }

      go.transform.parent = null;
      foreach (GameObject g in go.Tree().ToArray()) {
        g.destroyed = true;
        g.components.ForEach(c => c.destroyed = true);
        Engine.objects.Remove(g);
      }
    }

    public static void DestroyImmediate(Object o) { Destroy(o); }

    public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

    public static T[] FindObjectsOfType<T>() where T : Object {
      return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }
  }

  public sealed class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();

    public string tag = "Untagged";
    public int layer;

    public GameObject(string name) {
      this.name = name;
      transform = new Transform { gameObject = this };
      components.Add(transform);
      Engine.objects.Add(this);
    }

    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy {
      get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    /// <summary>
    /// Sends OnEnable (after Awake, the first time) or OnDisable once the scene has woken.
    /// </summary>
    public void SetActive(bool value) {
      bool was = activeInHierarchy;
      activeSelf = value;
      if (was != activeInHierarchy && Engine.loaded && Engine.objects.Contains(this)) {
        Engine.Activate(this, value);
      }
    }

    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

    public Component AddComponent(Type type) {
      foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
        if (!components.Any(r.type.IsInstanceOfType)) {
          AddComponent(r.type);
        }
      }

      // In this stub, a component added after the first frame gets no Awake, OnEnable, Start or
      // Update until its object is turned on again, unlike Unity, which calls Awake and OnEnable
      // at once on an active object.
      Component c = (Component)Activator.CreateInstance(type);
      c.gameObject = this;
      components.Add(c);
      return c;
    }

    public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

    public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
      return Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    internal IEnumerable<GameObject> Tree() {
      return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
    }

    public bool CompareTag(string value) { return tag == value; }

    /// <summary>
    /// Calls the method of that name, private ones and those of base classes included, on each
    /// behaviour of the object; one with no such method is passed over.
    /// </summary>
    public void SendMessage(string methodName, object value = null) {
      // An object with no receiving method is passed over silently in this stub, unlike Unity,
      // whose SendMessage by default logs an error when nothing receives it.
      foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) {
        Engine.Send(b, methodName, value);
      }
    }

    public static GameObject FindGameObjectWithTag(string tag) {
      return Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
    public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
    public Animation animation { get { return GetComponent<Animation>(); } }

    public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

    public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
      return gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    internal Component CopyTo(GameObject go) {
      Component copy = (Component)MemberwiseClone();
      copy.gameObject = go;
      copy.Copied();
      return copy;
    }

    /// <summary>
    /// Called on a copy made by Instantiate, so that the copy keeps no state of the original.
    /// </summary>
    internal virtual void Copied() {
    }
  }

  public class MonoBehaviour : Component {
    internal bool awake, started;

    internal override void Copied() { awake = started = false; }
  }

  public class Transform : Component {
    private Transform _parent;
    internal readonly List<Transform> children = new List<Transform>();

    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = new Vector3(1, 1, 1);

    /// <summary>
    /// Keeps the world position, as Unity does.
    /// </summary>
    public Transform parent {
      get { return _parent; }
      set {
        Vector3 p = position;
        Quaternion r = rotation;
        _parent?.children.Remove(this);
        _parent = value;
        _parent?.children.Add(this);
        position = p;
        rotation = r;
      }
    }

    public Vector3 position {
      get { return _parent == null ? localPosition : _parent.position + localPosition; }
      set { localPosition = _parent == null ? value : value - _parent.position; }
    }

    public Quaternion rotation {
      get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
      set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
    }
  }

  public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero { get { return new Vector3(); } }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

    public override string ToString() {
      return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", x, y, z);
    }
  }

  public struct Quaternion {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
      return new Quaternion(
          a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
          a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
          a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
          a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }
  }

  public static class Time {
    public static float timeScale = 1f;
    /// <summary>
    /// This is always 1/30 s times timeScale here, unlike Unity, which measures the real time of
    /// each frame.
    /// </summary>
    public static float deltaTime { get { return Engine.frameTime * timeScale; } }
    public static float time { get; internal set; }
    public static float realtimeSinceStartup { get; internal set; }
    public static int frameCount { get; internal set; }
  }

  /// <summary>
  /// Only eight keys, numbered from 0, unlike Unity's values (Space is 32 there), so "down 0" means
  /// Space here.
  /// </summary>
  public enum KeyCode {
    Space, Alpha0, Alpha1, Alpha2, Alpha3, DownArrow, RightArrow, LeftArrow,
  }

  /// <summary>
  /// Press and Release are the stand-in's keyboard: Input reports them in the next frame.
  /// </summary>
  public static class Input {
    private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

    public static bool GetKey(KeyCode key) { return held.Contains(key); }

    public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

    public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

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

    internal static void EndFrame() { down.Clear(); up.Clear(); }

    internal static void Clear() { held.Clear(); EndFrame(); }
  }

  public static class Debug {
    /// <summary>
    /// Writes to standard output, between the status lines, unlike Unity, which writes to its
    /// console and log.
    /// </summary>
    public static void Log(object message) { Console.WriteLine(message); }

    public static void LogError(object message) { Console.WriteLine("Error: " + message); }
  }

  public static class Mathf {
    public static float Max(float a, float b) { return Math.Max(a, b); }

    public static float Min(float a, float b) { return Math.Min(a, b); }

    public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

    public static float Clamp01(float value) { return Math.Clamp(value, 0f, 1f); }
  }

  public static class Random {
    public static int Range(int min, int max) { return System.Random.Shared.Next(min, max); }
  }

  /// <summary>
  /// Load serves what the scene has added under a path.
  /// </summary>
  public static class Resources {
    private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

    public static void Add(string path, Object asset) { assets[path] = asset; }

    public static Object Load(string path, Type systemTypeInstance) {
      Object asset;
      return assets.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
    }
  }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public class RequireComponent : Attribute {
    public readonly Type type;

    public RequireComponent(Type type) { this.type = type; }
  }

  public class Collider : Component {
  }

  public class BoxCollider : Collider {
    public Vector3 size = new Vector3(1, 1, 1);
  }

  public class Mesh : Object {
  }

  public class MeshCollider : Collider {
    public Mesh sharedMesh;
  }

  public class SkinnedMeshRenderer : Component {
    public Mesh sharedMesh;
  }

  public class Collision {
    public Collision(GameObject gameObject) { this.gameObject = gameObject; }

    public GameObject gameObject { get; }
  }

  public class AnimationState {
    public float speed = 1f;
    public float time;
  }

  /// <summary>
  /// Clips have no content here: the playing clip's time runs at its speed until another plays.
  /// </summary>
  public class Animation : MonoBehaviour {
    private Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
    private AnimationState playing;

    public AnimationState this[string name] {
      get {
        AnimationState state;
        return states.TryGetValue(name, out state) ? state : null;
      }
    }

    public void AddClip(string name) { states[name] = new AnimationState(); }

    public void Play(string name) {
      playing = this[name];
      if (playing != null) {
        playing.time = 0f;
      }
    }

    private void Update() {
      if (playing != null) {
        playing.time += Time.deltaTime * playing.speed;
      }
    }

    internal override void Copied() {
      base.Copied();
      states = states.ToDictionary(p => p.Key, p => new AnimationState { speed = p.Value.speed });
      playing = null;
    }
  }

  /// <summary>
  /// Not Unity's: the stand-in's scene and frame loop. Objects made before the first frame wake
  /// together on it (Awake and OnEnable on all, then Start); later ones wake when made or first
  /// turned on. Prefabs are taken out of the scene: never woken, never found.
  /// </summary>
  public static class Engine {
    public const float frameTime = 1f / 30f;

    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static bool loaded;

    private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

    public static void NewScene() {
      foreach (GameObject g in objects.ToArray()) {
        Object.Destroy(g);
      }

      loaded = false;
      Time.timeScale = 1f;
      Time.time = Time.realtimeSinceStartup = 0f;
      Time.frameCount = 0;
      Input.Clear();
    }

    public static GameObject Prefab(GameObject go) {
      foreach (GameObject g in go.Tree()) {
        objects.Remove(g);
      }

      return go;
    }

    /// <summary>
    /// Beyond the first frame's wake, a frame sends only Start and Update, with no FixedUpdate or
    /// LateUpdate, unlike Unity.
    /// </summary>
    public static void Frame() {
      if (!loaded) {
        loaded = true;
        foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToArray()) {
          Wake(g);
        }
      }

      foreach (MonoBehaviour b in Live()) {
        if (!b.started) {
          b.started = true;
          Send(b, "Start");
        }
      }

      Time.frameCount++;
      Time.time += Time.deltaTime;
      Time.realtimeSinceStartup += frameTime;

      foreach (MonoBehaviour b in Live()) {
        Send(b, "Update");
      }

      Input.EndFrame();
    }

    private static IEnumerable<MonoBehaviour> Live() {
      foreach (MonoBehaviour b in objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray()) {
        if (b != null && b.awake && b.gameObject.activeInHierarchy) {
          yield return b;
        }
      }
    }

    internal static GameObject Clone(GameObject original, Transform parent) {
      GameObject go = new GameObject(original.name) { tag = original.tag, layer = original.layer };
      go.SetActive(original.activeSelf);
      go.transform.localPosition = original.transform.localPosition;
      go.transform.localRotation = original.transform.localRotation;
      go.transform.localScale = original.transform.localScale;
      go.transform.parent = parent;
      // Components are shallow copies, so a field that points into the original's hierarchy still
      // points there, unlike Unity's Instantiate, which redirects such references to the clone.
      foreach (Component c in original.components.Skip(1)) {
        go.components.Add(c.CopyTo(go));
      }

      foreach (Transform child in original.transform.children) {
        Clone(child.gameObject, go.transform);
      }

      return go;
    }

    internal static void Wake(GameObject g) {
      if (loaded && g.activeInHierarchy) {
        Activate(g, true);
      }
    }

    internal static void Activate(GameObject g, bool on) {
      foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray()) {
        if (on && !b.awake) {
          b.awake = true;
          Send(b, "Awake");
        }

        if (b.awake) {
          Send(b, on ? "OnEnable" : "OnDisable");
        }
      }

      foreach (Transform c in g.transform.children.ToArray()) {
        if (c.gameObject.activeSelf) {
          Activate(c.gameObject, on);
        }
      }
    }

    /// <summary>
    /// An exception in a script is logged and the game goes on, as in Unity.
    /// </summary>
    internal static void Send(MonoBehaviour target, string name, object arg = null) {
      MethodInfo m;
      if (!methods.TryGetValue((target.GetType(), name), out m)) {
        for (Type t = target.GetType(); m == null && t != null; t = t.BaseType) {
          m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
            .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
        }

        methods[(target.GetType(), name)] = m;
      }

      if (m == null) {
        return;
      }

      ParameterInfo[] p = m.GetParameters();
      try {
        // A string argument is converted to the parameter's type, e.g. "3" to an int, where
        // Unity's SendMessage passes the value unchanged.
        m.Invoke(target, p.Length == 0 ? null : new[] { arg == null || p[0].ParameterType.IsInstanceOfType(arg) ?
          arg : Convert.ChangeType(arg, p[0].ParameterType, CultureInfo.InvariantCulture) });
      }
      catch (TargetInvocationException e) {
        Debug.LogError(e.InnerException);
      }
    }
  }
}
