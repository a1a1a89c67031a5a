/*
 * Reads and writes SaveData as indented JSON through Unity's JsonUtility, and reports any
 * exception as message text instead of throwing.
 */
using System;
using System.IO;
using UnityEngine;

class JsonSaverLoader : ISaverLoader
{
    public SaveData Read(string from, Type type, out string message)
    {
        SaveData result = null;
        message = string.Empty;

        try
        {
            // Parsed into the given type; if that result is not a SaveData, null is returned with
            // an empty message.
            result = JsonUtility.FromJson(File.ReadAllText(from), type) as SaveData;
        }
        catch (Exception e)
        {
            message = e.ToString();
        }

        return result;
    }

    public bool Write(string to, Type type, SaveData data, out string message)
    {
        bool result = false;
        message = string.Empty;

        try
        {
            File.WriteAllText(to, JsonUtility.ToJson(data, true));
            result = true;
        }
        catch (Exception e)
        {
            message = e.ToString();
        }

        return result;
    }
}
