// Stand-in for the Unity engine core: objects, components, transforms, the frame loop with its
// lifecycle messages, coroutines and Invoke, and Instantiate/Destroy. Not a rebuild of the engine:
// only what the game's scripts call, run plainly. The host (example, tests) drives it by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Copy(original, parent, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            return Copy(original, parent, placed =>
            {
                placed.position = position;
                placed.rotation = rotation;
            });
        }

        static T Copy<T>(T original, Transform parent, Action<Transform> place) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // A null original fails here with a NullReferenceException, while Unity's Instantiate
            // throws an ArgumentException saying the object to instantiate is null.
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = EngineLoop.Clone(source, parent, map);
            copy.name = source.name + "(Clone)";
            if (place != null)
            {
                place(copy.transform);
            }
            EngineLoop.Refresh(copy);
            return (T)map[original];
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj)
            {
                EngineLoop.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineLoop.objects.Where(go => go.InScene && go.activeInHierarchy)
                .SelectMany(go => go.components.Cast<Object>().Prepend(go)).OfType<T>()
                .Where(o => !o.destroyed).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        internal bool active = true;

        /// <summary>
        /// Any string is taken as a tag here, while Unity throws when the tag is not one defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is taken as a layer here, while Unity accepts only 0 to 31 and reports an error
        /// for anything else.
        /// </summary>
        public int layer { get; set; }
        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            EngineLoop.objects.Add(this);
        }

        internal bool InScene
        {
            get { return !destroyed && !transform.root.gameObject.asset; }
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                EngineLoop.Refresh(this);
                if (!value)
                {
                    Physics.DropInactive();
                }
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            components.Add(component);
            EngineLoop.FillSerialized(component);
            EngineLoop.RefreshComponent(component);
            return component;
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                yield return this;
                foreach (var child in transform.children.ToArray())
                {
                    foreach (var go in child.gameObject.Tree(includeInactive))
                    {
                        yield return go;
                    }
                }
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return Tree(includeInactive).SelectMany(go => go.components).OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Tree(includeInactive).SelectMany(go => go.components).OfType<T>().ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>());
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            // Every component gets the message here, the Transform included, whether or not this
            // GameObject is active; Unity calls only MonoBehaviours and sends no messages to
            // inactive GameObjects.
            foreach (var component in components.ToArray())
            {
                received |= EngineLoop.Send(component, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }
    }

    public class Component : Object
    {
        GameObject owner;
        internal bool awoken;
        internal bool started;

        internal void Attach(GameObject go)
        {
            owner = go;
        }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public bool CompareTag(string tag) { return owner.CompareTag(tag); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { owner.GetComponentsInChildren(results); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.SendMessage(methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            owner.SendMessage(methodName, null, options);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool m_Enabled = true;
        internal bool onEnableCalled;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    EngineLoop.RefreshComponent(this);
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object waitingFor;
        internal float resumeTime;
        internal int mark;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A routine whose GameObject is inactive is dropped without a word by Step here, while
            // Unity refuses to start it and logs an error.
            return EngineLoop.StartRoutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var method = EngineLoop.FindMethod(GetType(), methodName);
            return EngineLoop.StartRoutine(this, (IEnumerator)method.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.routines.RemoveAll(r => r.owner == this && r.methodName == methodName);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.invokes.Add(new KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>(
                this, new KeyValuePair<string, float>(methodName, Time.time + time)));
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// Min and max are dropped here, while Unity's RangeAttribute keeps them as fields for the
        /// Inspector; in neither is the field clamped at run time.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        /// <summary>
        /// Only one required type is taken here, while Unity's RequireComponent also has
        /// constructors for two and for three types.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }

    /// <summary>
    /// The host's entry to the stand-in engine: a fresh world, scenes and resources as Unity's asset
    /// files would give them, and frames run on a stand-in clock so that runs repeat.
    /// </summary>
    public static class EngineLoop
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>> invokes =
            new List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string activeScene = "";
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static string pendingScene;
        static bool building;
        static bool inFrame;
        static int fixedSteps;
        static float fixedTimeLeft;

        public static void Start()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            destroyQueue.Clear();
            routines.Clear();
            invokes.Clear();
            resources.Clear();
            scenes.Clear();
            activeScene = "";
            pendingScene = null;
            fixedTimeLeft = 0f;
            Time.Reset();
            // The seed is fixed at 0 on every Start so that runs repeat, while Unity seeds its
            // generator afresh at each launch.
            Random.InitState(0);
            Input.Reset();
            Physics.Reset();
            PlayerPrefs.Load();
            var stubs = typeof(EngineLoop).Assembly.GetName().Name;
            Func<Assembly, bool> usesStubs = a => a.GetReferencedAssemblies().Any(r => r.Name == stubs);
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(usesStubs).ToList();
            for (int i = 0; i < assemblies.Count; i++)
            {
                foreach (var reference in assemblies[i].GetReferencedAssemblies())
                {
                    var assembly = Assembly.Load(reference);
                    if (usesStubs(assembly) && !assemblies.Contains(assembly))
                    {
                        assemblies.Add(assembly);
                    }
                }
            }
            foreach (var method in assemblies.SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
            {
                // These methods run on every call to Start, after the world is emptied and before
                // any scene exists, while Unity runs each once per launch and by default only
                // after the first scene has loaded and had Awake.
                method.Invoke(null, null);
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void AddResource(string path, Object asset)
        {
            resources[path] = asset;
        }

        /// <summary>
        /// An object that stands for a prefab asset: it and its children get no lifecycle until a
        /// copy is instantiated. Parent children to it before adding their components.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { asset = true };
        }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--)
            {
                Frame();
            }
        }

        public static void Quit()
        {
            foreach (var behaviour in LiveBehaviours())
            {
                Send(behaviour, "OnApplicationQuit", null);
            }
        }

        public static void Frame()
        {
            inFrame = true;
            Time.BeginFrame(FrameTime);
            Input.BeginFrame();
            StartPending();
            fixedTimeLeft += Time.deltaTime;
            while (fixedTimeLeft >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                foreach (var behaviour in LiveBehaviours())
                {
                    Call(behaviour, "FixedUpdate");
                }
                Physics.Step(Time.fixedDeltaTime);
                fixedSteps++;
                Resume(r => r.waitingFor is WaitForFixedUpdate && r.mark < fixedSteps);
                Time.inFixedStep = false;
            }
            StartPending();
            foreach (var behaviour in LiveBehaviours())
            {
                Call(behaviour, "Update");
            }
            foreach (var invoke in invokes.Where(i => i.Value.Value <= Time.time).ToArray())
            {
                invokes.Remove(invoke);
                if (invoke.Key)
                {
                    Send(invoke.Key, invoke.Value.Key, null);
                }
            }
            Resume(r => (r.waitingFor == null && r.mark < Time.frameCount)
                || (r.waitingFor is WaitForSeconds && r.resumeTime <= Time.time));
            foreach (var behaviour in LiveBehaviours())
            {
                Call(behaviour, "LateUpdate");
            }
            Resume(r => r.waitingFor is WaitForEndOfFrame);
            foreach (var item in destroyQueue.Where(i => i.Value <= Time.time).ToArray())
            {
                destroyQueue.Remove(item);
                DestroyNow(item.Key);
            }
            inFrame = false;
            if (pendingScene != null)
            {
                LoadScene(pendingScene);
            }
        }

        internal static void LoadScene(string name)
        {
            if (inFrame)
            {
                pendingScene = name;
                return;
            }
            pendingScene = null;
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no scene of that name was registered.");
                return;
            }
            foreach (var go in objects.Where(o => o.InScene && o.transform.parent == null).ToArray())
            {
                DestroyNow(go);
            }
            activeScene = name;
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (var go in objects.Where(o => o.InScene && o.transform.parent == null).ToArray())
            {
                Refresh(go);
            }
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return objects.Where(go => go.InScene && go.activeInHierarchy).SelectMany(go => go.components)
                .OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToArray();
        }

        static void StartPending()
        {
            foreach (var behaviour in LiveBehaviours().Where(b => !b.started))
            {
                if (!behaviour.destroyed)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start", null);
                }
            }
        }

        static void Call(MonoBehaviour behaviour, string message)
        {
            if (!behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
            {
                Send(behaviour, message, null);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (!methods.TryGetValue(key, out found))
            {
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[key] = found;
            }
            return found;
        }

        /// <summary>
        /// Calls the component's method of that name, whatever its access; false when it has none.
        /// A method that returns an IEnumerator runs as a coroutine, as Unity's messages do.
        /// </summary>
        internal static bool Send(Component component, string name, object value)
        {
            var method = FindMethod(component.GetType(), name);
            if (method == null)
            {
                return false;
            }
            object result;
            try
            {
                result = method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            if (result is IEnumerator && component is MonoBehaviour)
            {
                StartRoutine((MonoBehaviour)component, (IEnumerator)result, name);
            }
            return true;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine, methodName = name };
            routines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            if (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy || !coroutine.routine.MoveNext())
            {
                routines.Remove(coroutine);
                return;
            }
            var wait = coroutine.routine.Current;
            // A yielded Coroutine counts here as a wait of one frame, as null does, while Unity
            // holds the caller until that coroutine ends.
            coroutine.waitingFor = wait is YieldInstruction && !(wait is Coroutine) ? wait : null;
            coroutine.mark = wait is WaitForFixedUpdate ? fixedSteps : Time.frameCount;
            if (wait is WaitForSeconds)
            {
                coroutine.resumeTime = Time.time + ((WaitForSeconds)wait).seconds;
            }
        }

        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (var coroutine in routines.Where(due).ToArray())
            {
                if (routines.Contains(coroutine))
                {
                    Step(coroutine);
                }
            }
        }

        internal static void Refresh(GameObject root)
        {
            foreach (var go in root.Tree(true).ToArray())
            {
                foreach (var component in go.components.ToArray())
                {
                    RefreshComponent(component);
                }
            }
        }

        /// <summary>
        /// Brings a component's lifecycle in line with its state: Awake and OnEnable once it is live
        /// in the scene, OnDisable when it stops being so.
        /// </summary>
        internal static void RefreshComponent(Component component)
        {
            var go = component.gameObject;
            bool live = !building && !component.destroyed && go.InScene && go.activeInHierarchy;
            if (live && !component.awoken)
            {
                component.awoken = true;
                Send(component, "Awake", null);
            }
            var behaviour = component as Behaviour;
            if (behaviour == null)
            {
                return;
            }
            bool on = live && behaviour.enabled && !component.destroyed;
            if (on && !behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = true;
                Send(component, "OnEnable", null);
            }
            else if (!on && behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = false;
                Send(component, "OnDisable", null);
                if (!go.activeInHierarchy || component.destroyed)
                {
                    routines.RemoveAll(r => ReferenceEquals(r.owner, component));
                }
            }
        }

        static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (obj.destroyed)
            {
                return;
            }
            if (go == null)
            {
                // Nothing here refuses a Transform, while Unity will not destroy a Transform
                // component on its own and reports an error instead.
                var component = (Component)obj;
                component.destroyed = true;
                RefreshComponent(component);
                if (component.awoken)
                {
                    Send(component, "OnDestroy", null);
                }
                component.gameObject.components.Remove(component);
                return;
            }
            foreach (var part in go.Tree(true).ToArray())
            {
                foreach (var component in part.components.ToArray())
                {
                    component.destroyed = true;
                    RefreshComponent(component);
                    if (component.awoken)
                    {
                        Send(component, "OnDestroy", null);
                    }
                }
                part.destroyed = true;
                objects.Remove(part);
            }
            go.transform.SetParent(null);
        }

        /// <summary>
        /// Copies a hierarchy as Unity's Instantiate does: each component is constructed anew and
        /// gets its serialized fields, and references inside the hierarchy point at the copies.
        /// </summary>
        internal static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            var copy = CloneTree(source, parent, map, pairs);
            foreach (var pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.active = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.Attach(copy);
                copy.components.Add(clone);
                map[component] = clone;
                pairs.Add(new KeyValuePair<Component, Component>(component, clone));
            }
            foreach (var child in source.transform.children.ToArray())
            {
                CloneTree(child.gameObject, copy.transform, map, pairs);
            }
            return copy;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && ((field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute)))
                        || field.IsDefined(typeof(SerializeField))))
                    {
                        yield return field;
                    }
                }
            }
        }

        /// <summary>
        /// As Unity's serializer does for a new component: serialized strings, arrays, lists and
        /// serializable classes are never null.
        /// </summary>
        internal static void FillSerialized(object target)
        {
            foreach (var field in SerializedFields(target.GetType()).Where(f => f.GetValue(target) == null))
            {
                var type = field.FieldType;
                if (type == typeof(string))
                {
                    field.SetValue(target, string.Empty);
                }
                else if (type.IsArray)
                {
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if ((type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    || (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type)))
                {
                    var value = Activator.CreateInstance(type, true);
                    // Nested serializable classes are followed to any depth here, while Unity's
                    // serializer stops at ten levels.
                    FillSerialized(value);
                    field.SetValue(target, value);
                }
            }
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields(source.GetType()))
            {
                object value;
                if (TryCopy(field.GetValue(source), field.FieldType, map, out value))
                {
                    field.SetValue(target, value);
                }
            }
        }

        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            var obj = value as Object;
            if (value == null || obj != null)
            {
                Object mapped;
                if (obj != null && map.TryGetValue(obj, out mapped))
                {
                    copy = mapped;
                }
                return value == null ? !typeof(Delegate).IsAssignableFrom(type) : true;
            }
            var valueType = value.GetType();
            if (valueType.IsValueType || value is string)
            {
                return true;
            }
            if (valueType.IsArray)
            {
                var array = (Array)value;
                var result = Array.CreateInstance(valueType.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element;
                    TryCopy(array.GetValue(i), valueType.GetElementType(), map, out element);
                    result.SetValue(element, i);
                }
                copy = result;
                return true;
            }
            if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(valueType);
                foreach (var item in (IList)value)
                {
                    object element;
                    TryCopy(item, valueType.GetGenericArguments()[0], map, out element);
                    list.Add(element);
                }
                copy = list;
                return true;
            }
            if (valueType.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
            {
                copy = Activator.CreateInstance(valueType, true);
                CopyFields(value, copy, map);
                return true;
            }
            return false;
        }
    }

    public static class Time
    {
        static float frameDelta;
        static double gameTime;
        static double realTime;

        internal static bool inFixedStep;

        /// <summary>
        /// Inside FixedUpdate this still gives the frame's time here, already advanced by
        /// BeginFrame, while Unity returns Time.fixedTime there, the time of the fixed step.
        /// </summary>
        public static float time { get { return (float)gameTime; } }
        /// <summary>
        /// This advances only by FrameTime per frame, unscaled, rather than by the wall clock as in
        /// Unity, so it repeats from run to run just as time does.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)realTime; } }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; }
        public static float timeScale { get; set; }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta; }
        }

        internal static void Reset()
        {
            gameTime = realTime = 0d;
            frameDelta = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }

        internal static void BeginFrame(float realDelta)
        {
            frameCount++;
            // Summed in decimal steps, so that 50 frames of 0.02 s make exactly one second.
            realTime += (double)(decimal)realDelta;
            frameDelta = realDelta * timeScale;
            gameTime += (double)(decimal)frameDelta;
        }
    }
}
