// Stands in for UnityEngine.UI (Graphic, Text, Image, Button, Toggle, ToggleGroup, Slider, Dropdown, InputField) plus Canvas and RectTransform: values kept, nothing drawn.
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// The body is empty in this stub, so calling it does nothing. Unity's version rebuilds the
        /// pending layout and graphics of every canvas.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    // Anchors are taken as collapsed on the parent's pivot and the pivot as centred, so
    // anchoredPosition is localPosition's x and y and rect is centred on the pivot.
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_SizeDelta;

        public Vector2 anchoredPosition
        {
            get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
            set { Vector3 p = localPosition; localPosition = new Vector3(value.x, value.y, p.z); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Rect rect
        {
            get { return new Rect(-m_SizeDelta.x * 0.5f, -m_SizeDelta.y * 0.5f, m_SizeDelta.x, m_SizeDelta.y); }
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }
    }

    public class Toggle : Selectable
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group { get { return m_Group; } set { m_Group = value; } }

        // In a live group the one toggle on can't be turned off, and turning one on turns the
        // group's others off first.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                Toggle[] others = m_Group != null && m_Group.isActiveAndEnabled
                    ? System.Array.FindAll(Object.FindObjectsOfType<Toggle>(), t => t != this && t.m_Group == m_Group)
                    : null;
                if (!value && others != null && !System.Array.Exists(others, t => t.m_IsOn)) return;
                m_IsOn = value;
                if (value && others != null)
                    foreach (var other in others)
                        other.isOn = false;
                onValueChanged.Invoke(m_IsOn);
            }
        }
    }

    // Makes its toggles exclusive (see Toggle.isOn); a prefab sets it on them as the inspector does.
    public class ToggleGroup : MonoBehaviour { }

    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public virtual float value
        {
            get { return m_Value; }
            // The value is stored unclamped here. Unity's Slider keeps it between minValue and
            // maxValue (0 to 1 by default) and rounds it when wholeNumbers is set.
            set
            {
                if (m_Value == value) return;
                m_Value = value;
                m_OnValueChanged.Invoke(m_Value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public int value
        {
            get { return m_Value; }
            // The value is not clamped here. Unity's Dropdown limits it to the range of its option
            // indices.
            set
            {
                if (m_Value == value) return;
                m_Value = value;
                m_OnValueChanged.Invoke(m_Value);
            }
        }
    }

    public class InputField : Selectable
    {
        [System.Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        /// <summary>
        /// The body is empty in this stub. In Unity this call gives the field focus and starts
        /// editing.
        /// </summary>
        public void ActivateInputField() { }
    }
}
