// Stands in for TextMesh Pro (TMPro): TMP_Text, TextMeshPro, TextMeshProUGUI keep their text and colours.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = string.Empty;
        [SerializeField] private Color32 m_faceColor = Color.white;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public virtual Color32 faceColor
        {
            get { return m_faceColor; }
            set { m_faceColor = value; }
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
