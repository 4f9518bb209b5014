// Stands in for Unity's UnityEngine.Object (base of every engine object) and HideFlags.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's HideFlags members are declared; their values match Unity's.
    /// </summary>
    public enum HideFlags
    {
        DontSave = 52,
        HideAndDontSave = 61,
    }

    public class Object
    {
        string m_Name = string.Empty;

        // Set once the object is really destroyed; from then on it compares equal to null.
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public HideFlags hideFlags { get; set; }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            if (other == null)
                return IsNull(this);
            Object o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }

        public override int GetHashCode()
        {
            // Hashes by reference here, whereas Unity's hash is the object's instance ID.
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // Deferred to the end of the frame, as in Unity.
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            PlayerLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
                return;
            PlayerLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
                go = ((Component)target).gameObject;
            if (go == null)
                return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.MoveToScene(PlayerLoop.dontDestroyScene);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            if (!instantiateInWorldSpace || parent == null || !(original is GameObject || original is Component))
                return Instantiate(original, parent);
            Transform t = original is GameObject ? ((GameObject)original).transform : ((Component)original).transform;
            return Cloner.Instantiate(original, parent, true, t.position, t.rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Instantiate(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        // Components of the loaded scenes (not prefabs), on active objects unless includeInactive.
        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectOfType<T>(false);
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            T[] found = Find<T>(includeInactive, true);
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Find<T>(false, false);
        }

        static T[] Find<T>(bool includeInactive, bool first) where T : Object
        {
            var found = new System.Collections.Generic.List<T>();
            foreach (var go in PlayerLoop.SceneObjects())
            {
                if (go.m_Dying || (!includeInactive && !go.activeInHierarchy))
                    continue;
                foreach (var c in go.GetComponents<T>())
                {
                    found.Add(c);
                    if (first)
                        return found.ToArray();
                }
            }
            return found.ToArray();
        }
    }
}
