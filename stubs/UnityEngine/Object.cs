// Stand-in for the Unity engine's object model (UnityEngine.CoreModule): Object, GameObject,
// Component, Transform, Behaviour, MonoBehaviour and ScriptableObject. A plain in-memory tree of
// game objects with components, activation and the MonoBehaviour life cycle (see PlayerLoop);
// nothing is drawn. Only what the game calls, plus the few calls the start needs to build a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Builds the in-memory object model: a GameObject keeps a component list headed by its
    /// Transform, transforms link parents and children, and destruction, activation changes and
    /// MonoBehaviour registration go to PlayerLoop, which sends the life-cycle messages.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }
        /// <summary>
        /// A destroyed object here still compares unequal to null, unlike Unity, whose == operator
        /// treats a destroyed object as null.
        /// </summary>
        internal bool destroyed;

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>Copies the object tree of a game object (or of a component's game object).</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // A ScriptableObject passed here fails the cast to GameObject and throws, unlike
            // Unity, which copies it.
            GameObject source = original is Component component ? component.gameObject : (GameObject)(Object)original;
            var map = Cloner.Clone(source, parent, source.activeSelf);
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            PlayerLoop.Destroy(obj, t);
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            // The name is set to the type's name, unlike Unity, where a new instance has an empty
            // name.
            return new T { name = typeof(T).Name };
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        bool active = true;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            var t = new Transform();
            t.gameObject = this;
            components.Add(t);
            if (inScene)
                PlayerLoop.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed) return false;
                var parent = transform.parent;
                return parent == null ? !isAsset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            PlayerLoop.ActivationChanged(this, was);
        }

        internal void SetActiveSilently(bool value)
        {
            active = value;
        }

        /// <summary>Marks this root as an asset (a prefab): it is not part of the scene.</summary>
        public void MakePrefab()
        {
            transform.SetParent(null, false);
            PlayerLoop.roots.Remove(this);
            isAsset = true;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            if (component is RectTransform rect)
            {
                // A UI object's RectTransform takes the place of its plain Transform.
                var old = transform;
                rect.parentTransform = old.parentTransform;
                rect.children.AddRange(old.children);
                rect.children.ForEach(child => child.parentTransform = rect);
                if (old.parentTransform != null)
                    old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rect;
                components[0] = rect;
                return rect;
            }
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                PlayerLoop.Register(behaviour);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        /// <summary>Calls the named method on every script of this object that has it.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no script has is skipped silently, unlike Unity, whose SendMessage
            // with its default option logs an error when there is no receiver.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                var method = behaviour.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (value == null ? 0 : 1));
                if (method == null) continue;
                try
                {
                    method.Invoke(behaviour, value == null ? null : new[] { value });
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children.ToList())
                Collect(child.gameObject, includeInactive, found);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Sends the message to this object and then to each of its parents.</summary>
        public void SendMessageUpwards(string methodName, object value)
        {
            for (var t = transform; t != null; t = t.parent)
                t.gameObject.SendMessage(methodName, value);
        }

        public override string ToString()
        {
            return gameObject.name + " (" + GetType().Name + ")";
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Transform parent => parentTransform;
        public int childCount => children.Count;

        /// <summary>
        /// worldPositionStays is ignored and localPosition is left as it is, unlike Unity, where
        /// true changes the local position to keep the world position.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            else
                PlayerLoop.roots.Remove(gameObject);
            parentTransform = parent;
            if (parent != null)
                parent.children.Add(this);
            else if (!gameObject.isAsset)
                PlayerLoop.roots.Add(gameObject);
            PlayerLoop.ActivationChanged(gameObject, was);
        }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.parentTransform)
                if (t == parent) return true;
            return false;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour behaviour)
                    PlayerLoop.EnabledChanged(behaviour);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.StopCoroutines(this);
        }
    }
}
