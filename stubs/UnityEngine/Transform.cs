// Stands in for Unity's UnityEngine.Transform: hierarchy and local/world position, rotation, scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null)
                    t = t.m_Parent;
                return t;
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent)
                return;
            for (Transform t = p; t != null; t = t.m_Parent)
            {
                if (t == this)
                    return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool wasLive = PlayerLoop.IsLive(m_GameObject);
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
                m_GameObject.MoveToScene(p.m_GameObject.m_Scene);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            if (wasLive != PlayerLoop.IsLive(m_GameObject))
                PlayerLoop.Refresh(m_GameObject);
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            // Each axis is the plain product of the local scales up the parent chain, with
            // rotation ignored. Unity's lossyScale also accounts for rotated parents with
            // non-uniform scale, so results differ in that case.
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        /// <summary>
        /// This method is private here, and so is InverseTransformPoint below. In Unity both are
        /// public Transform methods.
        /// </summary>
        Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (local - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Transform target, Vector3 worldUp)
        {
            LookAt(target.position, worldUp);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir == Vector3.zero)
                return;
            rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public void Rotate(Vector3 eulers)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        // A descendant by path of child names ("A/B"), active or not.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var child in t.m_Children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                t = next;
            }
            return t;
        }

        // By index, as Unity's: reparenting a child during foreach skips the next one.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++)
                yield return m_Children[i];
        }

        // AddComponent of a Transform subclass (RectTransform) replaces the Transform in place.
        internal Component ReplaceWith(Type type)
        {
            if (type.IsInstanceOfType(this))
                return this;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = m_GameObject;
            t.m_Parent = m_Parent;
            t.m_LocalPosition = m_LocalPosition;
            t.m_LocalRotation = m_LocalRotation;
            t.m_LocalScale = m_LocalScale;
            if (m_Parent != null)
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
            foreach (var child in m_Children)
            {
                child.m_Parent = t;
                t.m_Children.Add(child);
            }
            m_Children.Clear();
            m_Parent = null;
            m_Destroyed = true;
            m_GameObject.m_Components[0] = t;
            t.OnAttached();
            return t;
        }
    }
}
