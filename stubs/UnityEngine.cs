// Stand-in for the Unity engine (namespace UnityEngine): a plain replacement that lets the game's scripts run
// outside Unity. It holds the types and members that src/ uses, and the few that the console host needs to
// play the Unity player's part (Engine.Step and Engine.Reset, Input.Hold, SceneManager.Register).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        /// <summary>
        /// Clones the original's whole GameObject tree: public fields are copied, and a field that points into the
        /// original's tree points to the matching clone; everything else starts fresh.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            // Only public instance fields are copied; Unity also copies private fields marked
            // SerializeField, which start at their defaults in these clones.
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = GameObject.CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    field.SetValue(pair.Value, MapValue(field.GetValue(pair.Key), map));
            clone.transform.SetParent(parent);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.Wake(clone);
            return (T)map[original];
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object o && map.TryGetValue(o, out mapped))
                return mapped;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(MapValue(array.GetValue(i), map), i);
                return copy;
            }
            return value;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Engine.pendingDestroys.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        bool _active = true;

        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = (Transform)Add(typeof(Transform));
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Add(typeof(T));
            // This wakes every not-yet-awoken active behaviour in the object's tree, not just the
            // added one as in Unity.
            Engine.Wake(this);
            return component;
        }

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            if (component is Transform t)
            {
                // A RectTransform takes the place of the plain Transform.
                components.Remove(transform);
                transform = t;
            }
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                Engine.behaviours.Add(behaviour);
            return component;
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) { _active = source._active };
            map[source] = clone;
            foreach (var component in source.components)
                map[component] = component is Transform && !(component is RectTransform) ? clone.transform : clone.Add(component.GetType());
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.rotation = source.transform.rotation;
            foreach (var child in source.transform.children)
            {
                var childClone = CloneTree(child.gameObject, map);
                var local = childClone.transform.localPosition;
                childClone.transform.SetParent(clone.transform);
                childClone.transform.localPosition = local;
            }
            return clone;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>Searches this object and its children, whether active or not.</summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            // Unity's GetComponentInChildren skips inactive objects by default; this one does not.
            return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => (object)c != null);
        }

        public void SetActive(bool value)
        {
            _active = value;
            if (value)
                Engine.Wake(this);
        }

        public bool activeSelf { get { return _active; } }

        public bool activeInHierarchy
        {
            get { return _active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field: unlike Unity's enabled property, changing it sends no OnEnable or
        /// OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    /// <summary>
    /// Awake, Start, Update, LateUpdate and OnDestroy are found by name on the type and its base types, whatever their access.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
    }

    /// <summary>A child keeps its local position, so it moves with its parent.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        public Vector3 localPosition { get; set; }
        /// <summary>
        /// Rotation is stored but never combined with the parent's, and position ignores rotation
        /// and scale, unlike Unity's Transform.
        /// </summary>
        public Quaternion rotation { get; set; }
        public Transform parent { get { return _parent; } }
        public Transform root { get { return _parent == null ? this : _parent.root; } }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public void SetParent(Transform newParent)
        {
            var world = position;
            if (_parent != null)
                _parent.children.Remove(this);
            _parent = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            position = world;
        }
    }

    public class RectTransform : Transform
    {
    }

    /// <summary>The host's part of the Unity player: frames, scene loads and a clean start.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static bool building;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>One frame: Start where due, Update, LateUpdate, then pending destroys and a pending scene load.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            foreach (var b in behaviours.ToList())
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            foreach (var message in new[] { "Update", "LateUpdate" })
                foreach (var b in behaviours.ToList())
                    if (b.started && Runs(b))
                        Send(b, message);
            Input.EndFrame();
            foreach (var obj in pendingDestroys.ToList())
                DestroyNow(obj);
            pendingDestroys.Clear();
            UnityEngine.SceneManagement.SceneManager.EndFrame();
        }

        /// <summary>Destroys every object, even those kept on load, and starts time, input and services afresh.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList())
                DestroyNow(go);
            pendingDestroys.Clear();
            Time.time = 0;
            Time.frameCount = 0;
            // Twice, so that no key stays held, this frame or the last.
            Input.EndFrame();
            Input.EndFrame();
            AudioListener.volume = 1f;
            UnityEngine.Analytics.Analytics.Events.Clear();
            UnityEngine.SceneManagement.SceneManager.Reset();
        }

        static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        /// <summary>Awakes each behaviour of the tree that is active in the hierarchy; while a scene is built, this waits.</summary>
        internal static void Wake(GameObject root)
        {
            if (!building)
                foreach (var b in Tree(root).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                    WakeOne(b);
        }

        internal static void WakeOne(MonoBehaviour b)
        {
            if (b.awoken || b.destroyed || !b.gameObject.activeInHierarchy)
                return;
            b.awoken = true;
            Send(b, "Awake");
        }

        static IEnumerable<GameObject> Tree(GameObject root)
        {
            return new[] { root }.Concat(root.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));
        }

        static void Send(MonoBehaviour b, string message)
        {
            var method = Find(b.GetType(), message);
            if (method == null)
                return;
            try
            {
                method.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static MethodInfo Find(Type type, string message)
        {
            MethodInfo method;
            if (messages.TryGetValue((type, message), out method))
                return method;
            for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, message)] = method;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (var g in Tree(go).ToList())
                {
                    g.destroyed = true;
                    objects.Remove(g);
                    foreach (var c in g.components.ToList())
                        DestroyNow(c);
                }
                go.transform.SetParent(null);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour awoken && awoken.awoken && !awoken.destroyed)
                    Send(awoken, "OnDestroy");
                component.destroyed = true;
                if (!(component is Transform))
                    component.gameObject.components.Remove(component);
                if (component is MonoBehaviour b)
                    behaviours.Remove(b);
            }
        }

        internal static void Build(Action builder)
        {
            int first = behaviours.Count;
            building = true;
            try
            {
                builder();
            }
            finally
            {
                building = false;
            }
            // Every Awake of the new scene runs once the whole scene is built, in creation order.
            foreach (var b in behaviours.Skip(first).ToList())
                WakeOne(b);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// This is a fixed 1/60 s, unlike Unity, where deltaTime is the measured length of the last
        /// frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        internal static int frameCount { get; set; }
    }

    public enum KeyCode
    {
        None, Space, A, D, F, S, W, UpArrow, DownArrow, RightArrow, LeftArrow
    }

    /// <summary>The host holds keys for one frame; GetKeyDown is true only in the first frame a key is held.</summary>
    public static class Input
    {
        static HashSet<KeyCode> _held = new HashSet<KeyCode>(), _heldBefore = new HashSet<KeyCode>();

        public static void Hold(KeyCode key) { _held.Add(key); }
        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _held.Contains(key) && !_heldBefore.Contains(key); }

        internal static void EndFrame()
        {
            _heldBefore = _held;
            _held = new HashSet<KeyCode>();
        }
    }

    public static class Random
    {
        static System.Random _random = new System.Random();

        public static void InitState(int seed) { _random = new System.Random(seed); }

        /// <summary>The max is left out.</summary>
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }

        /// <summary>
        /// The max is never reached here, because NextDouble stays below 1; Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                    v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                while (v.x * v.x + v.y * v.y + v.z * v.z > 1f);
                return v;
            }
        }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float InverseLerp(float a, float b, float value) { return a == b ? 0f : Clamp01((value - a) / (b - a)); }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y) : this(x, y, 0f) { }
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }
    }

    /// <summary>Rotations are never turned in the game; only the identity is needed.</summary>
    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Log("Warning: " + string.Format(format, args)); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogException(Exception exception) { Log("Exception: " + exception); }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
    }

    public static class Application
    {
        /// <summary>From the machine's culture, as Unity reads it from the device.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage language;
                var english = CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
                return Enum.TryParse(english, out language) ? language : SystemLanguage.Unknown;
            }
        }

        /// <summary>There is no web page here: the script is printed.</summary>
        public static void ExternalEval(string script) { Debug.Log("ExternalEval: " + script); }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any active camera counts here and no tag is checked; Unity returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(); } }

        /// <summary>A 1280 by 720 screen showing 10 world units from bottom to top, centred on the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var offset = (position - transform.position) * 72f;
            return new Vector3(640f + offset.x, 360f + offset.y, position.z - transform.position.z);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
        public bool flipX, flipY;
    }

    /// <summary>A blank placeholder with a name.</summary>
    public class Sprite : Object
    {
    }

    /// <summary>Keeps the parameters that were set; a trigger reads true once set, as in Unity.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _parameters = new Dictionary<string, bool>();
        public RuntimeAnimatorController runtimeAnimatorController;

        public void SetTrigger(string name) { _parameters[name] = true; }
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        /// <summary>
        /// Parameters need not be declared and a trigger is never reset. Unity logs a warning for
        /// an unknown parameter and consumes a trigger when a transition uses it.
        /// </summary>
        public bool GetBool(string name) { bool value; return _parameters.TryGetValue(name, out value) && value; }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Straight lines between its keys, level outside them.</summary>
    public class AnimationCurve
    {
        readonly Keyframe[] _keys;

        /// <summary>
        /// Unity interpolates with each key's tangents, which Keyframe(time, value) sets to zero,
        /// giving eased curves; here the segments are straight.
        /// </summary>
        public AnimationCurve(params Keyframe[] keys) { _keys = keys.OrderBy(k => k.time).ToArray(); }

        public float Evaluate(float time)
        {
            if (_keys.Length == 0)
                return 0f;
            if (time <= _keys[0].time)
                return _keys[0].value;
            for (int i = 1; i < _keys.Length; i++)
                if (time <= _keys[i].time)
                {
                    var a = _keys[i - 1];
                    var b = _keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            return _keys[_keys.Length - 1].value;
        }
    }

    /// <summary>A silent clip: a name and a length in seconds.</summary>
    public class AudioClip : Object
    {
        public float length;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    /// <summary>Prints each clip that it plays; silent while AudioListener.volume is 0.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public void Play() { Print(clip, loop ? " (loop)" : ""); }
        public void PlayOneShot(AudioClip oneShot) { Print(oneShot, ""); }

        static void Print(AudioClip played, string suffix)
        {
            if (AudioListener.volume != 0f && played != null)
                Debug.Log("Sound: " + played.name + suffix);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored: unlike in Unity, adding a component with this attribute does not
        /// add the required component.
        /// </summary>
        public RequireComponent(Type type) { }
    }
}
