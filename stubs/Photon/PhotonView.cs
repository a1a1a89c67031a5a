// Stands in for Photon PUN's client API: PhotonView (the network identity of a GameObject: view id, owner,
// instantiation data, RPCs, observed components), PunRPC, PhotonMessageInfo, PhotonStream, IPunObservable and
// IPunPrefabPool.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>Marks a method PhotonView.RPC may call by name.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

/// <summary>Who sent a network message, when (server time) and to which view.</summary>
public struct PhotonMessageInfo
{
    private readonly int _timeInt;

    public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view)
    {
        sender = player;
        _timeInt = timestamp;
        photonView = view;
    }

    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    /// <summary>Server time of the sending, in seconds (as PhotonNetwork.time).</summary>
    public double timestamp => (uint)_timeInt / 1000.0;

    public override string ToString() => $"[PhotonMessageInfo: Sender='{sender}' Timestamp={timestamp}]";
}

/// <summary>The values an owner's observed components write and the other clients' copies read, in the same order.</summary>
public class PhotonStream
{
    private readonly List<object> _data;
    private int _read;

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        _data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting { get; }
    public int Count => _data.Count;

    public void SendNext(object obj)
    {
        if (!isWriting)
        {
            Debug.LogError("Error: you cannot write/send to a stream that's being read. Check PhotonStream.isWriting.");
            return;
        }
        _data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (isWriting)
        {
            Debug.LogError("Error: you cannot read this stream that you are writing! Check PhotonStream.isWriting.");
            return null;
        }
        if (_read >= _data.Count)
        {
            Debug.LogError($"Error: the stream holds {_data.Count} values, all read already.");
            return null;
        }
        return _data[_read++];
    }

    internal object[] ToArray() => _data.ToArray();
}

/// <summary>A component a PhotonView observes: the owner writes it to the stream, the other copies read it.</summary>
public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

/// <summary>Makes and takes back the GameObjects PhotonNetwork.Instantiate/Destroy ask for (PhotonNetwork.PrefabPool).</summary>
public interface IPunPrefabPool
{
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
    void Destroy(GameObject gameObject);
}

public class PhotonView : MonoBehaviour
{
    private int _viewId;
    private MonoBehaviour[] _rpcCache;

    /// <summary>The network id, unique in the room: the creating actor's number times 1000 plus a count.</summary>
    public int viewID
    {
        get => _viewId;
        set
        {
            if (_viewId == value) return;
            PhotonNetwork.Client.UnregisterView(this);
            _viewId = value;
            if (value > 0)
            {
                if (ownerId == 0) ownerId = value / PhotonNetwork.MAX_VIEW_IDS;
                PhotonNetwork.Client.RegisterView(this);
            }
        }
    }

    /// <summary>The owning actor's number (0: a scene object, run by the master client).</summary>
    public int ownerId;

    /// <summary>The data passed to PhotonNetwork.Instantiate.</summary>
    public object[] instantiationData { get; set; }

    /// <summary>The components whose OnPhotonSerializeView the owner sends to the others (filled at instantiation with
    /// the GameObject's IPunObservable components when left empty).</summary>
    public List<Component> ObservedComponents = new List<Component>();

    /// <summary>The owner, while in the room.</summary>
    public PhotonPlayer owner => PhotonNetwork.Client.FindPlayer(ownerId);

    /// <summary>The local client controls it: it owns it, or it is the master client and the owner is away or gone.</summary>
    public bool isMine =>
        ownerId == PhotonNetwork.player.ID && ownerId > 0
        || PhotonNetwork.isMasterClient && (owner == null || owner.IsInactive);

    public static PhotonView Get(Component component) => component == null ? null : component.GetComponent<PhotonView>();
    public static PhotonView Get(GameObject gameObject) => gameObject == null ? null : gameObject.GetComponent<PhotonView>();
    public static PhotonView Find(int viewId) => PhotonNetwork.Client.FindView(viewId);

    /// <summary>
    /// Calls the [PunRPC] method of this name on the MonoBehaviours of this GameObject for the targets: the local
    /// copy at once for All/AllBuffered (and MasterClient on the master), the other actors through the server.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters) =>
        PhotonNetwork.Client.Rpc(this, methodName, target, parameters ?? new object[0]);

    /// <summary>Forgets the MonoBehaviours kept for RPCs (PhotonNetwork.UseRpcMonoBehaviourCache).</summary>
    public void RefreshRpcMonoBehaviourCache() => _rpcCache = GetComponents<MonoBehaviour>();

    internal MonoBehaviour[] RpcTargets()
    {
        if (!PhotonNetwork.UseRpcMonoBehaviourCache || _rpcCache == null) RefreshRpcMonoBehaviourCache();
        return _rpcCache;
    }

    internal void ExecuteRpc(string methodName, object[] parameters, PhotonMessageInfo info)
    {
        var called = false;
        foreach (var behaviour in RpcTargets())
        {
            if (behaviour == null) continue;
            foreach (var method in RpcMethods(behaviour.GetType()).Where(m => m.Name == methodName))
            {
                var args = Arguments(method, parameters, info);
                if (args == null) continue;
                called = true;
                try { method.Invoke(behaviour, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                break;
            }
        }
        if (!called)
            Debug.LogError($"PhotonView with ID {viewID} has no method \"{methodName}\" marked with the [PunRPC] attribute that takes " +
                           $"({string.Join(", ", parameters.Select(p => p?.GetType().Name ?? "null"))}).");
    }

    private static readonly Dictionary<Type, MethodInfo[]> RpcMethodCache = new Dictionary<Type, MethodInfo[]>();

    private static MethodInfo[] RpcMethods(Type type)
    {
        if (RpcMethodCache.TryGetValue(type, out var found)) return found;
        var methods = new List<MethodInfo>();
        for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            methods.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(m => m.IsDefined(typeof(PunRPC), true)));
        return RpcMethodCache[type] = methods.ToArray();
    }

    /// <summary>The call's arguments if the method takes these parameters (with or without a trailing PhotonMessageInfo).</summary>
    private static object[] Arguments(MethodInfo method, object[] parameters, PhotonMessageInfo info)
    {
        var declared = method.GetParameters();
        var withInfo = declared.Length == parameters.Length + 1 && declared[declared.Length - 1].ParameterType == typeof(PhotonMessageInfo);
        if (declared.Length != parameters.Length && !withInfo) return null;
        for (var i = 0; i < parameters.Length; i++)
        {
            var type = declared[i].ParameterType;
            var value = parameters[i];
            if (value == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null : !type.IsInstanceOfType(value)) return null;
        }
        return withInfo ? parameters.Concat(new object[] { info }).ToArray() : parameters;
    }

    private void OnDestroy() => PhotonNetwork.Client.UnregisterView(this);

    public override string ToString() => $"View {viewID} on {(gameObject != null ? gameObject.name : "null")} " + (isMine ? "(mine)" : $"(owner {ownerId})");
}
