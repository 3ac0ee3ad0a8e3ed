// Stand-in for the Unity engine's object model and player loop (UnityEngine: Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform, RectTransform, coroutines, Invoke, Time, Input, Screen, Debug, Application,
// attributes), plus Host: the calls the start and the tests make in place of the Unity player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => ReferenceEquals(this, other) || other == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Unity's Object.ToString gives the name followed by the type in parentheses, while this
        /// stub gives the name alone.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => (T)Clone.Of(original, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone.Of(original, position, rotation);

        /// <summary>
        /// A Transform passed here is queued and then skipped without a word at frame end, while
        /// Unity refuses to destroy a Transform and logs an error.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Host.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj)) Host.DestroyNow(obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefabRoot;
        bool active = true;

        /// <summary>
        /// Unity's tag setter throws for a tag not in the project's tag list, while this field
        /// stores any string.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Host.objects.Add(this);
            foreach (Type type in types)
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => !destroyed && !transform.root.gameObject.prefabRoot;

        /// <summary>
        /// Unity also sends OnEnable and OnDisable when activation changes. This stub sends only
        /// Awake, once per behaviour on the first activation in the scene, and on deactivation it
        /// only stops coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            List<Behaviour> before = value ? null : Behaviours(this).Where(b => b.gameObject.activeInHierarchy).ToList();
            active = value;
            if (value)
            {
                if (inScene)
                    foreach (Behaviour b in Behaviours(this))
                        if (b.gameObject.activeInHierarchy) Host.Awake(b);
            }
            else
                foreach (Behaviour b in before) Host.StopCoroutines(b as MonoBehaviour);
        }

        internal static IEnumerable<Behaviour> Behaviours(GameObject root)
        {
            foreach (Component c in root.components.ToList())
                if (c is Behaviour b) yield return b;
            foreach (Transform child in root.transform.children.ToList())
                foreach (Behaviour b in Behaviours(child.gameObject)) yield return b;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform) return transform;
                RectTransform rect = new RectTransform();
                rect.CopyFrom(transform);
                rect.owner = this;
                components[0] = rect;
                return rect;
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            Serialization.Fill(component, 0);
            Attach(component);
            if (component is Behaviour behaviour && inScene && activeInHierarchy) Host.Awake(behaviour);
            return component;
        }

        /// <summary>
        /// Unity throws for a tag that is not defined, while this stub just returns an empty array.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.objects.Where(o => o.inScene && o.activeInHierarchy && o.tag == tag).ToArray();

    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public string tag { get => owner.tag; set => owner.tag = value; }
        public override string name { get => owner.name; set => owner.name = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, started;

        /// <summary>
        /// Unity sends OnEnable or OnDisable when this changes on an active object. This setter
        /// only flips the flag, so Start and the update messages wait or stop, but no message is
        /// sent.
        /// </summary>
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isActiveAndEnabled => m_Enabled && owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            Host.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines() => Host.StopCoroutines(this);

        public void Invoke(string methodName, float time) =>
            Host.invokes.Add(new Host.Invocation { target = this, method = methodName, due = Time.time + time, frame = Time.frameCount });

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal float resumeTime;
        internal int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Step()
        {
            while (!done)
            {
                if (owner.destroyed || !owner.gameObject.activeInHierarchy) { done = true; return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Host.Report(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object current = top.Current;
                // In Unity, yielding a Coroutine waits until that coroutine ends. Here a yielded
                // Coroutine, like yield null or any object other than an IEnumerator,
                // WaitForSeconds or WaitForEndOfFrame, resumes on the next frame.
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                frame = Time.frameCount;
                endOfFrame = current is WaitForEndOfFrame;
                resumeTime = current is WaitForSeconds wait ? Time.time + wait.seconds : float.NegativeInfinity;
                return;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        internal void CopyFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
            parentTransform = other.parentTransform;
            children.AddRange(other.children);
            foreach (Transform child in children) child.parentTransform = this;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(other)] = this;
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 lossyScale => parentTransform == null ? m_LocalScale : Vector3.Scale(parentTransform.lossyScale, m_LocalScale);

        public Quaternion rotation
        {
            get => parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation;
            set => m_LocalRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 position
        {
            get => parentTransform == null ? m_LocalPosition
                : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, m_LocalPosition);
            set
            {
                if (parentTransform == null) { m_LocalPosition = value; return; }
                Vector3 local = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                m_LocalPosition = Divide(local, parentTransform.lossyScale);
            }
        }

        static Vector3 Divide(Vector3 v, Vector3 scale) => new Vector3(
            scale.x == 0 ? v.x : v.x / scale.x, scale.y == 0 ? v.y : v.y / scale.y, scale.z == 0 ? v.z : v.z / scale.z);

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (!worldPositionStays) return;
            position = worldPosition;
            rotation = worldRotation;
            m_LocalScale = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void Translate(Vector3 translation) => position += rotation * translation;

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchoredPosition;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
    }

    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Space, Return, Escape
    }

    public static class Input
    {
        internal static bool held, down, up;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Unity also reports buttons 1 and 2. These three methods report only button 0, and any
        /// other index always gives false.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Screen
    {
        /// <summary>
        /// Unity gives the real window size, while this stub always reports a portrait 1080 by 1920
        /// screen.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        /// <summary>
        /// Unity gives false in edit mode and the platform actually running, while this stub always
        /// gives true and always Android.
        /// </summary>
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// Unity gives the Assets folder in the editor or the player's data folder, while this stub
        /// gives the program's base directory without a trailing separator.
        /// </summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    // The Unity player's part: the frame loop, and what the start and the tests feed it.
    public static class Host
    {
        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public int frame;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static float fixedAccumulator;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public const float FrameTime = 1f / 60;

        // Exceptions thrown by the scripts' messages: logged, as the Unity console does, and kept here.
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void Reset()
        {
            foreach (GameObject o in objects.ToList()) Kill(o);
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            Physics2D.pairs.Clear();
            Exceptions.Clear();
            Time.time = Time.deltaTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            fixedAccumulator = 0;
            Input.held = Input.down = Input.up = false;
            Input.keysDown.Clear();
            Input.mousePosition = Vector3.zero;
            PlayerPrefs.FilePath = null;
            PlayerPrefs.DeleteAll();
        }

        public static GameObject Prefab(string name) => new GameObject(name) { prefabRoot = true };

        public static void SetMouse(Vector3 screenPosition, bool held)
        {
            Input.mousePosition = screenPosition;
            if (held && !Input.held) Input.down = true;
            if (!held && Input.held) Input.up = true;
            Input.held = held;
        }

        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);

        public static void ApplicationPause(bool paused)
        {
            foreach (Behaviour b in SceneBehaviours()) Send(b, "OnApplicationPause", paused);
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Frame();
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (Behaviour b in SceneBehaviours())
                if (!b.started && b.awoken && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    Send(b, "Start");
                }

            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1E-06f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                SendToRunning("FixedUpdate");
                Physics2D.Step();
            }
            Time.deltaTime = frameDelta;

            SendToRunning("Update");

            foreach (Invocation call in invokes.Where(i => i.frame < Time.frameCount && i.due <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (!call.target.destroyed) Send(call.target, call.method);
            }
            foreach (Coroutine c in coroutines.Where(c => !c.endOfFrame && c.frame < Time.frameCount && c.resumeTime <= Time.time).ToList())
                if (!c.done) c.Step();
            foreach (Coroutine c in coroutines.Where(c => c.endOfFrame).ToList())
                if (!c.done) c.Step();
            coroutines.RemoveAll(c => c.done);

            foreach (Object o in pendingDestroy.ToList()) DestroyNow(o);
            pendingDestroy.Clear();

            Input.down = Input.up = false;
            Input.keysDown.Clear();
        }

        internal static IEnumerable<Behaviour> SceneBehaviours()
        {
            foreach (GameObject o in objects.ToList())
                if (o.inScene && o.activeInHierarchy)
                    foreach (Component c in o.components.ToList())
                        if (c is Behaviour b) yield return b;
        }

        static void SendToRunning(string method)
        {
            foreach (Behaviour b in SceneBehaviours())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, method);
        }

        internal static void Awake(Behaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Send(b, "Awake");
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner) c.done = true;
        }

        internal static void Send(Component target, string method, params object[] args)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; t != null && info == null; t = t.BaseType)
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                methods[(type, method)] = info;
            }
            if (info == null) return;
            try { info.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                go.transform.SetParent(null, false);
                Kill(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.owner.components.Remove(c);
                Retire(c);
            }
        }

        static void Kill(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList()) Kill(child.gameObject);
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components) Retire(c);
        }

        static void Retire(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour m) StopCoroutines(m);
        }
    }
}
