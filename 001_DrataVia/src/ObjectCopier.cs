/*
 * Deep-copies an object by writing it with DataContractSerializer to an in-memory stream and
 * reading it back. The Serializable check is made on T, and a null source returns default.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

public static class ObjectCopier {

    public static T Clone<T>(T source) {
        if (!typeof(T).IsSerializable) {
            throw new ArgumentException("The type must be serializable.", "source");
        }
        if (ReferenceEquals(source, null)) {
            return default;
        }
        DataContractSerializer serializer = new DataContractSerializer(typeof(T));
        using (Stream stream = new MemoryStream()) {
            serializer.WriteObject(stream, source);
            // Rewinds the stream so ReadObject starts at what WriteObject wrote.
            stream.Seek(0, SeekOrigin.Begin);
            return (T)serializer.ReadObject(stream);
        }
    }

}
