/*
 * Signs the player in for the backend. When the auth controller is a UniversalAuthController, it
 * sets an empty user at once. Otherwise it activates Google Play Games and hands PlayerData the
 * device ID together with the ID token, or the text notoken if sign-in fails. The constructor
 * subscribes to the controller's OnLogin and OnFail events. The command finishes only when OnLogin
 * fires, while OnFail restarts backend initialisation with force set. Each handler removes itself
 * when it runs.
 */
using Common;
using Common.Client.Data;
using UnityEngine;
using System;
using Common.Client.Controllers;

namespace DrataVia
{
    public class AuthUserCommand : Command
    {
        /// <summary>
        /// Sent with each Google attempt as analyticsLoops; DoCommand resets it to 0 and SocialAuth
        /// increments it after sending.
        /// </summary>
        private int analyticsLoops = 0;
        /// <summary>
        /// Reset to 0 on a successful sign-in and incremented on each failure.
        /// </summary>
        private int googleFails = 0;
        private readonly PlayerData _playerData;
        private readonly IAuthController _auth;
        public AuthUserCommand(PlayerData playerData, IAuthController auth)
        {
            _playerData = playerData;
            _auth = auth;
            // The handlers are attached before DoCommand starts any sign-in, so a login raised
            // during the attempt reaches this command.
            _auth.OnFail += Auth_OnFail;
            _auth.OnLogin += Auth_OnLogin;
        }

        public override void DoCommand()
        {
            Debug.LogFormat("Backend: AUTH ...");
            analyticsLoops = 0;
            Login();
        }

        private void Login_OnLogin()
        {
            App.UI.Login.OnLogin -= Login_OnLogin;
            App.UI.Login.Disable();
            
            var authData = string.Format("{0}:{1}", App.UI.Login.Login, App.UI.Login.Password);
            if (string.IsNullOrEmpty(authData))
            {
                Debug.LogError("Error Empty authData");
            }
            Debug.LogFormat("Backend: Dev Auth");
            _playerData.SetUser(authData);
        }

        private void Login()
        {
            if (Settings.Inst.IsGoogleAuth.Bool)
            {
                Debug.Log("########### SOCIAL");
                SocialAuth(Login);
            }
            else
            {
                Debug.Log("########### NOSOCIAL");
                SocialAuth(Login);
            }
        }

        private void SocialAuth(Action onFailure = null)
        {
            // With a UniversalAuthController no Google sign-in happens: an empty user is set and
            // the method returns, leaving completion to the OnLogin event.
            if (_auth is UniversalAuthController)
            {
                _playerData.SetUser("");
                string eventName = "starting_UseUniversalAuthController";
                App.Analytics?.Event(eventName);
                return;
            }
            
            string eventName1 = "starting_AuthUserCommand_Google";
            App.Analytics?.Event(eventName1, "analyticsLoops", analyticsLoops.ToString());
            App.Analytics?.ForceSend();
            analyticsLoops++;
            // Select the Google Play Games platform as our social platform implementation
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
                    .RequestEmail()
                    .RequestIdToken()
                    .Build();
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
            // Activate the Google Play Games platform
            GooglePlayGames.PlayGamesPlatform.Activate();
            
            Debug.LogFormat("Backend: Requesting Google Auth...");
            Social.localUser.Authenticate((bool success, string error) =>
            {
                if (success)
                {
                    googleFails = 0;
                    
                    string token = GooglePlayGames.PlayGamesPlatform.Instance.GetIdToken();

                    Debug.LogError("Backend: Google Auth OK");
                    // The command still waits for the auth controller's OnLogin before finishing;
                    // setting the user here does not complete it.
                    _playerData.SetUserWithTokenAndAndroidID(token, App.DeviceID);
                        
                    eventName1 = "play_games_accept";
                    App.Analytics?.Event(eventName1);
                }
                else
                {
                    googleFails++;
                    
                    if (googleFails < 1)
                    {
                        //for google auth
                        onFailure?.Invoke();
                        return;
                    }
                    
                    // On failure PlayerData still receives the device ID, paired with the literal
                    // text notoken.
                    _playerData.SetUserWithTokenAndAndroidID("notoken", App.DeviceID);
                    Debug.LogError("########### Backend: Google Auth Failed : " + error);
                  
                    eventName1 = "starting_AuthUserCommand_GoogleAuthFailed";
                    App.Analytics?.Event(eventName1, "error", error);
                    App.Analytics?.ForceSend();
                }
            });
        }


        void Auth_OnFail(string obj)
        {
            Debug.LogWarning("AAAAAAAAAAAAAAAAAAA  <color=red> LOGIN FAIL </color>" + obj);
            _auth.OnFail -= Auth_OnFail;

            string err = obj;
            // Error texts starting with 401 get a hint prepended, e.g. "401 Unauthorized" is
            // logged as "Maybe wrong password: 401 Unauthorized".
            if (obj.StartsWith("401"))
            {
                err = "Maybe wrong password: " + obj;
            }

            Debug.LogError("Backend: Auth Failed " + err);

            // force is set to true before Initialize is called. OnLogin stays subscribed here, so
            // a later login can still finish this command.
            App.Backend.force = true;
            App.Backend.Initialize();
        }

        private void Auth_OnLogin()
        {
            // Unsubscribing first keeps a repeated OnLogin event from finishing the command a
            // second time.
            _auth.OnLogin -= Auth_OnLogin;
            OnDoneCommand();
        }
    }
}
