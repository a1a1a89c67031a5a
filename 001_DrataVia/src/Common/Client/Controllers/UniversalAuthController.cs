using System;
using Common.Client.Data;
using Common.Client.Serializers;
using UnityEngine;
using Warship.Models.IO;

namespace Common.Client.Controllers
{
    /// <summary>
    /// Signs in through the game's own server: a guest keeps the refresh token the server gave it and signs in
    /// with it next time; a device id or a Google token signs in as their account.
    /// </summary>
    public class UniversalAuthController : IAuthController
    {
        private const string RefreshTokenKey = "refresh_token";

        private readonly ApiController _api;

        public event Action OnLogin;
        public event Action<string> OnFail;

        public UniversalAuthController(ApiController api)
        {
            _api = api;
        }

        public string AccessToken => _api.AccessToken;

        public void Login(object request)
        {
            if (request is RefreshTokenRequest refresh && string.IsNullOrEmpty(refresh.refresh_token))
            {
                refresh.refresh_token = PlayerPrefs.GetString(RefreshTokenKey);
            }

            _api.SendPost(_api.Server + "api/auth/login", Json.Serialize(request), json =>
            {
                SetTokens(json);
                OnLogin?.Invoke();
            }, error => OnFail?.Invoke(error));
        }

        public void CheckExist(string token, Action<bool> successCallback, Action<string> failedCallback)
        {
            _api.SendPost(_api.Server + "api/auth/check", Json.Serialize(new GoogleTokenLoginRequest { token = token }),
                json => successCallback(Json.Deserialize<bool>(json)), failedCallback);
        }

        /// <summary>
        /// Links the token to the account of accessToken (replace: to the token's account instead) and loads
        /// the linked account's document.
        /// </summary>
        public void ConnectGuest(string token, bool replace, string accessToken, PlayerData playerData, Action callback)
        {
            var request = new ConnectRequest { access_token = accessToken, extern_token = token, replace = replace };
            _api.SendPost(_api.Server + "api/auth/connect", Json.Serialize(request), json =>
            {
                playerData.Load(SetTokens(json).player.ToString());
                callback?.Invoke();
            }, error => OnFail?.Invoke(error));
        }

        private AuthResponse SetTokens(string json)
        {
            var response = Json.Deserialize<AuthResponse>(json);
            _api.AccessToken = response.tokens.access_token;
            PlayerPrefs.SetString(RefreshTokenKey, response.tokens.refresh_token);
            return response;
        }
    }
}
