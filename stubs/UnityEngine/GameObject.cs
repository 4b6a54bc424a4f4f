// Stand-in for the Unity engine: GameObject, which holds a Transform and the components added to it.
// AddComponent runs Awake at once when the object is active; an inactive object's components wake on activation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps components in the order they were added, with the Transform first. SetActive works out
    /// which objects in the subtree to notify by comparing each object's activeInHierarchy before
    /// and after the change. Tags and layers are plain fields with no check, unlike Unity, which
    /// throws on an undefined tag.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        Transform m_Transform;

        public int layer;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineDriver.Register(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(subtree);
            List<bool> before = new List<bool>();
            foreach (GameObject go in subtree) before.Add(go.activeInHierarchy);
            m_ActiveSelf = value;
            for (int i = 0; i < subtree.Count; i++)
            {
                bool now = subtree[i].activeInHierarchy;
                if (now == before[i]) continue;
                foreach (Component c in subtree[i].m_Components.ToArray())
                {
                    if (now) EngineDriver.Wake(c);
                    else if (c is Behaviour && ((Behaviour)c).m_Enabled && c.m_Awoken) EngineDriver.Send(c, "OnDisable");
                }
            }
        }

        internal void CollectSubtree(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.CollectSubtree(list);
        }

        internal void ReplaceTransform(Transform t)
        {
            t.m_GameObject = this;
            t.CopyFrom(m_Transform);
            m_Components[m_Components.IndexOf(m_Transform)] = t;
            m_Transform = t;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) ReplaceTransform(new RectTransform());
                return m_Transform;
            }
            Component c = (Component)Activator.CreateInstance(componentType);
            EngineDriver.InitSerializedFields(c);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is UnityEngine.EventSystems.UIBehaviour) AddComponent(typeof(RectTransform));
            if (activeInHierarchy) EngineDriver.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed) return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed) list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(subtree);
            List<T> list = new List<T>();
            foreach (GameObject go in subtree)
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                list.AddRange(go.GetComponents<T>());
            }
            return list.ToArray();
        }

        /// <summary>
        /// Inactive parents are searched too, unlike Unity, whose GetComponentInParent without
        /// includeInactive returns only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineDriver.LiveObjects())
            {
                if (go.activeInHierarchy && go.name == name) return go;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in EngineDriver.LiveObjects())
            {
                if (go.activeInHierarchy && go.tag == tag) list.Add(go);
            }
            return list.ToArray();
        }
    }
}
