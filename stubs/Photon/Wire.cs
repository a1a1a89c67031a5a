// Stands in for the Photon server's and client's wire (in process): what an event, RPC or property may carry
// (the types Photon serializes) is copied for each receiver, as the bytes on a wire would be; anything else is refused.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

namespace InProcessPhoton
{
    internal static class Wire
    {
        private static readonly HashSet<Type> Plain = new HashSet<Type>
        {
            typeof(byte), typeof(bool), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(string),
            typeof(Vector2), typeof(Vector3), typeof(Quaternion)
        };

        /// <summary>A copy of a value Photon can send, or false and what it can't send.</summary>
        internal static bool TryCopy(object value, out object copy, out string error)
        {
            try
            {
                copy = Copy(value);
                error = null;
                return true;
            }
            catch (ArgumentException e)
            {
                copy = null;
                error = e.Message;
                return false;
            }
        }

        /// <summary>A copy of a value Photon can send; ArgumentException for one it can't.</summary>
        internal static object Copy(object value)
        {
            if (value == null) return null;
            var type = value.GetType();
            if (Plain.Contains(type) || value is PhotonPlayer) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i)), i);
                return copy;
            }
            if (value is Hashtable table)
            {
                var copy = new Hashtable(table.Count);
                foreach (var pair in table) copy[Copy(pair.Key)] = Copy(pair.Value);
                return copy;
            }
            if (value is IDictionary dictionary && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary) copy[Copy(entry.Key)] = Copy(entry.Value);
                return copy;
            }
            throw new ArgumentException($"Photon can't serialize a value of type {type.FullName} ({value}).");
        }

        /// <summary>The same copy, for values that were checked already.</summary>
        internal static object CopyTrusted(object value) => Copy(value);

        /// <summary>True if content is a Hashtable holding every key/value of the filter (a null filter holds always).</summary>
        internal static bool Holds(object content, Hashtable filter)
        {
            if (filter == null || filter.Count == 0) return true;
            return content is Hashtable table && filter.All(f => table.ContainsKey(f.Key) && Equals(table[f.Key], f.Value));
        }
    }

    /// <summary>The events PUN itself raises (codes 200 and up) and their content.</summary>
    internal static class PunEvent
    {
        internal const byte Rpc = 200;
        internal const byte SendSerialize = 201;
        internal const byte Instantiation = 202;
        internal const byte Destroy = 204;

        // Instantiation content keys
        internal const byte KeyPrefab = 0, KeyPosition = 1, KeyRotation = 2, KeyGroup = 3, KeyData = 4, KeyViewId = 5, KeyTime = 6;
        // Rpc content keys (viewID, method, parameters, time)
        internal const byte KeyMethod = 1, KeyParameters = 2;

        internal static Hashtable Instantiate(string prefab, Vector3 position, Quaternion rotation, byte group, object[] data, int viewId, int time) =>
            new Hashtable
            {
                { KeyPrefab, prefab }, { KeyPosition, position }, { KeyRotation, rotation }, { KeyGroup, group },
                { KeyData, data }, { KeyViewId, viewId }, { KeyTime, time }
            };

        internal static Hashtable ViewFilter(int viewId) => new Hashtable { { KeyViewId, viewId } };

        internal static Hashtable DestroyView(int viewId) => new Hashtable { { (byte)0, viewId } };

        internal static Hashtable CallRpc(int viewId, string method, object[] parameters, int time) =>
            new Hashtable { { (byte)0, viewId }, { KeyMethod, method }, { KeyParameters, parameters }, { (byte)3, time } };

        internal static Hashtable Serialize(int viewId, object[] values, int time) =>
            new Hashtable { { (byte)0, viewId }, { (byte)1, values }, { (byte)2, time } };

        internal static int Int(Hashtable content, byte key) => content[key] is int i ? i : 0;
    }
}
