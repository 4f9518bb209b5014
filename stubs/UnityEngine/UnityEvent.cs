// Stands in for UnityEngine.Events: UnityAction and UnityEvent with its generic forms (runtime listeners, and the persistent calls a scene or prefab holds).
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // The calls set on an event in a scene or prefab (the host adds them: EngineHost.PersistentCall),
    // serialized with it, so Instantiate copies them pointed at the copies of their objects; they run
    // before the runtime listeners.
    [System.Serializable]
    public abstract class UnityEventBase
    {
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void InvokePersistent(params object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
                call.Invoke(args);
        }
    }

    // An object's public method by name, given its fixed arguments, or else the event's own when it
    // takes them, or none; a destroyed object's call is skipped.
    [System.Serializable]
    internal sealed class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
        public object[] m_Arguments;

        internal void Invoke(object[] eventArgs)
        {
            if (m_Target == null)
                return;
            object[] args = m_Arguments ?? eventArgs;
            MethodInfo method = Find(args);
            if (method == null && m_Arguments == null)
                method = Find(args = new object[0]);
            if (method == null)
                throw new System.MissingMethodException(m_Target.GetType().Name + "." + m_MethodName);
            try
            {
                method.Invoke(m_Target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        MethodInfo Find(object[] args)
        {
            foreach (var m in m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                var ps = m.GetParameters();
                if (m.Name != m_MethodName || ps.Length != args.Length)
                    continue;
                int i = 0;
                while (i < ps.Length && ps[i].ParameterType.IsInstanceOfType(args[i]))
                    i++;
                if (i == ps.Length)
                    return m;
            }
            return null;
        }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (var call in m_Calls.ToArray()) call();
        }
    }

    [System.Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var call in m_Calls.ToArray()) call(arg0);
        }
    }
}
