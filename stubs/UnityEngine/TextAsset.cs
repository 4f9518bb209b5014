// Stands in for Unity's UnityEngine.TextAsset (made by Resources from a file, or by the host).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }
    }
}
