// Stands in for Unity's serializer as Instantiate and JsonUtility use it (internal): which fields
// are serialized, and the copy of an object tree with references inside it pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Unity's depth limit for nested serializable classes.
        const int MaxDepth = 10;

        static bool IsEngine(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        // The fields Unity serializes, from the most derived type up to the engine base classes.
        // Engine stand-in classes keep their state in plain fields: all of theirs count, except
        // [NonSerialized] ones.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !IsBase(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    if (IsEngine(t) || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)))
                        yield return f;
                }
            }
        }

        static bool IsBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(ScriptableObject);
        }

        internal static bool IsSerializable(Type t)
        {
            Type element = ElementType(t);
            if (element != null)
                return ElementType(element) == null && IsSerializable(element);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            // Here every type from the engine's assembly counts as serializable, while Unity
            // serializes only some engine types, such as Vector3, Color or AnimationCurve; a
            // Coroutine field, for example, is not serialized in Unity but would be copied by this
            // stub.
            if (IsEngine(t))
                return true;
            if (t.IsAbstract || t.IsInterface || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t))
                return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System"))
                return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // The element type of T[] or List<T>; null for anything else.
        internal static Type ElementType(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return t.GetGenericArguments()[0];
            return null;
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPose, Vector3 position, Quaternion rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject;
            if (source == null && original is Component)
                source = ((Component)original).m_GameObject;
            if (source == null)
            {
                var copy = (Object)NewInstance(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            SceneData scene = parent != null ? parent.m_GameObject.m_Scene : PlayerLoop.CurrentScene;
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(source, scene, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach (var p in pairs)
                CopyFields(p.Key, p.Value, map, 0);
            foreach (var p in pairs)
                p.Value.OnAttached();

            Transform t = clone.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            else
            {
                t.m_LocalPosition = source.transform.position;
                t.m_LocalRotation = source.transform.rotation;
                t.m_LocalScale = source.transform.lossyScale;
            }
            if (worldPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            PlayerLoop.Refresh(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, SceneData scene, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(source.name, scene) { layer = source.layer, hideFlags = source.hideFlags };
            go.m_ActiveSelf = source.m_ActiveSelf;
            PlayerLoop.Register(go);
            map[source] = go;
            foreach (var c in source.m_Components)
            {
                if (c.m_Destroyed)
                    continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = go;
                cc.hideFlags = c.hideFlags;
                if (c is Behaviour)
                    ((Behaviour)cc).m_Enabled = ((Behaviour)c).m_Enabled;
                if (c is Transform)
                {
                    var st = (Transform)c;
                    var ct = (Transform)cc;
                    ct.m_LocalPosition = st.m_LocalPosition;
                    ct.m_LocalRotation = st.m_LocalRotation;
                    ct.m_LocalScale = st.m_LocalScale;
                }
                go.m_Components.Add(cc);
                PlayerLoop.Register(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (var child in source.transform.m_Children)
            {
                Transform ct = CloneTree(child.m_GameObject, scene, map, pairs).transform;
                ct.m_Parent = go.transform;
                go.transform.m_Children.Add(ct);
            }
            return go;
        }

        // Unity's serializer never leaves a serialized string, list, array or serializable class
        // null, so an object made in code gets them empty too (before its Awake).
        internal static void FillNulls(object target, int depth = 0)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (IsEngine(f.DeclaringType))
                    continue;
                object value = f.GetValue(target);
                if (value == null)
                    f.SetValue(target, CopyValue(null, f.FieldType, new Dictionary<Object, Object>(), depth, false));
                else if (depth < MaxDepth && !(value is Object) && !(value is string) && !f.FieldType.IsValueType && ElementType(f.FieldType) == null)
                    FillNulls(value, depth + 1);
            }
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth, IsEngine(f.DeclaringType)));
        }

        // A copy as Unity's serializer makes it: references into the copied tree go to the copies,
        // other engine objects stay, nested serializable values are copied (as their declared type).
        // A null string, list or serializable class comes out empty, as Unity never keeps null there.
        static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth, bool engine)
        {
            if (value == null)
            {
                if (engine || typeof(Object).IsAssignableFrom(declared) || depth >= MaxDepth)
                    return null;
                if (declared == typeof(string))
                    return string.Empty;
                if (declared.IsArray)
                    return Array.CreateInstance(declared.GetElementType(), 0);
                value = NewInstance(declared);
            }
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type type = engine ? value.GetType() : declared;
            if (value is string || type.IsPrimitive || type.IsEnum || (type.IsValueType && IsEngine(type)))
                return value;
            Type element = ElementType(type);
            if (element != null)
            {
                var items = (IList)value;
                IList copy = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    object item = CopyValue(items[i], element, map, depth, engine);
                    if (type.IsArray)
                        copy[i] = item;
                    else
                        copy.Add(item);
                }
                return copy;
            }
            if (engine && !IsEngine(type) && !IsSerializable(type))
                return value;
            if (depth >= MaxDepth)
                return null;
            object result = NewInstance(type);
            CopyFields(value, result, map, depth + 1);
            return result;
        }
    }
}
