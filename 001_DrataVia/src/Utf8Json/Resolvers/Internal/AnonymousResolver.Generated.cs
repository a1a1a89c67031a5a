/*
 * Delegates for per-type anonymous serializers; serializing also receives an array of key byte
 * arrays and a custom formatter array beside the writer and resolver.
 */
using Utf8Json;
using Utf8Json.Internal;

namespace Utf8Json.Resolvers.Internal{
    internal delegate T AnonymousJsonDeserializeFunc<T>(object[] customFormatters, ref JsonReader reader, global::Utf8Json.IJsonFormatterResolver resolver);
    internal delegate void AnonymousJsonSerializeAction<T>(byte[][] stringByteKeysField, object[] customFormatters, ref JsonWriter writer, T value, global::Utf8Json.IJsonFormatterResolver resolver);
}
