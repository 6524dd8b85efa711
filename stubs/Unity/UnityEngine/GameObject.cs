// Stand-in for Unity's GameObject (see README).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal bool m_IsPrefab;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new System.Type[0]) { }

        public GameObject(string name, params System.Type[] components)
        {
            this.name = name;
            bool rect = System.Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            PlayerLoop.Register(this);
            foreach (System.Type type in components)
            {
                if (type != typeof(Transform) && type != typeof(RectTransform))
                    AddComponent(type);
            }
        }

        // A bare object for the copier: no transform or components yet, not registered.
        internal GameObject(bool bare) { }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.m_ActiveSelf)
                        return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            m_ActiveSelf = value;
            PlayerLoop.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(System.Type componentType)
        {
            if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
            {
                m_Transform.ReplaceWith(new RectTransform());
                return m_Transform;
            }
            if (componentType == typeof(Transform) || componentType == typeof(RectTransform))
                return m_Transform;
            // An abstract type throws here from Activator, while Unity logs an error and returns
            // null.
            Component component = (Component)System.Activator.CreateInstance(componentType, true);
            component.m_GameObject = this;
            m_Components.Add(component);
            PlayerLoop.Register(component);
            PlayerLoop.Refresh(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T t && c)
                    return t;
            }
            return default(T);
        }

        public Component GetComponent(System.Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && c)
                    return c;
            }
            return null;
        }

        /// <summary>Finds a component by its class name (the name without namespace, or the full name).</summary>
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                for (System.Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                {
                    if ((t.Name == type || t.FullName == type) && c)
                        return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T t && c)
                    result.Add(t);
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            CollectInChildren(m_Transform, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                return;
            result.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.m_Children)
                CollectInChildren(child, includeInactive, result);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                    continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        /// <summary>Finds an active scene object by name, or by a path such as "Canvas/Panel".</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in PlayerLoop.SceneObjectsInOrder())
            {
                if (go.name != path[0] || !go.activeInHierarchy)
                    continue;
                if (path.Length == 1)
                    return go;
                Transform found = go.transform.Find(string.Join("/", path, 1, path.Length - 1));
                if (found != null && found.gameObject.activeInHierarchy)
                    return found.gameObject;
            }
            return null;
        }
    }
}
