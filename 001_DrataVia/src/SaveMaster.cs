/*
 * Front end for saving, and Init must run before Load or Save. Init picks a Binary, XML or JSON
 * reader and writer and fixes the expected save type, which Load and Save pass on. Failures are
 * logged as warnings, and Load returns null.
 */
using System;
using UnityEngine;

public class SaveMaster
{
    Type saveType;
    ISaverLoader saver;

    public void Init(Type type, SaveFormat format)
    {
        saveType = type;

        switch (format) {
            case SaveFormat.Binary: saver = new BinarySaverLoader(); break;
            case SaveFormat.XML: saver = new XmlSaverLoader(); break;
            case SaveFormat.JSON: saver = new JsonSaverLoader(); break;
            // Any other enum value throws at Init.
            default: throw new NotImplementedException("unknown safe format " + format);
        }
    }

    public SaveData Load(string filename)
    {
        string message;
        SaveData backData = saver.Read(filename, saveType, out message);

        if (backData == null)
        {
            Debug.LogWarning(message);
            return null;
        }

        // Binary reads take the root type from the file itself, so a SaveData of another subclass
        // can arrive here and is rejected with null.
        if (!saveType.IsAssignableFrom(backData.GetType()))
        {
            Debug.LogWarning("Loaded ISaveData is not of Save Type: " + saveType);
            return null;
        }

        return backData;
    }

    public void Save(string filename, SaveData data)
    {
        string message;
        if (!saver.Write(filename, saveType, data, out message)) Debug.LogWarning(message);
    }
}
