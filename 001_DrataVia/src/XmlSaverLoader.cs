/*
 * Reads and writes SaveData as XML, using an XmlSerializer built for the given type. Failures are
 * returned as message text instead of thrown. The reader or writer is closed in finally.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

class XmlSaverLoader : ISaverLoader
{
    public SaveData Read(string from, Type type, out string message)
    {
        SaveData result = null;
        message = string.Empty;
        TextReader reader = null;

        try
        {
            reader = new StreamReader(from);
            // DTDs are refused and no resolver is set, so a document cannot pull in external
            // entities or files.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            // Throws when the root element does not match the type, and returns null when the type
            // is not a SaveData.
            result = new XmlSerializer(type).Deserialize(XmlReader.Create(reader, settings)) as SaveData;
        }
        catch (Exception ex)
        {
            message = ex.ToString();
        }
        finally
        {
            if (reader != null) reader.Close();
        }

        return result;
    }

    public bool Write(string to, Type type, SaveData data, out string message)
    {
        bool result = false;
        message = string.Empty;
        TextWriter writer = null;

        try
        {
            // false makes the writer overwrite an existing file instead of appending to it.
            writer = new StreamWriter(to, false);
            // XmlSerializer throws for a subclass of the given type that it was not told about, so
            // Write then returns false.
            new XmlSerializer(type).Serialize(writer, data);
            result = true;
        }
        catch (Exception ex)
        {
            message = ex.ToString();
        }
        finally
        {
            if (writer != null) writer.Close();
        }

        return result;
    }
}
