// Stands in for Unity's UnityEngine.Component and UnityEngine.Behaviour.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        // Awake has run (MonoBehaviour) or is not needed.
        internal bool m_Awoken;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>();
        }

        public void BroadcastMessage(string methodName)
        {
            m_GameObject.BroadcastMessage(methodName);
        }

        // Hooks for engine stand-ins built on Component: after it is attached to its GameObject
        // (AddComponent, or a copy made by Instantiate once its fields are set), and when it is
        // really destroyed.
        internal virtual void OnAttached() { }

        internal virtual void OnDestroyed() { }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        // OnEnable has run and OnDisable not since (MonoBehaviour).
        internal bool m_EnabledState;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                PlayerLoop.Refresh(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get
            {
                if (this is MonoBehaviour)
                    return m_EnabledState;
                return m_Enabled && m_GameObject.activeInHierarchy;
            }
        }
    }
}
