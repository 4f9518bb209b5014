// Stands in for Unity's UnityEngine.LayerMask.
namespace UnityEngine
{
    public struct LayerMask
    {
        // Layer names by index: Unity's built-in ones; the host adds the project's.
        internal static readonly string[] layerNames = CreateLayerNames();

        static string[] CreateLayerNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Mask = intVal; return mask; }

        // -1 for a name no layer has.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < layerNames.Length; i++)
                if (layerNames[i] != null && layerNames[i] == layerName)
                    return i;
            return -1;
        }
    }
}
