// Stands in for Photon PUN's client API: ExitGames.Client.Photon.Hashtable (the property and content table) and
// OperationResponse (the shape of a server reply, handed to OnWebRpcResponse).
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    /// <summary>A dictionary of object keys whose indexer gives null for a key it doesn't hold.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }

        public new object this[object key]
        {
            get => key != null && TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }

        public object Clone() => new Hashtable().Merged(this);

        internal Hashtable Merged(IEnumerable<KeyValuePair<object, object>> other)
        {
            if (other != null)
                foreach (var pair in other) base[pair.Key] = pair.Value;
            return this;
        }

        public override string ToString() => "{" + string.Join(", ", this.Select(p => $"{p.Key}={p.Value}")) + "}";
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public object this[byte parameterCode]
        {
            get => Parameters.TryGetValue(parameterCode, out var value) ? value : null;
            set => Parameters[parameterCode] = value;
        }

        public override string ToString() => $"OperationResponse {OperationCode}: ReturnCode: {ReturnCode} ({DebugMessage}).";
    }
}
