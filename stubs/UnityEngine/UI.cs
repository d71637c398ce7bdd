// Stand-in for the Unity engine: events, UI widgets and event-system types. Widgets keep their
// values and raise their events; there is no layout, drawing or raycasting.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;

[assembly: InternalsVisibleTo("Example")]

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// The scene's inspector wiring is kept apart from listeners added in code: persistent calls of
    /// a public method on a target, with an optional constant argument. Instantiate copies them only.
    /// </summary>
    public abstract class UnityEventBase
    {
        class PersistentCall
        {
            public Object target;
            public string method;
            public object argument;
        }

        List<PersistentCall> persistent = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string method, object argument = null)
        {
            persistent.Add(new PersistentCall { target = target, method = method, argument = argument });
        }

        internal UnityEventBase Clone(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (PersistentCall call in persistent)
                copy.persistent.Add(new PersistentCall { target = (Object)Cloner.Value(call.target, map), method = call.method, argument = call.argument });
            return copy;
        }

        // A constant argument picks the one-parameter overload that takes it; else the event's own
        // argument is passed where the method takes it; else the method is called with none.
        protected void InvokePersistent(object arg, Type argType)
        {
            foreach (PersistentCall call in persistent.ToArray())
            {
                if (call.target == null) continue;
                Type type = call.target.GetType();
                object[] args = null;
                MethodInfo m = call.argument != null ? Resolve(type, call.method, call.argument.GetType()) : null;
                if (m != null) args = new[] { call.argument };
                else if (argType != null && (m = Resolve(type, call.method, argType)) != null) args = new[] { arg };
                else m = Resolve(type, call.method, null);
                try { m.Invoke(call.target, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        static MethodInfo Resolve(Type type, string name, Type argType)
        {
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] p = m.GetParameters();
                if (m.Name == name && (argType == null ? p.Length == 0 : p.Length == 1 && p[0].ParameterType.IsAssignableFrom(argType))) return m;
            }
            return null;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void Invoke()
        {
            // While Host.loading is set the event is dropped altogether; a Unity event has no such
            // condition.
            if (Host.loading) return;
            InvokePersistent(null, null);
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }

        public void Invoke(T0 arg0)
        {
            if (Host.loading) return;
            InvokePersistent(arg0, typeof(T0));
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        public Font font;
        public bool supportRichText = true;
        public TextAnchor alignment;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    /// <summary>
    /// There is no click handling or interactable flag; Unity's Button raises onClick itself on a
    /// pointer click.
    /// </summary>
    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Behaviour
    {
        [SerializeField] bool _isOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>
    /// Its label, textComponent, shows the text; onEndEdit is raised by the host when the user ends
    /// an edit.
    /// </summary>
    public class InputField : Behaviour
    {
        [SerializeField] string _text = "";
        public Text textComponent;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        public string text
        {
            get { return _text; }
            set
            {
                if (_text == value) return;
                _text = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Behaviour
    {
        [SerializeField] float _minValue, _maxValue = 1, _value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue { get { return _minValue; } set { _minValue = value; Set(_value); } }
        public float maxValue { get { return _maxValue; } set { _maxValue = value; Set(_value); } }
        public float value { get { return _value; } set { Set(value); } }

        public float normalizedValue
        {
            get { return _maxValue == _minValue ? 0 : (_value - _minValue) / (_maxValue - _minValue); }
            set { Set(Mathf.Lerp(_minValue, _maxValue, value)); }
        }

        void Set(float v)
        {
            v = Mathf.Clamp(v, _minValue, _maxValue);
            if (v == _value) return;
            _value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class LayoutElement : Behaviour
    {
        public bool ignoreLayout;
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        public bool childControlWidth, childControlHeight, childForceExpandWidth, childForceExpandHeight;
        public TextAnchor childAlignment;
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class BaseEventData { }

    public struct RaycastResult
    {
        public Vector3 worldPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public RaycastResult pointerCurrentRaycast;
    }

    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>
    /// Entries are only stored: nothing here calls their callbacks, whereas Unity's EventTrigger
    /// invokes the matching entry on a pointer event.
    /// </summary>
    public class EventTrigger : Behaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();
    }
}
