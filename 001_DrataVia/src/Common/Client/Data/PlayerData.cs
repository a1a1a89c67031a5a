using System;
using System.Collections.Generic;
using System.Linq;
using Common.Client.Controllers;
using Common.Client.Serializers;
using Common.Models.Data;
using Common.Models.Results;
using Warship.Models.Event;
using Warship.Models.IO;
using Warship.Models.State;
using Warship.Models.Tops;

namespace Common.Client.Data
{
    /// <summary>
    /// The player's document: what the prices, rewards, counters and actions read and change. Signed in
    /// through the auth controller, it sends the actions of the RootActions tree to the game's server.
    /// </summary>
    public partial class PlayerData : DataDocument, IPlayerData
    {
        private readonly ApiController _api;
        private readonly IAuthController _auth;
        private Player _player;

        public PlayerData(ICommonData staticData)
        {
            StaticData = staticData;
        }

        public PlayerData(ICommonData staticData, ApiController api, IAuthController auth) : this(staticData)
        {
            _api = api;
            _auth = auth;
        }

        /// <summary>
        /// The path that was written.
        /// </summary>
        public event Action<string> OnUpdate;

        public DateTime Now => DateTime.UtcNow;

        public ICommonData StaticData { get; }

        public IRandom Random { get; } = new Warship.Models.Random();

        public PlayerTops Tops { get; } = new PlayerTops();

        /// <summary>
        /// The document as the game's state classes, made again after a change.
        /// </summary>
        public Player Player => _player ?? (_player = Document.ToObject<Player>(Json.Serializer));

        /// <summary>
        /// Signs in with the credentials in authData; an empty one is this device's guest.
        /// </summary>
        public void SetUser(string authData)
        {
            _auth.Login(new RefreshTokenRequest { refresh_token = authData });
        }

        public void SetUserWithTokenAndAndroidID(string token, string androidId)
        {
            _auth.Login(new GTokenAndAndroidId { token = token, aId = androidId });
        }

        public override void Load(string json)
        {
            base.Load(json);
            InvalidateCacheAll();
        }

        public void InvalidateCacheAll()
        {
            _player = null;
        }

        public ITransactionResult Transaction<T>(string path, Func<T, T> f)
        {
            var value = f(Read<T>(path));
            if (value == null)
            {
                return new TransactionResult(false, $"Transaction refused: {path}");
            }

            return Update(path, value);
        }

        /// <summary>
        /// Writes what f makes of the value at the path, null included.
        /// </summary>
        public ITransactionResult Change<T>(string path, Func<T, T> f)
        {
            return Update(path, f(Read<T>(path)));
        }

        public ITransactionResult Update<T>(string path, T value)
        {
            Write(path, value);
            InvalidateCacheAll();
            OnUpdate?.Invoke(path);
            return new TransactionResult(true, new Dictionary<string, object> { [path] = value });
        }

        /// <summary>
        /// Sends an action of the RootActions tree as an ActionRequest; the callback gets the server's result,
        /// or a failure with the error.
        /// </summary>
        public void RemoteCall(string eventName, DataPath path, Action<TransactionResult> callback, object[] args)
        {
            var request = new ActionRequest { path = path.ToPath().Trim('/'), event_name = eventName, parameters = args.ToList() };
            _api.SendPost(_api.PlayerUrl + "/action", Json.Serialize(request),
                json => callback(Json.Deserialize<TransactionResult>(json)),
                error => callback(new TransactionResult(false, error)));
        }
    }
}
