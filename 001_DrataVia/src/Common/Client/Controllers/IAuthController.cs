using System;
using Common.Client.Data;

namespace Common.Client.Controllers
{
    /// <summary>
    /// Signs the player in to the game's server and links an outside account (Google) to the guest one.
    /// </summary>
    public interface IAuthController
    {
        event Action OnLogin;
        event Action<string> OnFail;

        string AccessToken { get; }

        /// <summary>
        /// Sends the sign-in body; OnLogin or OnFail tells how it went.
        /// </summary>
        void Login(object request);

        void CheckExist(string token, Action<bool> successCallback, Action<string> failedCallback);

        void ConnectGuest(string token, bool replace, string accessToken, PlayerData playerData, Action callback);
    }
}
