// Stands in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi), a sign-in service: no Play account is here, so sign-in (Social.localUser.Authenticate) fails on a later frame and the game takes its device-id path.
using UnityEngine;

namespace GooglePlayGames
{
    /// <summary>The Play Games platform. It signs nobody in: the local user (Social.localUser) is never authenticated.</summary>
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform _instance;

        private PlayGamesPlatform(BasicApi.PlayGamesClientConfiguration configuration) { }

        public static bool DebugLogEnabled { get; set; }

        /// <summary>The platform, made with the configuration last given (a default one if none was).</summary>
        public static PlayGamesPlatform Instance => _instance ?? (_instance = new PlayGamesPlatform(BasicApi.PlayGamesClientConfiguration.DefaultConfiguration));

        /// <summary>For tests: whether Activate was called.</summary>
        public static bool Activated { get; private set; }

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
            _instance = new PlayGamesPlatform(configuration);
            if (DebugLogEnabled) Debug.Log("PlayGamesPlatform: instance initialized");
        }

        /// <summary>Makes the platform the social one. Its sign-in is Social.localUser's, which fails.</summary>
        public static PlayGamesPlatform Activate()
        {
            Activated = true;
            if (DebugLogEnabled) Debug.Log("PlayGamesPlatform: activated");
            return Instance;
        }

        public bool IsAuthenticated() => Social.localUser.authenticated;

        /// <summary>Signs the user out of Play Games: nobody is signed in here, so nothing changes.</summary>
        public void SignOut() { if (DebugLogEnabled) Debug.Log("PlayGamesPlatform: signed out"); }

        /// <summary>The signed-in user's id token: null, as nobody is signed in here.</summary>
        public string GetIdToken() => null;
    }

    /// <summary>A Play Games player as the service describes one.</summary>
    public class PlayGamesUserProfile
    {
        public PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            userName = displayName;
            id = playerId;
        }

        public string userName { get; }
        public string id { get; }
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>What the game asks of the sign-in: the player's e-mail, an id token.</summary>
    public class PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        private PlayGamesClientConfiguration(bool requestEmail, bool requestIdToken) { }

        public class Builder
        {
            private bool _email;
            private bool _idToken;

            public Builder RequestEmail()
            {
                _email = true;
                return this;
            }

            public Builder RequestIdToken()
            {
                _idToken = true;
                return this;
            }

            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration(_email, _idToken);
        }
    }
}
