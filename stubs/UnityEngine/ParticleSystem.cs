// Stands in for UnityEngine.ParticleSystem: play state and module values are kept (the module structs write through to their system), no particle is made.
namespace UnityEngine
{
    public enum ParticleSystemShapeType { Cone = 4, MeshRenderer = 13, SkinnedMeshRenderer = 14 }
    public enum ParticleSystemMeshShapeType { Vertex = 0 }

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
        [System.NonSerialized] private bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            m_Playing = true;
            if (withChildren)
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                    child.m_Playing = true;
        }

        public void Stop()
        {
            foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                child.m_Playing = false;
        }

        public void Clear() { }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public struct MinMaxCurve
        {
            private float m_Constant;

            public MinMaxCurve(float constant) { m_Constant = constant; }

            public float constant { get { return m_Constant; } set { m_Constant = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }

            public override string ToString() { return m_Constant.ToString(); }
        }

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
