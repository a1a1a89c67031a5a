/*
 * A Json.NET converter base for any type assignable to T: it loads the JSON object whole, lets a
 * subclass build the concrete instance from its contents, then fills that instance's members from
 * the same JSON.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Common.Client.Serializers
{
    public abstract class JsonCreationConverter<T>: JsonConverter
    {
        protected abstract T Create(Type objectType, JObject jsonObject);

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jsonObject = JObject.Load(reader);

            T target = Create(objectType, jsonObject);
            // Populate reads a fresh reader over the loaded object, so Create only has to
            // construct the right instance and need not copy any values.
            serializer.Populate(jsonObject.CreateReader(), target);
            
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
