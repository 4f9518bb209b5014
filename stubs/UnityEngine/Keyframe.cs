// Stands in for Unity's UnityEngine.Keyframe.
namespace UnityEngine
{
    public struct Keyframe
    {
        float m_Time;
        float m_Value;
        float m_InTangent;
        float m_OutTangent;

        // Flat tangents, as Unity.
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        /// <summary>
        /// These accessors are internal and read-only here, while Unity's Keyframe exposes time,
        /// value and the tangents as public settable properties.
        /// </summary>
        internal float time { get { return m_Time; } }
        internal float value { get { return m_Value; } }
        internal float inTangent { get { return m_InTangent; } }
        internal float outTangent { get { return m_OutTangent; } }
    }
}
