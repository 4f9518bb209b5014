// Stands in for Unity's animation types (Animator, its state and clip info, Animation, AnimationClip, controllers, StateMachineBehaviour, AnimationEvent): an Animator plays the states of its controller's layer, takes its transitions, sends its clips' events and moves its object by their root motion; Animation records what is played.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, UnscaledTime = 2 }

    public class AnimationClip : Object
    {
        // Unity reads both from the clip's data; the host gives them (EngineHost.NewAnimationClip),
        // blank clips last 0 s and have none.
        public float length { get; internal set; }
        internal AnimationEvent[] m_Events = new AnimationEvent[0];
        // The root's travel a second, in the object's own axes (EngineHost.SetRootMotion); none
        // unless given.
        internal Vector3 m_RootMotion;
    }

    // At time (seconds into the clip) functionName is sent to the animator's object, with the
    // parameter the receiver takes.
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    // A controller's graph as the editor builds it (its base layer), given by the host
    // (EngineHost.NewAnimatorController): the states in order, the first the default; the
    // transitions in the order they are checked.
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimatorGraphState> m_States = new List<AnimatorGraphState>();
        internal readonly List<AnimatorGraphTransition> m_Transitions = new List<AnimatorGraphTransition>();

        internal AnimatorGraphState Find(int hash)
        {
            return m_States.Find(s => s.nameHash == hash || s.fullPathHash == hash);
        }
    }

    internal sealed class AnimatorGraphState
    {
        internal string name;
        internal int nameHash, fullPathHash;
        internal AnimationClip motion;
        internal StateMachineBehaviour[] behaviours;
    }

    // From a state (null: any state) to another when the condition holds: a trigger or bool
    // parameter that is set ("!name": a bool that is not; "name<value": a float below the value);
    // with none, when the state's clip ends.
    internal sealed class AnimatorGraphTransition
    {
        internal AnimatorGraphState from, to;
        internal string condition;
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // Override clips by the name of the clip they replace.
        public AnimationClip this[string name]
        {
            get { AnimationClip clip; return m_Clips.TryGetValue(name, out clip) ? clip : null; }
            set { m_Clips[name] = value; }
        }
    }

    public struct AnimatorStateInfo
    {
        private int m_FullPath;
        private int m_Name;
        private float m_NormalizedTime;
        private float m_Length;

        internal AnimatorStateInfo(int fullPath, int name, float normalizedTime, float length)
        {
            m_FullPath = fullPath;
            m_Name = name;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
        }

        public int shortNameHash { get { return m_Name; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    // Plays layer 0 of its controller while enabled on an active object, after Update and the
    // coroutines and before LateUpdate, as Unity does: a state plays its clip (an override's
    // where one is set) for its length at the animator's speed, then takes its exit transition;
    // triggers and bools take the transitions they name (triggers are used up); Play goes to a
    // state at the next update. Transitions are instant. The clip's events are sent as the
    // playing clip passes them, and the state's behaviours get their messages. With no
    // controller nothing plays.
    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private AnimatorUpdateMode m_UpdateMode;
        [System.NonSerialized] private float m_Speed = 1f;
        [System.NonSerialized] private AnimatorGraphState m_State, m_Pending;
        [System.NonSerialized] private float m_Time, m_PendingTime;
        [System.NonSerialized] private bool m_Fresh;
        private readonly Dictionary<AnimatorGraphState, StateMachineBehaviour[]> m_Behaviours = new Dictionary<AnimatorGraphState, StateMachineBehaviour[]>();
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly HashSet<int> m_Triggers = new HashSet<int>();
        static readonly List<Animator> s_Animators = new List<Animator>();

        internal override void OnAttached() { s_Animators.Add(this); }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; Rebind(); }
        }

        public AnimatorUpdateMode updateMode { get { return m_UpdateMode; } set { m_UpdateMode = value; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        // The graph: an override's base controller's.
        RuntimeAnimatorController Graph
        {
            get
            {
                RuntimeAnimatorController c = m_Controller;
                while (c is AnimatorOverrideController)
                    c = ((AnimatorOverrideController)c).runtimeAnimatorController;
                return c != null && c.m_States.Count > 0 ? c : null;
            }
        }

        // Until the first update, the default state at its start.
        AnimatorGraphState Current
        {
            get { return m_State ?? (Graph == null ? null : Graph.m_States[0]); }
        }

        AnimationClip Motion(AnimatorGraphState s)
        {
            var o = m_Controller as AnimatorOverrideController;
            AnimationClip clip = o != null && s.motion != null ? o[s.motion.name] : null;
            return clip ?? s.motion;
        }

        float Length(AnimatorGraphState s)
        {
            AnimationClip clip = Motion(s);
            return clip != null ? clip.length : 0f;
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            AnimatorGraphState state = layer > 0 || Graph == null ? null : Graph.Find(stateNameHash);
            if (state == null)
            {
                if (Graph != null)
                    Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            m_Pending = state;
            m_PendingTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorGraphState s = layerIndex == 0 ? Current : null;
            if (s == null)
                return default(AnimatorStateInfo);
            float length = Length(s);
            return new AnimatorStateInfo(s.fullPathHash, s.nameHash, length > 0 ? m_Time / length : 0f, length);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimatorGraphState s = layerIndex == 0 ? Current : null;
            AnimationClip clip = s != null ? Motion(s) : null;
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip, weight = 1f } };
        }

        // Back to the default state, with no trigger set.
        public void Rebind()
        {
            m_State = m_Pending = null;
            m_Time = 0f;
            m_Behaviours.Clear();
            m_Triggers.Clear();
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_Triggers.Add(id); }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_Bools[id] = value; }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_Floats[id] = value; }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(StringToHash(name), out v) ? v : 0f; }

        // Unity's hash: the CRC-32 of the name.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        // The frame's animation step (the player loop calls it).
        internal static void UpdateAll()
        {
            s_Animators.RemoveAll(a => a.m_Destroyed);
            foreach (Animator a in s_Animators.ToArray())
            {
                if (!a.m_Destroyed && a.m_Enabled && a.Graph != null && PlayerLoop.IsLive(a.m_GameObject))
                    a.Step((a.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * a.m_Speed);
            }
        }

        void Step(float dt)
        {
            RuntimeAnimatorController graph = Graph;
            if (m_State == null)
                Enter(graph.m_States[0], 0f);
            if (m_Pending != null)
            {
                AnimatorGraphState next = m_Pending;
                m_Pending = null;
                // No normalizedTime keeps the time of the state already playing, else starts at 0.
                if (float.IsNegativeInfinity(m_PendingTime))
                {
                    if (next != m_State)
                        Enter(next, 0f);
                }
                else
                    Enter(next, m_PendingTime * Length(next));
            }
            else
            {
                AnimatorGraphTransition t = graph.m_Transitions.Find(x => x.from == null && x.condition != null && Holds(x.condition))
                    ?? graph.m_Transitions.Find(x => x.from == m_State && x.condition != null && Holds(x.condition));
                if (t != null)
                {
                    if (!t.condition.StartsWith("!"))
                        m_Triggers.Remove(StringToHash(t.condition));
                    Enter(t.to, 0f);
                }
            }
            // A clip that ends passes on what is left of the step to the state its exit goes to.
            for (int i = 0; i < 8 && m_State != null; i++)
            {
                AnimatorGraphState s = m_State;
                AnimatorGraphTransition exit = graph.m_Transitions.Find(x => x.from == s && x.condition == null);
                float from = m_Time, to = from + dt, length = Length(s);
                bool ends = exit != null && to >= length;
                m_Time = ends ? length : to;
                RootMotion(s, m_Time - from);
                SendEvents(s, from, m_Time);
                if (m_State != s)
                    return;
                if (!ends)
                {
                    foreach (StateMachineBehaviour b in Behaviours(s))
                        b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
                    return;
                }
                dt = to - length;
                Enter(exit.to, 0f);
            }
        }

        // The state's clip moves the object (root motion) for the seconds it played.
        void RootMotion(AnimatorGraphState s, float seconds)
        {
            AnimationClip clip = Motion(s);
            if (clip != null && clip.m_RootMotion != Vector3.zero)
                transform.localPosition += transform.localRotation * (clip.m_RootMotion * seconds);
        }

        bool Holds(string condition)
        {
            bool value;
            int below = condition.IndexOf('<');
            if (below > 0)
                return GetFloat(condition.Substring(0, below)) < float.Parse(condition.Substring(below + 1), System.Globalization.CultureInfo.InvariantCulture);
            if (condition.StartsWith("!"))
                return !m_Bools.TryGetValue(StringToHash(condition.Substring(1)), out value) || !value;
            int id = StringToHash(condition);
            return m_Triggers.Contains(id) || (m_Bools.TryGetValue(id, out value) && value);
        }

        void Enter(AnimatorGraphState state, float time)
        {
            if (m_State != null)
            {
                foreach (StateMachineBehaviour b in Behaviours(m_State))
                    b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
            }
            m_State = state;
            m_Time = time;
            m_Fresh = true;
            foreach (StateMachineBehaviour b in Behaviours(state))
                b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
        }

        // Each animator has its own copies of a state's behaviours.
        StateMachineBehaviour[] Behaviours(AnimatorGraphState s)
        {
            StateMachineBehaviour[] copies;
            if (!m_Behaviours.TryGetValue(s, out copies))
            {
                copies = new StateMachineBehaviour[s.behaviours.Length];
                for (int i = 0; i < copies.Length; i++)
                    copies[i] = Instantiate(s.behaviours[i]);
                m_Behaviours[s] = copies;
            }
            return copies;
        }

        // The events the clip passes from time from to time to (from its start, those at 0 too),
        // each sent to the object's scripts that have the function, as SendMessage does.
        void SendEvents(AnimatorGraphState s, float from, float to)
        {
            AnimationClip clip = Motion(s);
            bool fresh = m_Fresh;
            m_Fresh = false;
            if (clip == null)
                return;
            foreach (AnimationEvent e in clip.m_Events)
            {
                if (e.time > to || e.time < from || (e.time == from && !fresh))
                    continue;
                bool received = false;
                foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
                    received |= Send(mb, e);
                if (!received)
                    Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + clip.name + "' has no receiver!");
                if (m_State != s)
                    return;
            }
        }

        // The receiver's parameter: none, the event's string, or the event.
        static bool Send(MonoBehaviour target, AnimationEvent e)
        {
            for (System.Type t = target.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name != e.functionName || ps.Length > 1)
                        continue;
                    object[] args = ps.Length == 0 ? null : ps[0].ParameterType == typeof(string) ? new object[] { e.stringParameter }
                        : ps[0].ParameterType == typeof(AnimationEvent) ? new object[] { e } : null;
                    if (ps.Length == 1 && args == null)
                        continue;
                    try
                    {
                        m.Invoke(target, args);
                    }
                    catch (TargetInvocationException x)
                    {
                        Debug.LogException(x.InnerException);
                    }
                    return true;
                }
            }
            return false;
        }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField] private List<string> m_ClipNames = new List<string>();
        [SerializeField] private List<AnimationClip> m_Clips = new List<AnimationClip>();
        [System.NonSerialized] private string m_Playing;

        public void AddClip(AnimationClip clip, string newName)
        {
            m_ClipNames.Add(newName);
            m_Clips.Add(clip);
        }

        public AnimationClip GetClip(string name)
        {
            int i = m_ClipNames.IndexOf(name);
            return i >= 0 ? m_Clips[i] : null;
        }

        // With no name, the first clip added.
        public bool Play()
        {
            return m_ClipNames.Count > 0 && Play(m_ClipNames[0]);
        }

        public bool Play(string animation)
        {
            if (!m_ClipNames.Contains(animation)) return false;
            m_Playing = animation;
            return true;
        }

        public void Stop() { m_Playing = null; }

        public bool isPlaying { get { return m_Playing != null; } }
    }

    // The host's side: clips and controllers as the editor makes them.
    public static partial class EngineHost
    {
        public static AnimationClip NewAnimationClip(string name, float length, params AnimationEvent[] events)
        {
            return new AnimationClip { name = name, length = length, m_Events = events };
        }

        // The clip's root motion: its root's travel a second, in the animated object's own axes.
        public static void SetRootMotion(AnimationClip clip, Vector3 perSecond)
        {
            clip.m_RootMotion = perSecond;
        }

        // A controller with no states yet; the first state added is its default.
        public static RuntimeAnimatorController NewAnimatorController(string name)
        {
            return new RuntimeAnimatorController { name = name };
        }

        public static void AddAnimatorState(RuntimeAnimatorController controller, string name, AnimationClip clip, params StateMachineBehaviour[] behaviours)
        {
            controller.m_States.Add(new AnimatorGraphState { name = name, nameHash = Animator.StringToHash(name),
                fullPathHash = Animator.StringToHash("Base Layer." + name), motion = clip, behaviours = behaviours });
        }

        // From a state (null: any state) to another on a condition: a trigger or bool parameter
        // ("!name": a bool that is not set; "name<value": a float below the value), or none: when
        // the state's clip ends.
        public static void AddAnimatorTransition(RuntimeAnimatorController controller, string from, string to, string condition)
        {
            controller.m_Transitions.Add(new AnimatorGraphTransition { from = from == null ? null : controller.m_States.Find(s => s.name == from),
                to = controller.m_States.Find(s => s.name == to), condition = condition });
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
