// Stand-in for Unity's UI packages: UnityEngine.Events (UnityEvent), uGUI (UnityEngine.UI,
// UnityEngine.EventSystems) and TextMesh Pro (TMPro). The components keep their state (texts,
// sprites, colours, interactable, toggles, input text and focus) and raise their events when the
// start clicks or types; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added in code, and persistent ones (a target object, a method name and
    /// fixed arguments) as the inspector sets them; a copied object keeps its persistent listeners,
    /// pointed at the copies.</summary>
    public abstract class UnityEventBase
    {
        internal List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();

        public void AddPersistentListener(Object target, string method, params object[] args)
        {
            persistent.Add((target, method, args));
        }

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (var (target, method, args) in persistent.ToList())
            {
                var callArgs = args.Length > 0 ? args : eventArgs;
                var info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).First(m => m.Name == method && m.GetParameters().Length == callArgs.Length);
                try
                {
                    info.Invoke(target, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            }
        }

        internal UnityEventBase CopyFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.persistent = persistent.Select(p => (map.TryGetValue(p.target, out var t) ? t : p.target, p.method, p.args)).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;
        public void RemoveAllListeners() => calls = null;

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            calls?.Invoke();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call) => calls += call;
        public void RemoveAllListeners() => calls = null;

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            calls?.Invoke(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = new Color(1, 1, 1, 1);
        public virtual Material material { get; set; }

        /// <summary>The alpha the graphic is drawn with, on top of its colour (set at once here).</summary>
        public float crossFadeAlpha { get; private set; } = 1f;

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            crossFadeAlpha = alpha;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        /// <summary>The selected UI element, as the event system keeps it.</summary>
        public static Selectable current { get; private set; }

        public bool interactable { get; set; } = true;
        public Image image { get; set; }

        public virtual void Select()
        {
            current = this;
        }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool value;

        public bool isOn
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace TMPro
{
    using UnityEngine.Events;
    using UnityEngine.UI;

    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        string value = "";

        /// <summary>A new text raises onValueChanged, as typing does.</summary>
        public string text
        {
            get => value;
            set
            {
                value ??= "";
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }

        public bool isFocused => current == this && gameObject.activeInHierarchy;
    }
}
