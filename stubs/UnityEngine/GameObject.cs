// Stand-in for Unity's engine (UnityEngine): GameObject with its components, tag, layer and
// active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent, prefab;
        bool active = true;

        public Transform transform { get; private set; }
        /// <summary>
        /// Any string is stored as the tag here, while Unity's setter throws a UnityException for a
        /// tag that is not defined in the Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.AddRoot(this);
            foreach (var type in components)
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (!(component is Transform)) Engine.Track(component);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed) return false;
                var parent = transform.parent;
                return parent != null ? parent.gameObject.activeInHierarchy : !prefab;
            }
        }

        public void SetActive(bool value)
        {
            if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (active == value) return;
            active = value;
            Engine.Sync(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Engine.Sync(this);
            return component;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return Collect<T>(false, true, false).ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = Collect<T>(true, includeInactive, true);
            return found.Count > 0 ? found[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Collect<T>(true, includeInactive, false).ToArray(); }

        /// <summary>
        /// Inactive objects on the way up are searched too, while Unity's GetComponentInParent
        /// without includeInactive returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        List<T> Collect<T>(bool children, bool includeInactive, bool first)
        {
            var found = new List<T>();
            Collect(found, children, includeInactive, first);
            return found;
        }

        void Collect<T>(List<T> found, bool children, bool includeInactive, bool first)
        {
            if (includeInactive || activeInHierarchy)
                foreach (var c in components)
                    if (!c.destroyed && c is T t)
                    {
                        found.Add(t);
                        if (first) return;
                    }
            if (!children) return;
            foreach (var child in transform.children.ToArray())
            {
                child.gameObject.Collect(found, true, includeInactive, first);
                if (first && found.Count > 0) return;
            }
        }

        /// <summary>Calls the named method on every component of this object that has it.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray()) Engine.Send(c, methodName, value);
        }

        /// <summary>
        /// A tag that matches no object gives an empty array in this stub, unlike Unity, which
        /// throws a UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.LiveObjects().FindAll(go => go.tag == tag).ToArray();
        }
    }
}
