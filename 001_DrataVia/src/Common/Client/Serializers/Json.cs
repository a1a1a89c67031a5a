using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Common.Client.Serializers
{
    /// <summary>
    /// The JSON of the game's server: camelCase names, dictionary keys as they are.
    /// </summary>
    public static class Json
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() }
        };

        public static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }
    }
}
