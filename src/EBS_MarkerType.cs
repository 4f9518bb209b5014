/// <summary>
/// Marker kinds: one placed on the ground or one on a unit.
/// </summary>
public enum EBS_MarkerType
{
    GROUND,
    UNIT
}
