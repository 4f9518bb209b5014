namespace CMath
{
    /// <summary>
    /// Float easing beside Unity's Mathf.
    /// </summary>
    public static class CMathf
    {
        /// <summary>
        /// Smooth step of t in [0, 1]: 3t^2 - 2t^3, starting and ending at zero speed, e.g. 0.25
        /// gives 0.15625 and 0.5 gives 0.5.
        /// </summary>
        public static float smLerp(float t)
        {
            return t * t * (3f - 2f * t);
        }
    }
}
