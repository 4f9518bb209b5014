/// <summary>
/// Ways shape points are supplied: a Vector2 list or transforms.
/// </summary>
public enum FSShapePointInput
{
    Vector2List,
    Transform,
}
