/// <summary>
/// Collision group sources: none, a preset file, or manual setup.
/// </summary>
public enum CollisionGroupDef
{
    None,
    PresetFile,
    Manually,
}
