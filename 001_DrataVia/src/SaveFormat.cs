/// <summary>
/// How SaveMaster writes a save: the saver it picks.
/// </summary>
public enum SaveFormat
{
    Binary,
    JSON,
    XML
}
