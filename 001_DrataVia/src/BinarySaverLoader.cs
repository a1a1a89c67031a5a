/*
 * Reads and writes SaveData files with BinaryFormatter, and reports any exception as message text
 * instead of throwing. On read, a nested binder limits the types the stream may name. It allows
 * types from the assembly of the requested type, or from SaveData's assembly when the type is
 * null. It also allows core-library types in the System and System.Collections namespaces, and it
 * never allows delegates. Both methods close the file in finally, so a failure part-way through
 * still releases it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

class BinarySaverLoader : ISaverLoader
{
    /// <summary>
    /// Returns null when opening, binding or deserializing fails, with the exception text in
    /// message. Also returns null, with an empty message, when the root object is not a SaveData.
    /// </summary>
    public SaveData Read(string from, Type type, out string message)
    {
        SaveData result = null;
        message = string.Empty;
        FileStream file = null;

        try
        {
            file = File.Open(from, FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter();
            // The formatter asks the binder about every type named in the stream, so one
            // disallowed type aborts the whole read.
            formatter.Binder = new SaveDataBinder(type);
            result = formatter.Deserialize(file) as SaveData;
        }
        catch (Exception ex)
        {
            message = ex.ToString();
        }
        finally
        {
            if (file != null) file.Close();
        }

        return result;
    }

    public bool Write(string to, Type type, SaveData data, out string message)
    {
        bool result = false;
        message = string.Empty;
        FileStream file = null;

        try
        {
            // File.Create replaces any existing file at that path before anything is written.
            file = File.Create(to);
            new BinaryFormatter().Serialize(file, data);
            result = true;
        }
        catch (Exception ex)
        {
            message = ex.ToString();
        }
        finally
        {
            if (file != null) file.Close();
        }

        return result;
    }

    sealed class SaveDataBinder : SerializationBinder
    {
        readonly Assembly allowed;

        public SaveDataBinder(Type type)
        {
            allowed = type != null ? type.Assembly : typeof(SaveData).Assembly;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type found = Type.GetType(typeName + ", " + assemblyName);
            // Names that do not resolve, and any delegate type including the delegate
            // serialization holder, are rejected before the assembly check.
            if (found == null || typeof(Delegate).IsAssignableFrom(found) || found.FullName == "System.DelegateSerializationHolder")
                throw new SerializationException("Type not allowed: " + typeName);

            // System.Int32 or System.Collections.Generic.List`1 from the core library pass as
            // core, but a System.IO type from the same library does not.
            bool core = found.Assembly == typeof(object).Assembly
                && (found.Namespace == "System" || (found.Namespace != null && found.Namespace.StartsWith("System.Collections")));
            if (found.Assembly != allowed && !core)
                throw new SerializationException("Type not allowed: " + typeName);

            return found;
        }
    }
}
