// Stand-in for Unity's objects, components, transforms and frame loop, so that Program's scripts run on .NET.
// It is not Unity and renders nothing; Engine is the host's side: it resets the world and runs frames.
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
        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b) => a is null ? b is null || b.destroyed : b is null ? a.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) Engine.destroyQueue.Add(obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Component =>
            Engine.components.OfType<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();

        /// <summary>Clones the hierarchy; references inside it point at the copies, and the copy wakes under parent.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, null, copies);
            foreach (var pair in copies)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, copies);
            copy.name = original.name + "(Clone)";
            copy.transform.parent = parent;
            copy.active = original.active;
            Engine.Wake(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag, active = parent != null && original.active };
            if (original.transform is RectTransform) copy.AddComponent<RectTransform>();
            copy.transform.parent = parent;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1)) copies[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in original.transform) Copy(child.gameObject, copy.transform, copies);
            return copy;
        }

        // what Unity serializes: public or [SerializeField] fields, neither readonly nor [NonSerialized]
        static void CopyFields(object from, object to, Dictionary<Object, Object> copies)
        {
            for (Type t = from.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)))
                        f.SetValue(to, CopyValue(f.GetValue(from), copies));
        }

        static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object o) return copies.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array array)
            {
                var result = (Array)array.Clone();
                for (int i = 0; i < result.Length; i++) result.SetValue(CopyValue(array.GetValue(i), copies), i);
                return result;
            }
            if (value is IList list)
            {
                var result = (IList)Activator.CreateInstance(list.GetType());
                foreach (object item in list) result.Add(CopyValue(item, copies));
                return result;
            }
            if (value == null || value is string || !value.GetType().IsClass || !value.GetType().IsDefined(typeof(SerializableAttribute), false)) return value;
            object clone = Activator.CreateInstance(value.GetType());
            CopyFields(value, clone, copies);
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            // Only wakes behaviours that never woke; unlike Unity, no OnEnable or OnDisable is
            // sent, and deactivating calls nothing.
            Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            Engine.components.Add(component);
            if (component is RectTransform rect)
            {
                rect.TakePlaceOf(transform);
                components[0] = transform = rect;
                return rect;
            }
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy) Engine.Awake(behaviour);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform)
                if (found == null && child.gameObject.active) found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();

        public T GetComponentInParent<T>() where T : Component
        {
            T found = null;
            for (Transform t = transform; found == null && t != null; t = t.parent) found = t.GetComponent<T>();
            return found;
        }
    }

    /// <summary>
    /// Has no enabled flag, so every live behaviour gets Start and Update; Unity skips disabled
    /// ones.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool awake, started;
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        Transform _parent;
        List<Transform> children = new List<Transform>();

        /// <summary>Setting it keeps the local values.</summary>
        public Transform parent
        {
            get => _parent;
            // Unlike Unity, whose parent setter keeps the world position, this one keeps
            // localPosition, so a reparented object can move in the world.
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Matches only a direct child of that exact name; Unity's Find also follows paths such as
        /// a/b.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (_parent != null) point = _parent.InverseTransformPoint(point);
            point = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(point.x / localScale.x, point.y / localScale.y, point.z / localScale.z);
        }

        internal void TakePlaceOf(Transform old)
        {
            (localPosition, localRotation, localScale, _parent, children) = (old.localPosition, old.localRotation, old.localScale, old._parent, old.children);
            if (_parent != null) _parent.children[_parent.children.IndexOf(old)] = this;
            foreach (Transform child in children) child._parent = this;
            Engine.components.Remove(old);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    /// <summary>The host's side of the stand-in: the frame loop that Unity runs.</summary>
    public static class Engine
    {
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Reset()
        {
            components.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            LeanTween.tweens.Clear();
            Input.EndFrame();
        }

        /// <summary>Pending Start, FixedUpdate, Update, tweens, then the destroys of this frame.</summary>
        public static void Frame()
        {
            for (bool started = true; started;)
            {
                started = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (!b.started && Live(b)) { b.started = started = true; Send(b, "Start"); }
            }
            // FixedUpdate runs exactly once per frame here; Unity runs it as often as its fixed
            // timestep fits, possibly zero times, and also sends LateUpdate, which this loop never
            // does.
            foreach (string message in new[] { "FixedUpdate", "Update" })
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (b.started && Live(b)) Send(b, message);
            LeanTween.Update(Time.deltaTime);
            for (; destroyQueue.Count > 0; destroyQueue.RemoveAt(0)) Destroy((GameObject)destroyQueue[0]);
            Input.EndFrame();
        }

        /// <summary>Runs an action as Unity runs a script: an exception is logged and the frame goes on.</summary>
        public static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError(e is TargetInvocationException ? e.InnerException : e); }
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

        internal static void Wake(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy) return;
            foreach (Component c in gameObject.components.ToArray())
                if (c is MonoBehaviour b && !b.awake) Awake(b);
            foreach (Transform child in gameObject.transform) Wake(child.gameObject);
        }

        internal static void Awake(MonoBehaviour b)
        {
            b.awake = true;
            behaviours.Add(b);
            Send(b, "Awake");
        }

        static void Destroy(GameObject gameObject)
        {
            if (gameObject.destroyed) return;
            foreach (Transform child in gameObject.transform) Destroy(child.gameObject);
            foreach (Component c in gameObject.components)
            {
                if (c is MonoBehaviour b && b.awake) Send(b, "OnDestroy");
                c.destroyed = true;
                components.Remove(c);
                if (c is MonoBehaviour behaviour) behaviours.Remove(behaviour);
            }
            gameObject.transform.parent = null;
            gameObject.destroyed = true;
        }

        // the most derived class's method of that name, private or not
        static void Send(MonoBehaviour b, string message)
        {
            if (!messages.TryGetValue((b.GetType(), message), out MethodInfo method))
            {
                for (Type t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(b.GetType(), message)] = method;
            }
            if (method != null) Run(() => method.Invoke(b, null));
        }
    }
}
