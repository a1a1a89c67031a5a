/*
 * Core Utf8Json contracts: a resolver hands out the formatter for a type, formatters write and
 * read values through ref JsonWriter and JsonReader, property-name formatters do the same for
 * object keys, and overwrite formatters fill an existing value. The resolver is passed into every
 * call, so a formatter can fetch formatters for nested values.
 */
namespace Utf8Json
{
    public interface IJsonFormatterResolver
    {
        IJsonFormatter<T> GetFormatter<T>();
    }

    /// <summary>
    /// Serialize/Deserialize by JsonReader/Writer for JSON.
    /// </summary>
    public interface IJsonFormatter<T> : IJsonFormatter
    {
        void Serialize(ref JsonWriter writer, T value, IJsonFormatterResolver formatterResolver);
        T Deserialize(ref JsonReader reader, IJsonFormatterResolver formatterResolver);
    }

    /// <summary>
    /// Serialize/Deserialize to PropertyName by JsonReader/Writer for JSON.
    /// </summary>
    public interface IObjectPropertyNameFormatter<T>
    {
        void SerializeToPropertyName(ref JsonWriter writer, T value, IJsonFormatterResolver formatterResolver);
        T DeserializeFromPropertyName(ref JsonReader reader, IJsonFormatterResolver formatterResolver);
    }

    public interface IOverwriteJsonFormatter<T> : IJsonFormatter<T>, IJsonFormatter
    {
        void DeserializeTo(ref T value, ref JsonReader reader, IJsonFormatterResolver formatterResolver);
    }

    public enum CollectionDeserializeToBehaviour
    {
        Add,

        OverwriteReplace
    }
}
