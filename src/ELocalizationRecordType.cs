/// <summary>
/// Kinds of localization record: a value, a directory, or a reference.
/// </summary>
public enum ELocalizationRecordType
{
    VALUE,
    DIRECTORY,
    REF
}
