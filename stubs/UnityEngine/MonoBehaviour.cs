// Stands in for Unity's UnityEngine.MonoBehaviour (coroutines; messages are sent by PlayerLoop).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;
        internal bool m_StartQueued;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var method = PlayerLoop.FindMethod(GetType(), methodName);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            PlayerLoop.StopCoroutines(this, c => c.m_Routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            PlayerLoop.StopCoroutines(this, c => c == routine);
        }

        public void StopCoroutine(string methodName)
        {
            PlayerLoop.StopCoroutines(this, c => c.m_MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.StopCoroutines(this, c => true);
        }
    }
}
