// Stands in for UnityEngine.ParticleSystem: play state (play on awake, duration, looping, the stop action) and module values are kept (the module structs write through to their system), no particle is made.
namespace UnityEngine
{
    /// <summary>
    /// Only some of Unity's shape types are declared, with Unity's values.
    /// </summary>
    public enum ParticleSystemShapeType { Cone = 4, MeshRenderer = 13, SkinnedMeshRenderer = 14 }
    public enum ParticleSystemMeshShapeType { Vertex = 0 }
    /// <summary>
    /// Unity also has a Callback stop action, which this stub lacks; the three values here match
    /// Unity's.
    /// </summary>
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2 }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float m_StartLifetime = 5f;
        [SerializeField] private float m_StartSpeed = 5f;
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private bool m_EmissionEnabled = true;
        [SerializeField] private float m_RateOverDistance;
        [SerializeField] private ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        [SerializeField] private ParticleSystemMeshShapeType m_MeshShapeType;
        [SerializeField] private MeshRenderer m_MeshRenderer;
        [SerializeField] private SkinnedMeshRenderer m_SkinnedMeshRenderer;
        // As Unity's main module: the system plays by itself when its object comes alive; one
        // that does not loop plays for its duration and its particles' lifetime.
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_Looping = true;
        [SerializeField] private float m_Duration = 5f;
        // What the engine does with the system's object when it has played out (main.stopAction).
        [SerializeField] private ParticleSystemStopAction m_StopAction;
        [System.NonSerialized] private bool m_Playing;
        [System.NonSerialized] private float m_PlayTime;
        [System.NonSerialized] private bool m_Live;

        public bool isPlaying
        {
            get { return m_Playing && (m_Looping || Time.time - m_PlayTime < m_Duration + m_StartLifetime); }
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            Begin();
            if (withChildren)
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                    child.Begin();
        }

        // A system still playing goes on; one stopped or run out starts again.
        private void Begin()
        {
            if (isPlaying)
                return;
            m_Playing = true;
            m_PlayTime = Time.time;
            if (m_StopAction != ParticleSystemStopAction.None && !s_WithStopAction.Contains(this))
                s_WithStopAction.Add(this);
        }

        // Playing systems with a stop action, checked each frame after LateUpdate.
        internal static readonly System.Collections.Generic.List<ParticleSystem> s_WithStopAction = new System.Collections.Generic.List<ParticleSystem>();

        internal static void RunStopActions()
        {
            foreach (ParticleSystem system in s_WithStopAction.ToArray())
            {
                // A system ended by Stop is dropped here with no action run, whereas Unity carries
                // out the stop action once a stopped system's remaining particles have died.
                if (system.m_Destroyed || !system.m_Playing)
                {
                    s_WithStopAction.Remove(system);
                    continue;
                }
                if (system.isPlaying)
                    continue;
                s_WithStopAction.Remove(system);
                if (system.m_StopAction == ParticleSystemStopAction.Destroy)
                    Destroy(system.gameObject);
                else
                    system.gameObject.SetActive(false);
            }
        }

        // Whether its object is alive in a scene: deactivated, it stops (and plays again when it
        // comes back, if it plays on awake).
        internal void Refresh(bool live)
        {
            if (live == m_Live)
                return;
            m_Live = live;
            if (!live)
                m_Playing = false;
            else if (m_PlayOnAwake)
                Begin();
        }

        public void Stop()
        {
            foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                child.m_Playing = false;
        }

        /// <summary>
        /// Does nothing, as the stub makes no particles; Unity's Clear removes every live particle
        /// of the system and, by default, of its children.
        /// </summary>
        public void Clear() { }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        /// <summary>
        /// Holds only a constant, where Unity's MinMaxCurve also has a mode and can hold curves or
        /// two constants.
        /// </summary>
        public struct MinMaxCurve
        {
            private float m_Constant;

            public MinMaxCurve(float constant) { m_Constant = constant; }

            public float constant { get { return m_Constant; } set { m_Constant = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }

            public override string ToString() { return m_Constant.ToString(); }
        }

        /// <summary>
        /// Holds one colour only, where Unity's MinMaxGradient also has a mode and can hold
        /// gradients or two colours.
        /// </summary>
        public struct MinMaxGradient
        {
            private Color m_Color;

            public MinMaxGradient(Color color) { m_Color = color; }

            public Color color { get { return m_Color; } set { m_Color = value; } }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal MainModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public MinMaxGradient startColor
            {
                get { return new MinMaxGradient(m_ParticleSystem.m_StartColor); }
                set { m_ParticleSystem.m_StartColor = value.color; }
            }

            public MinMaxCurve startLifetime
            {
                get { return new MinMaxCurve(m_ParticleSystem.m_StartLifetime); }
                set { m_ParticleSystem.m_StartLifetime = value.constant; }
            }

            // With constant curves the multiplier is the constant itself, as in Unity.
            public float startLifetimeMultiplier
            {
                get { return m_ParticleSystem.m_StartLifetime; }
                set { m_ParticleSystem.m_StartLifetime = value; }
            }

            public float startSpeedMultiplier
            {
                get { return m_ParticleSystem.m_StartSpeed; }
                set { m_ParticleSystem.m_StartSpeed = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public bool enabled
            {
                get { return m_ParticleSystem.m_EmissionEnabled; }
                set { m_ParticleSystem.m_EmissionEnabled = value; }
            }

            public float rateOverDistanceMultiplier
            {
                get { return m_ParticleSystem.m_RateOverDistance; }
                set { m_ParticleSystem.m_RateOverDistance = value; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal ShapeModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public ParticleSystemShapeType shapeType
            {
                get { return m_ParticleSystem.m_ShapeType; }
                set { m_ParticleSystem.m_ShapeType = value; }
            }

            public ParticleSystemMeshShapeType meshShapeType
            {
                get { return m_ParticleSystem.m_MeshShapeType; }
                set { m_ParticleSystem.m_MeshShapeType = value; }
            }

            public MeshRenderer meshRenderer
            {
                get { return m_ParticleSystem.m_MeshRenderer; }
                set { m_ParticleSystem.m_MeshRenderer = value; }
            }

            public SkinnedMeshRenderer skinnedMeshRenderer
            {
                get { return m_ParticleSystem.m_SkinnedMeshRenderer; }
                set { m_ParticleSystem.m_SkinnedMeshRenderer = value; }
            }
        }
    }
}
