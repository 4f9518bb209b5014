// Stands in for Unity's animation types (Animator, its state and clip info, Animation, AnimationClip, controllers, StateMachineBehaviour, AnimationEvent): what is played and set is recorded, nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, UnscaledTime = 2 }

    public class AnimationClip : Object
    {
        // Unity reads it from the clip's data; the blank clips here last 0 s.
        public float length { get; internal set; }
    }

    public sealed class AnimationEvent
    {
        public Object objectReferenceParameter { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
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

    // No state machine runs: Play sets the current state of a layer, parameters and triggers are
    // only recorded.
    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private AnimatorUpdateMode m_UpdateMode;
        [System.NonSerialized] private float m_Speed = 1f;
        private readonly Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly HashSet<int> m_Triggers = new HashSet<int>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; m_States.Clear(); m_Triggers.Clear(); }
        }

        public AnimatorUpdateMode updateMode { get { return m_UpdateMode; } set { m_UpdateMode = value; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            int name = StringToHash(stateName);
            int l = layer < 0 ? 0 : layer;
            SetState(l, StringToHash((l == 0 ? "Base Layer" : "Layer " + l) + "." + stateName), name, normalizedTime);
        }

        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            SetState(layer < 0 ? 0 : layer, stateNameHash, stateNameHash, normalizedTime);
        }

        private void SetState(int layer, int fullPath, int name, float normalizedTime)
        {
            AnimatorStateInfo current;
            // As in Unity, no normalizedTime keeps the time of the state already playing, else starts at 0.
            if (float.IsNegativeInfinity(normalizedTime))
                normalizedTime = m_States.TryGetValue(layer, out current) && current.shortNameHash == name ? current.normalizedTime : 0f;
            m_States[layer] = new AnimatorStateInfo(fullPath, name, normalizedTime, 0f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            return m_States.TryGetValue(layerIndex, out info) ? info : default(AnimatorStateInfo);
        }

        // No controller graph is known, so no clip is reported as playing.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }

        public void Rebind()
        {
            m_States.Clear();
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

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
