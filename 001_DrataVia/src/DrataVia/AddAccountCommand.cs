/*
 * Links the current guest account to a Google account. It activates Google Play Games with email
 * and ID-token requests, signs the local user in, and passes the resulting ID token to CheckToken.
 * CheckToken asks the Google auth controller whether that token is already known. If it is,
 * ConnectGuest is called with the other controller's access token and the player data. Analytics
 * events mark each step, and a sign-in failure, a lookup result and a lookup error each finish the
 * command.
 */
using System;
using Common;
using Common.Client.Controllers;
using Common.Client.Data;
using UnityEngine;

namespace DrataVia
{
    public class AddAccountCommand : Command
    {
        /// <summary>
        /// Counts sign-in tries within one run. DoCommand resets it, and SocialAuth sends the
        /// current value before incrementing, so the first event reports 0.
        /// </summary>
        private int loops = 0;

        private readonly PlayerData _playerData;
        private readonly IAuthController _googleAuth;
        /// <summary>
        /// _googleAuth does the lookup and the linking; _lastAuth only supplies the AccessToken
        /// passed to ConnectGuest.
        /// </summary>
        private readonly IAuthController _lastAuth;

        public AddAccountCommand(PlayerData playerData, IAuthController googleAuth,IAuthController lastAuth)
        {
            _playerData = playerData;
            _googleAuth = googleAuth;
            _lastAuth = lastAuth;
        }

        public override void DoCommand()
        {
            Debug.LogFormat("Backend: AUTH ...");
            loops = 0;
            Login();
        }
        /// <summary>
        /// Login makes a single sign-in attempt, and the count of attempts is sent with each try.
        /// </summary>
        private void Login()
        {
            SocialAuth();
        }

        private void SocialAuth()
        {
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
                    .RequestEmail()
                    .RequestIdToken()
                    .Build();
            // Activate makes Play Games the active Social platform, so the Authenticate call below
            // goes through it and the ID token requested in the configuration can be read in the
            // callback.
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.Activate();
            Debug.LogFormat("Backend: Requesting Google Auth...");

            string eventName = "reInitialize_SocialAuth_GoogleLogin";
            App.Analytics.DebugEvent(eventName, new System.Collections.Generic.Dictionary<string, object>() { { "loops", loops } });
            App.Analytics.ForceSend();
            loops++;

            Social.localUser.Authenticate((bool success) =>
            {
                if (!success)
                {
                    Debug.LogErrorFormat("Backend: Google Auth Failed");
                    
                    eventName = "reInitialize_SocialAuth_GoogleLoginFailed";
                    App.Analytics?.DebugEvent(eventName);
                    App.Analytics?.ForceSend();
                    OnDoneCommand();
                } else {
                    
                    if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
                    {
                       eventName = "reInitialize_play_games_accept_IsAuth";
                       App.Analytics?.DebugEvent(eventName);
                       App.Analytics?.ForceSend();

                       string idToken = GooglePlayGames.PlayGamesPlatform.Instance.GetIdToken();
                       CheckToken(idToken);
                    }

                }
            });
        }

        private void CheckToken(string token)
        {
            string eventName = "starting_CheckToken";
            App.Analytics.Event(eventName, new System.Collections.Generic.Dictionary<string, object>());
            App.Analytics.ForceSend();
            
            Debug.Log("ggg " + _googleAuth.GetType());
            // The guest account is linked only when the token is already known. On a false result,
            // or on an error, nothing is linked; the command completes in every case.
            _googleAuth.CheckExist(token, result =>
            {
                if (result)
                {
                    // OnDoneCommand follows directly after this call rather than coming from any
                    // callback of ConnectGuest, so the command does not wait on ConnectGuest.
                    _googleAuth.ConnectGuest(token, false, _lastAuth.AccessToken, _playerData, null);
                }
                OnDoneCommand();
            }, err =>
            {
                Debug.LogError("CheckToken ERROR "+err);
                
                eventName = "reInitialize_AddAccountCommand_CheckToken_Failed";
                App.Analytics.DebugEvent(eventName, "error", err);
                OnDoneCommand();
            });
        }


    }
}
