using System;
using Common.Models.Factory;
using Newtonsoft.Json.Linq;

namespace Common.Client.Serializers
{
    /// <summary>
    /// Reads a T whose "type" field names the class, as registered with the factory; the fields are then
    /// filled in. Writing goes the ordinary way.
    /// </summary>
    public class FactoryConverter<T> : JsonCreationConverter<T>
        where T : class
    {
        private readonly Factory<T> _factory;

        public FactoryConverter(Factory<T> factory)
        {
            _factory = factory;
        }

        public override bool CanWrite => false;

        protected override T Create(Type objectType, JObject jsonObject)
        {
            return _factory.Make((string)jsonObject["type"]);
        }
    }
}
