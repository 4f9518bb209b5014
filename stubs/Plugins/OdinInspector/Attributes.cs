// Stand-in for Sirenix Odin Inspector's inspector-layout attributes (editor-only; no behaviour at run time).
using System;

namespace Sirenix.OdinInspector
{
    public enum InlineEditorModes { GUIOnly, SmallPreview, LargePreview }

    public enum ButtonSizes { Medium }

    public enum TitleAlignments { Left }

    /// <summary>
    /// These constructors drop their arguments, where Odin's attributes keep them as members.
    /// </summary>
    public class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName) { }
        public FoldoutGroupAttribute(string groupName, bool expanded) { }
    }

    public class TitleAttribute : Attribute
    {
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true) { }
    }

    public class HorizontalGroupAttribute : Attribute
    {
        public float Width;
        public HorizontalGroupAttribute(string group, float width = 0) { Width = width; }
    }

    public class HideLabelAttribute : Attribute
    {
    }

    public class InlineEditorAttribute : Attribute
    {
        public InlineEditorAttribute(InlineEditorModes inlineEditorMode = InlineEditorModes.GUIOnly) { }
    }

    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string memberName, bool animate = true) { }
    }

    public class ValueDropdownAttribute : Attribute
    {
        public ValueDropdownAttribute(string memberName) { }
    }

    public class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group, bool showLabel = true) { }
    }

    public class TabGroupAttribute : Attribute
    {
        public TabGroupAttribute(string tab) { }
    }

    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string name, ButtonSizes buttonSize) { }
    }
}
