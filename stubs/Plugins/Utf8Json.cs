// Stands in for the parts of Utf8Json the game's Utf8Json fragments lack (JsonSerializer, JsonWriter, JsonReader, IJsonFormatter): serializing is handed on to Newtonsoft.Json.
using System;

namespace Utf8Json
{
    /// <summary>Object to JSON and back, public fields and properties by their names, through Newtonsoft.Json.</summary>
    public static class JsonSerializer
    {
        private static readonly Newtonsoft.Json.JsonSerializerSettings Settings = new Newtonsoft.Json.JsonSerializerSettings();

        public static string ToJsonString<T>(T value) => Newtonsoft.Json.JsonConvert.SerializeObject(value, typeof(T), Settings);

        public static T Deserialize<T>(string json)
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, Settings);
        }
    }

    /// <summary>The mark every formatter bears; IJsonFormatter&lt;T&gt; (the game's) extends it.</summary>
    public interface IJsonFormatter { }

    /// <summary>The writer the game's formatter and delegate signatures name. Nothing in the game writes through one, so it carries nothing.</summary>
    public struct JsonWriter { }

    /// <summary>The reader the game's formatter and delegate signatures name. Nothing in the game reads through one, so it carries nothing.</summary>
    public struct JsonReader { }
}
