// Stands in for Unity's UnityEngine.GameObject and PrimitiveType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere = 0,
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;

        // Set while it is being destroyed: it gets no more messages.
        internal bool m_Dying;

        // The scene the object lives in; null for a prefab (asset) and the objects under it.
        internal SceneData m_Scene;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_Scene = PlayerLoop.CurrentScene;
            m_Components.Add(new Transform { m_GameObject = this });
            PlayerLoop.Register(this);
        }

        // A GameObject without a Transform yet: Instantiate fills it in.
        internal GameObject(string name, SceneData scene)
        {
            this.name = name;
            m_Scene = scene;
        }

        public Transform transform
        {
            get { return (Transform)m_Components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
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

        internal Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return transform.ReplaceWith(type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            Cloner.FillNulls(c);
            m_Components.Add(c);
            PlayerLoop.Register(c);
            c.OnAttached();
            PlayerLoop.Refresh(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
            {
                if (c is T && !c.m_Destroyed)
                    return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components)
            {
                if (c is T && !c.m_Destroyed)
                    list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
                return default(T);
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (var child in transform.m_Children)
            {
                found = child.m_GameObject.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            CollectInChildren(list);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list)
        {
            if (!activeInHierarchy)
                return;
            list.AddRange(GetComponents<T>());
            foreach (var child in transform.m_Children)
                child.m_GameObject.CollectInChildren(list);
        }

        // Calls the named method on every MonoBehaviour here and below (active objects only).
        public void BroadcastMessage(string methodName)
        {
            if (!BroadcastTo(methodName))
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        bool BroadcastTo(string methodName)
        {
            if (!activeInHierarchy)
                return false;
            bool received = false;
            foreach (var c in m_Components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_Destroyed && PlayerLoop.FindMethod(c.GetType(), methodName) != null)
                {
                    received = true;
                    PlayerLoop.Send(c, methodName);
                }
            }
            foreach (var child in transform.m_Children.ToArray())
                received |= child.m_GameObject.BroadcastTo(methodName);
            return received;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // Unlike Unity, which also gives a primitive its mesh and a collider (a SphereCollider
            // for a sphere), this stub adds only a MeshFilter and a MeshRenderer, and only if
            // those types exist in this assembly, with no mesh assigned.
            foreach (var typeName in new[] { "UnityEngine.MeshFilter", "UnityEngine.MeshRenderer" })
            {
                Type t = typeof(GameObject).Assembly.GetType(typeName);
                if (t != null)
                    go.AddComponent(t);
            }
            return go;
        }

        // An active object by name, or by path ("A/B", "/A/B" from a root), in the loaded scenes.
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (var go in PlayerLoop.SceneObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
                    continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.m_Parent;
                    match = t != null && t.name == parts[i];
                }
                if (match && (!name.StartsWith("/") || t.m_Parent == null))
                    return go;
            }
            return null;
        }

        // Moves this root object and everything under it to another scene (or to none: an asset).
        internal void MoveToScene(SceneData scene)
        {
            m_Scene = scene;
            foreach (var child in transform.m_Children)
                child.m_GameObject.MoveToScene(scene);
        }
    }
}
