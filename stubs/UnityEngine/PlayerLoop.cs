// Stand-in for the Unity engine's player loop and scene: the scene's root objects, the MonoBehaviour
// messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), coroutines on a virtual clock,
// delayed destruction and Instantiate's copy of an object tree. The start loads the scene once and
// then calls Frame(deltaTime) for every frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the scene's state in static lists: root objects, registered behaviours, running
    /// coroutines and a queue of timed destructions. Load wakes the active objects through
    /// Activate, and each Frame moves the clock on, sends Start and Update, steps the due
    /// coroutines and then destroys what is due. Cloner builds Instantiate's copy inactive,
    /// registers its scripts and only then activates it.
    /// </summary>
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

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal int resumeFrame;
        internal float resumeTime;
        internal Coroutine waitFor;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    public static class PlayerLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        static bool running;
        static int frameCount;
        public static bool quitRequested { get; internal set; }
        public static IReadOnlyList<GameObject> sceneRoots => roots;

        /// <summary>Empties the scene and resets the clock, for a new run.</summary>
        public static void Reset()
        {
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            running = false;
            quitRequested = false;
            frameCount = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            Input.Clear();
        }

        /// <summary>The scene is loaded: every active object gets Awake and OnEnable.</summary>
        public static void Load()
        {
            running = true;
            foreach (var root in roots.ToList())
                if (root.activeInHierarchy)
                    Activate(root);
        }

        /// <summary>One frame: the clock moves on, then Start, Update, due coroutines and destruction.</summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.NextFrame();

            foreach (var behaviour in behaviours.ToList())
            {
                if (behaviour.started || !Runs(behaviour)) continue;
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            // Only Start and Update are sent each frame; Unity also sends FixedUpdate and
            // LateUpdate, which no script gets here.
            foreach (var behaviour in behaviours.ToList())
                if (behaviour.started && Runs(behaviour))
                    Send(behaviour, "Update");

            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.done) continue;
                if (coroutine.owner != null && !coroutine.owner.gameObject.activeInHierarchy)
                    coroutine.done = true;
                else if (frameCount >= coroutine.resumeFrame && Time.time >= coroutine.resumeTime && (coroutine.waitFor == null || coroutine.waitFor.done))
                    Step(coroutine);
            }
            coroutines.RemoveAll(coroutine => coroutine.done);

            foreach (var item in destroyQueue.Where(item => item.time <= Time.time).ToList())
            {
                destroyQueue.Remove(item);
                DestroyNow(item.target);
            }
        }

        static bool Runs(MonoBehaviour behaviour)
        {
            return behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            if (running && behaviour.gameObject.activeInHierarchy)
                Wake(behaviour);
        }

        static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                Send(behaviour, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (!running || go.activeInHierarchy == wasActive) return;
            if (wasActive)
                Deactivate(go);
            else
                Activate(go);
        }

        internal static void EnabledChanged(MonoBehaviour behaviour)
        {
            if (!running || !behaviour.gameObject.activeInHierarchy) return;
            if (behaviour.enabled)
                Wake(behaviour);
            else if (behaviour.awoken)
                Send(behaviour, "OnDisable");
        }

        static void Activate(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
                if (go.activeInHierarchy)
                    Wake(behaviour);
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf)
                    Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                StopCoroutines(behaviour);
                if (behaviour.awoken && behaviour.enabled)
                    Send(behaviour, "OnDisable");
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
        }

        /// <summary>Calls a Unity message (a method of that name with no parameters) if the script has one.</summary>
        static void Send(MonoBehaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            if (method == null) return;
            try
            {
                // A Start written to return IEnumerator is only called here, so its body never
                // runs, unlike Unity, which runs such a Start as a coroutine.
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            Step(coroutine);
            if (!coroutine.done)
                coroutines.Add(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in coroutines.Where(coroutine => coroutine.owner == owner))
                coroutine.done = true;
        }

        /// <summary>Runs a coroutine up to its next yield and records when it goes on.</summary>
        static void Step(Coroutine coroutine)
        {
            coroutine.waitFor = null;
            while (coroutine.stack.Count > 0)
            {
                var top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.done = true;
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    continue;
                }
                coroutine.resumeFrame = frameCount + 1;
                coroutine.resumeTime = 0;
                switch (top.Current)
                {
                    case WaitForSeconds wait:
                        coroutine.resumeTime = Time.time + wait.seconds;
                        return;
                    case IEnumerator nested:
                        coroutine.stack.Push(nested);
                        continue;
                    case Coroutine other:
                        coroutine.waitFor = other;
                        return;
                    default:
                        // Any other yielded value, an AsyncOperation included, resumes on the next
                        // frame, unlike Unity, where yielding an AsyncOperation waits until the
                        // operation finishes.
                        return;
                }
            }
            coroutine.done = true;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            if (!running)
                DestroyNow(obj);
            else
                destroyQueue.Add((obj, Time.time + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour)
                    Retire(behaviour);
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && running)
                    Deactivate(go);
                MarkDestroyed(go);
                var parent = go.transform.parentTransform;
                if (parent != null)
                    parent.children.Remove(go.transform);
                go.transform.parentTransform = null;
                roots.Remove(go);
            }
            obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>())
            {
                StopCoroutines(behaviour);
                if (behaviour.awoken)
                    Send(behaviour, "OnDestroy");
                behaviours.Remove(behaviour);
                behaviour.destroyed = true;
            }
            go.destroyed = true;
            foreach (var child in go.transform.children.ToList())
                MarkDestroyed(child.gameObject);
        }

        static void Retire(MonoBehaviour behaviour)
        {
            StopCoroutines(behaviour);
            if (behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                Send(behaviour, "OnDisable");
            if (behaviour.awoken)
                Send(behaviour, "OnDestroy");
            behaviours.Remove(behaviour);
        }
    }

    /// <summary>Instantiate's copy: the object tree, each component's serialized fields, and references
    /// into the copied tree pointing at the copies.</summary>
    static class Cloner
    {
        internal static Dictionary<Object, Object> Clone(GameObject source, Transform parent, bool active)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            copy.SetActiveSilently(false);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Transform from)
                    ((Transform)pair.Value).localPosition = from.localPosition;
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            foreach (var behaviour in copy.GetComponentsInChildren<MonoBehaviour>(true))
                PlayerLoop.Register(behaviour);
            copy.SetActive(active);
            return map;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false);
            copy.SetActiveSilently(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Skip(1))
            {
                var created = (Component)Activator.CreateInstance(component.GetType(), true);
                created.gameObject = copy;
                copy.components.Add(created);
                map[component] = created;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Component) && type != typeof(object); type = type.BaseType)
            {
                if (type == typeof(MonoBehaviour)) continue;
                // The engine's own components keep all their state; a script keeps its public fields.
                bool engineType = type.Assembly == typeof(Cloner).Assembly;
                // A script's private fields marked SerializeField are not copied, unlike Unity,
                // whose Instantiate copies them along with its public fields.
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | (engineType ? BindingFlags.NonPublic : 0);
                foreach (var field in type.GetFields(flags))
                    if (!field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute)))
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var copy) ? copy : obj;
                case string _:
                    return value;
                case Events.UnityEventBase unityEvent:
                    return unityEvent.CopyFor(map);
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false))
                return value;
            var newObject = Activator.CreateInstance(type, true);
            CopyFields(value, newObject, map);
            return newObject;
        }
    }
}
