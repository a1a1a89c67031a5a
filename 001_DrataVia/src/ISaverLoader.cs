using System;

/// <summary>
/// Reads and writes a save in one format.
/// </summary>
public interface ISaverLoader
{
    SaveData Read(string from, Type type, out string message);
    bool Write(string to, Type type, SaveData data, out string message);
}
