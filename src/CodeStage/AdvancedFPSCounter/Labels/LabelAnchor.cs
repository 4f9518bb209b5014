namespace CodeStage.AdvancedFPSCounter.Labels
{
    /// <summary>
    /// Options for anchor (pivot) point of FPSCounterLabels when they located on screen corners or sides.
    /// </summary>
    public enum LabelAnchor : byte
    {
        /// <summary>
        /// Byte-backed; the corners take values 0 to 3, the centre anchors 4 and 5.
        /// </summary>
        UpperLeft,
        UpperRight,
        LowerLeft,
        LowerRight,
        UpperCenter,
        LowerCenter
    };
}
