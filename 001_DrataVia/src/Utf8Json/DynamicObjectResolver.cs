/*
 * Delegates for custom serialize and deserialize code; writer and reader pass by ref, so their
 * position changes persist for the caller.
 */
using System.Reflection.Emit;
using Utf8Json.Internal;
using Utf8Json.Resolvers.Internal;
using Utf8Json.Resolvers;

namespace Utf8Json {
    public delegate void JsonSerializeAction<T>(ref JsonWriter writer, T value, IJsonFormatterResolver resolver);
    public delegate T JsonDeserializeFunc<T>(ref JsonReader reader, IJsonFormatterResolver resolver);
}
