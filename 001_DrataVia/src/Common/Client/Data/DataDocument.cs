using Common.Client.Serializers;
using System;
using Newtonsoft.Json.Linq;

namespace Common.Client.Data
{
    /// <summary>
    /// A JSON document read and written by slash paths: "ships/3/hull" is the member hull of the
    /// member 3 of ships. A segment names a member whatever its case, as the JSON reader binds
    /// members: a reward's kind "Plank" is the document's "plank".
    /// </summary>
    public abstract class DataDocument
    {
        protected JObject Document = new JObject();

        /// <summary>
        /// Takes the whole document from its JSON text.
        /// </summary>
        public virtual void Load(string json)
        {
            Document = JObject.Parse(json);
        }

        public override string ToString()
        {
            return Document.ToString(Newtonsoft.Json.Formatting.None);
        }

        public T Read<T>(string path)
        {
            JToken token = Document;
            foreach (var segment in path.Split('/'))
            {
                token = token is JArray array && int.TryParse(segment, out var index)
                    ? (index >= 0 && index < array.Count ? array[index] : null)
                    : (token as JObject)?.GetValue(segment, StringComparison.OrdinalIgnoreCase);
                if (token == null)
                {
                    return default(T);
                }
            }

            return token.Type == JTokenType.Null ? default(T) : token.ToObject<T>(Json.Serializer);
        }

        /// <summary>
        /// Writes the value at the path, making the objects on the way; null removes it.
        /// </summary>
        protected void Write(string path, object value)
        {
            var segments = path.Split('/');
            JToken parent = Document;
            for (var i = 0; i < segments.Length - 1; i++)
            {
                var child = parent is JArray array ? array[int.Parse(segments[i])] : parent[Member(parent, segments[i])];
                if (child == null || child.Type == JTokenType.Null)
                {
                    if (value == null)
                    {
                        return;
                    }
                    child = new JObject();
                    parent[segments[i]] = child;
                }
                parent = child;
            }

            var last = Member(parent, segments[segments.Length - 1]);
            if (value == null)
            {
                (parent as JObject)?.Remove(last);
                return;
            }

            var token = JToken.FromObject(value, Json.Serializer);
            if (parent is JArray list)
            {
                list[int.Parse(last)] = token;
            }
            else
            {
                parent[last] = token;
            }
        }

        /// <summary>
        /// The name of the object's member that the segment names, as the document spells it; the segment when none.
        /// </summary>
        private static string Member(JToken parent, string segment)
        {
            return (parent as JObject)?.Property(segment, StringComparison.OrdinalIgnoreCase)?.Name ?? segment;
        }
    }
}
