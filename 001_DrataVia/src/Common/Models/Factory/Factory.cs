using System;
using System.Collections.Generic;

namespace Common.Models.Factory
{
    /// <summary>
    /// Maps type names to classes and creates instances by reflection. Each name is registered
    /// once, and Build reads the name from a dictionary's "type" entry, or uses "default" when the
    /// data is null or has none, then passes the data to that class's constructor.
    /// </summary>
    public class Factory<TBase>
        where TBase: class
    {
        /// <summary>
        /// Add throws on a duplicate name, so each name can be registered only once.
        /// </summary>
        protected Dictionary<string, Type> registeredTypes;

        public Factory()
        {
            registeredTypes = new Dictionary<string, Type>();
        }

        /// <summary>
        /// T only constrains the call; the class stored is instance, which the compiler does not
        /// check against T.
        /// </summary>
        public void Register<T>(string type, Type instance)
            where T: TBase
        {
            registeredTypes.Add(type, instance);
        }
        
        public void Register<T>(string type)
            where T: TBase
        {
            registeredTypes.Add(type, typeof(T));
        }

        public TBase Make(string type, object data)
        {
            // The class needs a public constructor that accepts the data; an unknown name throws
            // KeyNotFoundException, and an instance that is not a TBase comes back as null.
            return Activator.CreateInstance(registeredTypes[type], data) as TBase;
        }

        /// <summary>
        /// The registered class of that name, made with its parameterless constructor.
        /// </summary>
        public TBase Make(string type)
        {
            return Activator.CreateInstance(registeredTypes[type]) as TBase;
        }

        public TBase Build(object data)
        {
            if (data == null)
            {
                // Null data builds the "default" class with a dictionary holding only its type, so
                // a "default" entry must be registered.
                return Make("default", new Dictionary<string, object>
                {
                    ["type"] = "default"
                });
            }
            
            // The name is read from the "type" entry of dictionary data, falling back to "default".
            var dict = data as IDictionary<string, object>;
            object typeValue = null;
            // Data of { "type": "and" } picks "and"; a non-string type value or non-dictionary
            // data picks "default".
            var type = dict != null && dict.TryGetValue("type", out typeValue) && typeValue is string name ? name : "default";
            return Make(type, data);
        }
    }
}
