// Stands in for Unity's player loop (internal): the objects of the loaded scenes, the messages
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, deferred
// destroys, scene loads and the order of one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal string name;
        internal int buildIndex;

        // True while the scene's build runs: its objects get Awake/OnEnable when it returns.
        internal bool loading;
    }

    internal static partial class PlayerLoop
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly List<Action> s_PendingLoads = new List<Action>();
        internal static readonly List<Action> s_InputEvents = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        // Registered by the host, in build order.
        internal static readonly List<KeyValuePair<string, Action>> s_SceneBuilds = new List<KeyValuePair<string, Action>>();

        internal static SceneData activeScene = new SceneData { name = string.Empty, buildIndex = -1 };
        internal static SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
        static SceneData s_Building;

        // Counts phases of a frame, so a coroutine waiting for a phase resumes in a later one.
        static int s_Phase;

        // The scene new objects go to: the one being built, else the active one.
        internal static SceneData CurrentScene
        {
            get { return s_Building ?? activeScene; }
        }

        // Everything made so far counts as destroyed (== null), without messages.
        internal static void Reset()
        {
            foreach (var c in s_Coroutines)
                c.m_Stopped = true;
            foreach (var go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components)
                    c.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_StartQueue.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            s_PendingLoads.Clear();
            s_InputEvents.Clear();
            s_SceneBuilds.Clear();
            activeScene = new SceneData { name = string.Empty, buildIndex = -1 };
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
            s_Building = null;
            s_Phase = 0;
            ResetOthers();
        }

        // Other stand-in files (same assembly) may implement these.
        static partial void ResetOthers();

        static partial void Render();

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static void Register(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
                s_Behaviours.Add(mb);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Scene != null)
                    yield return go;
            }
        }

        // Gets messages: in a scene (not a prefab), not mid-build, active in the hierarchy.
        internal static bool IsLive(GameObject go)
        {
            return go.m_Scene != null && !go.m_Scene.loading && !go.m_Destroyed && !go.m_Dying && go.activeInHierarchy;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            MethodInfo m;
            if (s_Methods.TryGetValue(key, out m))
                return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            s_Methods[key] = m;
            return m;
        }

        internal static object Send(Object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // Brings the messages of go and everything under it in line with whether it is live.
        internal static void Refresh(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                Refresh(c);
            if (!IsLive(go))
            {
                foreach (var c in go.m_Components)
                {
                    if (c is MonoBehaviour)
                        StopCoroutines((MonoBehaviour)c, co => true);
                }
            }
            foreach (var child in go.transform.m_Children.ToArray())
                Refresh(child.m_GameObject);
        }

        internal static void Refresh(Component c)
        {
            var source = c as AudioSource;
            if (source != null)
                source.Refresh(!source.m_Destroyed && source.m_Enabled && IsLive(source.m_GameObject));
            var particles = c as ParticleSystem;
            if (particles != null)
                particles.Refresh(!particles.m_Destroyed && IsLive(particles.m_GameObject));
            var mb = c as MonoBehaviour;
            if (mb == null || mb.m_Destroyed)
                return;
            if (!mb.m_Awoken && IsLive(mb.m_GameObject))
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
            }
            bool want = mb.m_Awoken && mb.m_Enabled && !mb.m_Destroyed && IsLive(mb.m_GameObject);
            if (want && !mb.m_EnabledState)
            {
                mb.m_EnabledState = true;
                if (!mb.m_Started && !mb.m_StartQueued)
                {
                    mb.m_StartQueued = true;
                    s_StartQueue.Add(mb);
                }
                Send(mb, "OnEnable");
            }
            else if (!want && mb.m_EnabledState)
            {
                mb.m_EnabledState = false;
                Send(mb, "OnDisable");
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (owner.m_Destroyed || !IsLive(owner.m_GameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Owner == (object)owner && match(co))
                    Stop(co);
            }
        }

        static void Stop(Coroutine co)
        {
            co.m_Stopped = true;
            s_Coroutines.Remove(co);
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Advance(Coroutine co)
        {
            while (!co.m_Stopped)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(co);
                    return;
                }
                if (co.m_Stopped)
                    return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count > 0)
                        continue;
                    co.m_Finished = true;
                    s_Coroutines.Remove(co);
                    if (co.m_Waiters != null)
                    {
                        foreach (var w in co.m_Waiters)
                            Advance(w);
                    }
                    return;
                }
                if (MustWait(co, top.Current))
                    return;
            }
        }

        static bool MustWait(Coroutine co, object y)
        {
            co.m_Wait = y;
            co.m_WaitFrame = Time.frameCount;
            co.m_WaitPhase = s_Phase;
            if (y is WaitForSeconds)
                co.m_WaitUntil = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
            else if (y is WaitForSecondsRealtime)
                co.m_WaitUntil = Time.s_Realtime + ((WaitForSecondsRealtime)y).m_Seconds;
            else if (y is WaitUntil)
                return !((WaitUntil)y).m_Predicate();
            else if (y is WaitWhile)
                return ((WaitWhile)y).m_Predicate();
            else if (y is Coroutine)
            {
                var child = (Coroutine)y;
                if (child.m_Finished)
                    return false;
                if (child.m_Waiters == null)
                    child.m_Waiters = new List<Coroutine>();
                child.m_Waiters.Add(co);
            }
            else if (y is IEnumerator)
            {
                co.m_Stack.Push((IEnumerator)y);
                return false;
            }
            return true;
        }

        // Resumed after Update: null and anything else (next frame), seconds, conditions, operations.
        static bool ReadyAfterUpdate(Coroutine co)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate || w is Coroutine || Time.frameCount <= co.m_WaitFrame)
                return false;
            if (w is WaitForSeconds)
                return Time.s_Time >= co.m_WaitUntil - 1e-6;
            if (w is WaitForSecondsRealtime)
                return Time.s_Realtime >= co.m_WaitUntil - 1e-6;
            if (w is WaitUntil)
                return ((WaitUntil)w).m_Predicate();
            if (w is WaitWhile)
                return !((WaitWhile)w).m_Predicate();
            if (w is AsyncOperation)
                return ((AsyncOperation)w).isDone;
            return true;
        }

        static void RunCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Stopped || co.m_Finished)
                    continue;
                bool go;
                try
                {
                    go = ready(co);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(co);
                    continue;
                }
                if (go)
                    Advance(co);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float t)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                var due = s_DestroyQueue.FindAll(e => e.Value <= Time.s_Time + 1e-6);
                if (due.Count == 0)
                    return;
                s_DestroyQueue.RemoveAll(e => e.Value <= Time.s_Time + 1e-6);
                foreach (var e in due)
                    DestroyNow(e.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
                return;
            // Any other object, such as a ScriptableObject, is only marked destroyed and gets no
            // message, whereas Unity sends a ScriptableObject OnDisable and OnDestroy when it is
            // destroyed.
            if (obj is GameObject)
                DestroyGameObject((GameObject)obj);
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component)
                DestroyComponent((Component)obj);
            else
                obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Dying)
                return;
            MarkDying(go);
            Refresh(go);
            SendOnDestroy(go);
            Transform t = go.transform;
            if (t.m_Parent != null)
                t.m_Parent.m_Children.Remove(t);
            t.m_Parent = null;
            MarkDestroyed(go);
        }

        static void MarkDying(GameObject go)
        {
            go.m_Dying = true;
            foreach (var child in go.transform.m_Children)
                MarkDying(child.m_GameObject);
        }

        static void SendOnDestroy(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour && c.m_Awoken && !c.m_Destroyed)
                    Send(c, "OnDestroy");
            }
            foreach (var child in go.transform.m_Children.ToArray())
                SendOnDestroy(child.m_GameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (var c in go.m_Components)
            {
                if (!c.m_Destroyed)
                {
                    c.m_Destroyed = true;
                    c.OnDestroyed();
                }
            }
            foreach (var child in go.transform.m_Children)
                MarkDestroyed(child.m_GameObject);
        }

        /// <summary>
        /// No RequireComponent check is made here; Unity refuses, with an error, to remove a
        /// component that another component on the same object requires.
        /// </summary>
        static void DestroyComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.m_EnabledState)
                {
                    mb.m_EnabledState = false;
                    Send(mb, "OnDisable");
                }
                StopCoroutines(mb, co => true);
                if (mb.m_Awoken)
                    Send(mb, "OnDestroy");
            }
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
            c.OnDestroyed();
        }

        // ---- scenes ----

        internal static AsyncOperation QueueLoad(string name, int buildIndex, bool additive)
        {
            int index = buildIndex >= 0 ? buildIndex : s_SceneBuilds.FindIndex(e => e.Key == name);
            if (index < 0 || index >= s_SceneBuilds.Count)
            {
                Debug.LogError("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            s_PendingLoads.Add(() =>
            {
                Load(s_SceneBuilds[index].Key, index, s_SceneBuilds[index].Value, additive);
                op.m_Done = true;
            });
            return op;
        }

        static void Load(string name, int index, Action build, bool additive)
        {
            if (!additive)
            {
                foreach (var go in s_Objects.ToArray())
                {
                    if (!go.m_Destroyed && go.m_Scene != null && go.m_Scene != dontDestroyScene && go.transform.m_Parent == null)
                        DestroyGameObject(go);
                }
                Time.LevelLoaded();
            }
            var scene = new SceneData { name = name, buildIndex = index, loading = true };
            if (!additive)
                activeScene = scene;
            SceneData previous = s_Building;
            s_Building = scene;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_Building = previous;
                scene.loading = false;
            }
            foreach (var go in s_Objects.ToArray())
            {
                if (go.m_Scene == scene && !go.m_Destroyed && go.transform.m_Parent == null)
                    Refresh(go);
            }
        }

        // ---- the frame ----

        internal static void Frame(float delta)
        {
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            Time.Advance(delta);
            Input.NextFrame();

            var loads = s_PendingLoads.ToArray();
            s_PendingLoads.Clear();
            foreach (var load in loads)
                load();

            RunStarts();

            // Each fixed step here only resumes coroutines waiting on WaitForFixedUpdate and sends
            // no FixedUpdate message, where Unity calls FixedUpdate on enabled behaviours in every
            // fixed step before resuming those coroutines.
            while (Time.FixedStep())
            {
                s_Phase++;
                RunCoroutines(co => co.m_Wait is WaitForFixedUpdate && co.m_WaitPhase < s_Phase);
            }

            MouseEvents.Send();
            var events = s_InputEvents.ToArray();
            s_InputEvents.Clear();
            foreach (var input in events)
            {
                // An exception from a UI handler is logged, as the event system does, and the frame
                // goes on.
                try
                {
                    input();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            s_Phase++;
            SendToAll("Update");
            s_Phase++;
            RunCoroutines(ReadyAfterUpdate);
            Animator.UpdateAll();
            s_Phase++;
            SendToAll("LateUpdate");
            ParticleSystem.RunStopActions();
            ProcessDestroys();

            Render();

            s_Phase++;
            RunCoroutines(co => co.m_Wait is WaitForEndOfFrame && co.m_WaitPhase < s_Phase);
            ProcessDestroys();
        }

        // Behaviours added by a Start are started too, before this frame's Update.
        static void RunStarts()
        {
            var waiting = new List<MonoBehaviour>();
            while (s_StartQueue.Count > 0)
                RunStarts(waiting);
            s_StartQueue.AddRange(waiting);
        }

        static void RunStarts(List<MonoBehaviour> waiting)
        {
            var queue = s_StartQueue.ToArray();
            s_StartQueue.Clear();
            foreach (var mb in queue)
            {
                if (mb.m_Destroyed || DestroyDue(mb))
                    continue;
                if (!mb.m_EnabledState)
                {
                    waiting.Add(mb);
                    continue;
                }
                mb.m_StartQueued = false;
                mb.m_Started = true;
                var routine = Send(mb, "Start") as IEnumerator;
                if (routine != null)
                    StartCoroutine(mb, routine, null);
            }
        }

        // Unity runs no Start on what a Destroy without delay has doomed (a copy that destroys
        // itself in Awake).
        static bool DestroyDue(MonoBehaviour mb)
        {
            return s_DestroyQueue.Exists(e => e.Value <= Time.s_Time + 1e-6 && (ReferenceEquals(e.Key, mb)
                || (e.Key is GameObject && IsUnder(mb.transform, ((GameObject)e.Key).transform))));
        }

        static bool IsUnder(Transform t, Transform root)
        {
            for (; t != null; t = t.m_Parent)
                if (ReferenceEquals(t, root))
                    return true;
            return false;
        }

        static void SendToAll(string message)
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed)
                    Send(mb, message);
            }
        }
    }
}
