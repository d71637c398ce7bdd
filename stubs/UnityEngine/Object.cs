// Stand-in for the Unity engine: the object model (Object, GameObject, components, transforms and
// the lifecycle messages). It stores state and runs the scripts; it renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null)) return b.destroyed;
            if (ReferenceEquals(b, null)) return a.destroyed;
            return false;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }

        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null)) Host.destroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            GameObject g = obj as GameObject;
            Component c = obj as Component;
            if (g != null)
            {
                Kill(g);
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
            }
            else if (c != null)
            {
                Kill(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Kill(GameObject g)
        {
            foreach (Transform child in g.transform.children.ToArray()) Kill(child.gameObject);
            foreach (Component c in g.components.ToArray()) Kill(c);
            g.destroyed = true;
            Host.objects.Remove(g);
        }

        /// <summary>
        /// Only OnDisable is sent here; Unity also calls OnDestroy on a destroyed script that has
        /// run Awake, which this stub never sends.
        /// </summary>
        static void Kill(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.live)
            {
                b.live = false;
                b.Send("OnDisable");
            }
            if (b != null) Host.Stop(b);
            c.destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in Find(typeof(T))) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in Find(typeof(T))) result.Add((T)o);
            return result.ToArray();
        }

        // Components of active objects only, as Unity.
        static IEnumerable<Object> Find(Type type)
        {
            // Only components are searched, so FindObjectOfType<GameObject> finds nothing here,
            // while Unity returns the active GameObjects.
            foreach (GameObject g in Host.objects.ToArray())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components)
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject gets a RectTransform, where a new GameObject in Unity gets a plain
            // Transform.
            components.Add(new RectTransform { go = this });
            Host.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Refresh();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Attach(new T());
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && !Cloner.busy) b.Refresh();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T && !c.destroyed) return (T)(object)c;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            // Children are searched even when inactive, unlike Unity, whose
            // GetComponentInChildren<T>() skips inactive GameObjects by default.
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public static GameObject[] FindGameObjectsWithTag(string t)
        {
            return Host.objects.FindAll(g => g.tag == t && g.activeInHierarchy).ToArray();
        }

        // Runs Awake, OnEnable or OnDisable where this object's or a child's activity changed.
        internal void Refresh()
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null) b.Refresh();
            }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Refresh();
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.CompareTag(t); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(Math.Min(Math.Max(index, 0), _parent.children.Count), this);
        }

        /// <summary>
        /// Local position, angles and scale are kept, so the world position may change; Unity's
        /// SetParent(p) and its parent setter keep the world position instead.
        /// </summary>
        public void SetParent(Transform p)
        {
            if (p == _parent) return;
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
            if (!Cloner.busy) gameObject.Refresh();
        }

        public Transform Find(string n)
        {
            // Only a direct child's name matches; Unity's Transform.Find also takes
            // slash-separated paths.
            return children.Find(c => c.name == n);
        }

        Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }

        // Parents' positions and scales are composed; angles are stored, not applied.
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles { get { return localEulerAngles; } set { localEulerAngles = value; } }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position, s = lossyScale;
            return new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        public Vector2 pivot;
    }

    /// <summary>
    /// There is no enabled flag, so a behaviour here is switched only by its GameObject's activity,
    /// unlike Unity, where Behaviour.enabled turns one off alone.
    /// </summary>
    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;
        static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // Message methods are found by name, public or private.
        internal void Send(string method)
        {
            MethodInfo m;
            if (!messages.TryGetValue((GetType(), method), out m))
            {
                m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                messages[(GetType(), method)] = m;
            }
            if (m == null) return;
            try { m.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal void Refresh()
        {
            bool want = !Host.loading && !destroyed && gameObject.activeInHierarchy;
            if (want == live) return;
            if (want)
            {
                if (!awoken)
                {
                    awoken = true;
                    Send("Awake");
                    if (!gameObject.activeInHierarchy || live) return;
                }
                live = true;
                Send("OnEnable");
            }
            else
            {
                live = false;
                Send("OnDisable");
                Host.Stop(this);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine, owner = this };
            // The coroutine starts even on an inactive object; Unity refuses with an error when
            // the GameObject is inactive.
            if (Host.Step(c)) Host.coroutines.Add(c);
            return c;
        }

        public void Invoke(string method, float time)
        {
            Host.invokes.Add((this, method, Time.time + time));
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float wakeAt;
        internal int frame;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Instantiate: clones the hierarchy, copies serialized fields and points references inside the
    // clone at the copies.
    static class Cloner
    {
        internal static bool busy;

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject root = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            busy = true;
            GameObject copy;
            try
            {
                copy = Copy(root, map);
                copy.name = root.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                copy.transform.SetParent(parent);
            }
            finally { busy = false; }
            if (!Host.loading) copy.Refresh();
            return map[original];
        }

        static GameObject Copy(GameObject g, Dictionary<Object, Object> map)
        {
            GameObject c = new GameObject(g.name) { tag = g.tag, active = g.active };
            map[g] = c;
            map[g.transform] = c.transform;
            foreach (Component comp in g.components)
                if (!(comp is Transform)) map[comp] = c.Attach((Component)Activator.CreateInstance(comp.GetType()));
            foreach (Transform child in g.transform.children) Copy(child.gameObject, map).transform.SetParent(c.transform);
            return c;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (; type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized;
                    if (serialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(to, Value(f.GetValue(from), map));
                }
            }
        }

        internal static object Value(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (!ReferenceEquals(o, null)) return map.TryGetValue(o, out Object c) ? c : o;
            UnityEventBase e = v as UnityEventBase;
            if (e != null) return e.Clone(map);
            Array array = v as Array;
            if (array != null)
            {
                Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) result.SetValue(Value(array.GetValue(i), map), i);
                return result;
            }
            if (v is IList && v.GetType().IsGenericType)
            {
                IList result = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in (IList)v) result.Add(Value(item, map));
                return result;
            }
            if (v != null && !v.GetType().IsValueType && (v.GetType().Attributes & TypeAttributes.Serializable) != 0 && !(v is string))
            {
                object result = Activator.CreateInstance(v.GetType());
                CopyFields(v, result, v.GetType(), map);
                return result;
            }
            return v;
        }
    }
}
