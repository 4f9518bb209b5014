// Stands in for Unity's Coroutine and the objects a coroutine yields (WaitForSeconds, WaitUntil,
// AsyncOperation, ResourceRequest, ...); PlayerLoop resumes the coroutine when each is satisfied.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;

        // The routine and the enumerators it yielded directly, innermost on top.
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal int m_WaitPhase;
        internal double m_WaitUntil;
        internal bool m_Finished;
        internal bool m_Stopped;
        internal List<Coroutine> m_Waiters;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float m_Seconds;

        public WaitForSecondsRealtime(float time)
        {
            m_Seconds = time;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class WaitForFixedUpdate
    {
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }
    }

    public sealed class WaitWhile
    {
        internal readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }
    }

    public class AsyncOperation
    {
        // Set by whoever finishes the work; may be set from another thread (a real-time task).
        internal volatile bool m_Done;

        public bool isDone
        {
            get { return IsDone(); }
        }

        internal virtual bool IsDone()
        {
            return m_Done;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset
        {
            get { return m_Asset; }
        }
    }
}
