// Stands in for UnityEngine.Events: UnityAction and UnityEvent with its generic forms (runtime listeners only).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [System.Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }

        public void Invoke()
        {
            foreach (var call in m_Calls.ToArray()) call();
        }
    }

    [System.Serializable]
    public abstract class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in m_Calls.ToArray()) call(arg0);
        }
    }
}
