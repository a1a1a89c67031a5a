using CnControls;
using Facebook.Unity;
using Newtonsoft.Json;
using Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Scripting;
using Warship.Rest.Contracts.Responses.Settings;

namespace DrataVia
{
    public class App : BaseBehaviour
    {
        #region serialized fields
        [SerializeField]
        UIRoot uiRoot;

        [SerializeField]
        TextAsset localization;

        [SerializeField]
        AppSettings androidSettings;

        AppSettings appSettings;

        IUIManager<UIEnums> _uiManager;
        #endregion

        #region View Data
        public const int SHIPYARD_TUTOR_SHIP_ID = 24;

        public static ViewData ViewData => Instance.viewData;
        #endregion

        ViewData viewData;

        HttpAdv httpAdv;

        Backend backend;

        P2PNet net;
        Match _match;

        RateGameHandler rateGameHandler;

        SocialPopupHandler socialPopupHandler;

        ShipCamera shipCamera;

        MenuCamera menuCamera;

        ObservingCamera observeCamera;

        SectorsView sectorsView;

        Purchaser purchaser;

        IAds ads;

        Analytics analytics;

        AppMetricaAnalyticsService appMetricaAnalyticsService;

        public static UIRoot UI => Instance.uiRoot;
        public static HttpAdv Http => Instance.httpAdv;
        public static Backend Backend => Instance.backend;
        public static P2PNet Net => Instance.net;
        public static Match Match => Instance._match;
        public static ShipCamera ShipCamera => Instance.shipCamera;
        public static MenuCamera MenuCamera => Instance.menuCamera;
        public static ObservingCamera ObserveCamera => Instance.observeCamera;
        public static SectorsView SectorsView => Instance.sectorsView;
        public static Purchaser Purchaser => Instance.purchaser;
        public static IAds Ads => Instance.ads;
        public static Analytics Analytics => Instance.analytics;
        public static AppMetricaAnalyticsService AppMetricaAnalyticsService => Instance.appMetricaAnalyticsService;

        Transform temp;
        public static Transform Temp => Instance.temp;


        MapMenu mapMenu;
        MapBattle mapBattle;


        public static MapMenu MapMenu => Instance.mapMenu;
        public static MapBattle MapBattle => Instance.mapBattle;

        public static UIBuyController BuyController => Instance.buyController;

        UIBuyController buyController;

        public event EventHandler MapMenuLoaded;

        AppVersion version;

        public static AppVersion Version => Instance.version;

        public static int LayerWater { get; private set; }
        public static int LayerGround { get; private set; }
        public static int LayerPerimeter { get; private set; }
        public static int LayerIgnoreRaycast { get; private set; }

        public static AppSettings AppSettings => Instance.appSettings;

        public static IUIManager<UIEnums> UIManager => Instance._uiManager;
        public static string BackendServer
        {
            get => currentBackendServer;
            set => currentBackendServer = value;
        }
        public static string PhotonServer
        {
            get => currentPhotonServer;
            set => currentPhotonServer = value;
        }

        public static bool SkipStartWnd => AppSettings.skipStartWnd;
        public static bool BattleLog => AppSettings.battleLog;
        public static bool GoBattle
        {
            get => AppSettings.goBattle;
            set => AppSettings.goBattle = value;
        }
        public static bool UseRoomProps => AppSettings.useRoomProps;
        public static RoomProps RoomProps => AppSettings.roomProps;


        IBackEvent _backEvent;
        public static IBackEvent BackEvent => Instance._backEvent;

        ITickable _tickable;
        public static ITickable Tickable => Instance._tickable;

        INetworkRateController _networkRateController;
        public static INetworkRateController NetworkController => Instance._networkRateController;

        IGameLoop _gameLoop;

        IAudioManager _audioManager;
        public static IAudioManager AudioManager => Instance._audioManager;

        public static IGameLoop GameLoop => Instance._gameLoop;

        EventsManager _eventsManager;
        public static EventsManager EventsManager => Instance._eventsManager;

        IPlayersHolder _playersHolder;
        public static IPlayersHolder PlayersHolder => Instance._playersHolder;

        EdgeViewHolder _edgeViewHolder;
        public static EdgeViewHolder EdgeViewHolder => Instance._edgeViewHolder;

        public static string DeviceID => Instance.GetDeviceId();

        IBattleInputCommon _battleInput;


        public static IBattleInputCommon BattleInput => Instance._battleInput;


        BattleFinalizer _battleFinilizer;
        public static BattleFinalizer BattleFinalizer => Instance._battleFinilizer;

        ITutorialHandler _tutorialHandler;
        public static ITutorialHandler TutorialHandler => Instance._tutorialHandler;
        

        ITutorialProgress _tutorialProgress;

        public static ITutorialProgress TutorialProgress => Instance._tutorialProgress;

        public AudioMixer mixer;

        private bool _useTutorial;
        public static AudioMixer Mixer => Instance.mixer;

        private static App instance;

        public static bool purchaserInitSuccess;

        private bool serversListReceived;

        private bool ActivatedGC;

        public static App Instance
        {
            get
            {
                if (instance == null)
                {
                    Init();
                }

                return instance;
            }
        }

        #region Ctors

        private void Awake()
        {
            if (instance == null)
            {
                Init();
            }
            
        }

        static void Init()
        {
            instance = Boot.Transform.GetComponent<App>();

            if (instance == null)
            {
                throw new Exception("App Component Not Found In Boot");
            }


            instance._backEvent = new BackEvent(Bootstrapper.Coroutine);
            instance._backEvent.Initialize();
            instance._backEvent.NotHandled += instance.OnBackNotHandled;


            instance._tickable = new Tickable(Bootstrapper.Coroutine);
            instance._tickable.Initialize();
            instance._tickable.Start();


            instance._networkRateController = new NetworkRateController(instance._tickable);

            instance._audioManager = new AudioManager(Bootstrapper.Coroutine);
            instance._playersHolder = new PlayersHolder();


            instance._gameLoop = instance.gameObject.AddComponent<GameLoop>();
            instance._gameLoop.Run();

            instance._eventsManager = new EventsManager();

            instance._battleInput = new BattleInputCommon(instance._eventsManager);

            instance._uiManager = new UIManager();


            SetCurrentGraphicsLevel();

            UI.Init(instance.InitImpl);
        }
        #endregion

        private const string ShipDeathAnimName = "Anim_Ship_Death_2";

        public static AnimShipDeath SpawnAnimShipDeath()
        {
            return Boot.Spawn<AnimShipDeath>(ShipDeathAnimName);
        }

        public static string currentBackendServer = "";

        public static string currentPhotonServer = "";

        public static MapEdgeView SpawnMapEdgeView()
        {
            return Boot.Spawn<MapEdgeView>();
        }

        public static Vector2 CamRot
        {
            get
            {
                var sens = 0.05f + 0.35f * Mathf.Clamp01(Settings.Inst.Sensitivity.Float);
                return new Vector2(CnInputManager.GetAxis("CamX") * sens, CnInputManager.GetAxis("CamY") * sens);
            }
        }
        
        public static int GraphicsLevel => Settings.Inst.GraphicsLevel.Int;
        public static void SetGraphicsLevel (int level)
        {
            Settings.Inst.GraphicsLevel.SetInt(level);

            QualitySettings.SetQualityLevel(level);
        }
        static void SetCurrentGraphicsLevel ()
        {
            SetGraphicsLevel(GraphicsLevel);
        }

        
        public static void GotoMenu(bool showSplash = true)
        {
            Debug.Log($"<b>GO TO MENU, showSplash = {showSplash}</b>");

            if (showSplash)
            {
                UI.Splash.SetLoadingProgress(0.1f);   
                UI.ShowSplashLoading(false);
            }
            

            Net.Disconnect();
            
            LoadMapMenu(  () => {


                UI.Splash.SetLoadingProgress(0.5f);

                UI.ShowSplashLoadingComplete(false);

                Boot.WaitFrames(1, () => 
                {

                    MenuCamera.Deinit();
                    Boot.PlaceCam(MenuCamera.CamSlot.transform);
                    MenuCamera.Init(MapMenu.CamSlot.position);

                    MapMenu.ViewShip(Backend.CurrentShipIndex);

                    //Проверка наличия активного туториала и нового правила
                    if (TutorialHandler.IsActive && UI.IsNewLevel() )
                    {
                        Debug.Log($"<b>Pausing tutorial dones!</b>");
                        TutorialHandler.Paused = true;

                        EventHandler tmpHandler = null;
                        tmpHandler = (a, b) =>
                        {
                            Debug.Log($"<b>!Resuming tutorial dones!</b>");
                            
                            //Убрать паузу после нажтия на кнопку или закрытия окна
                            TutorialHandler.Paused = false;
                            UI.NewLevel.Closed -= tmpHandler;
                        };

                        //Подписаться на эвент закрытия окна
                        UI.NewLevel.Closed += tmpHandler;

                    }

                    UI.ShowMainMenu();
                    UI.TryShowNewLevel();

                    UI.MessageContoller.endCallback = () => { UI.ShowStartingScreens(); };
                    UI.MessageContoller.Init();

                    if (GoBattle)
                    {
                        GoBattle = false;
                        Boot.WaitTime(Boot.WndNum * 0.5f, BattleRandom);
                    }

                    Instance.MapMenuLoaded.SafeRaise(Instance, EventArgs.Empty);

                } );

            }, true);
        }

        string currentBack = "";

        public static void BattleRandom()
        {
            if (PhotonNetwork.connectedAndReady)
            {
                Match.JoinRandom();
            }
            else
            {
                UI.ShowMainMenu();
                Net.Disconnect();
            }
        }

        public static bool IsMapMenu => Instance.mapMenu != null;
        public static bool IsMapBattle => Instance.mapBattle != null;

        public static void LoadMapMenu(Action callback, bool async = false)
        {
            Boot.ReturnCam();

            Instance.LoadMapMenuImpl("Map_Bay_001", () =>
            {
                AudioManager.SetCurrentSoundVolume();
                AudioManager.SetCurrentMusicVolume();
                callback?.Invoke();
                
            }, async);
        }

        public static void LoadMapBattle(Action callback = null, bool _async = false)
        {
            Boot.ReturnCam();
            MenuCamera.Deinit();
            var mapName = AppSettings.useRoomProps ? AppSettings.mapBattle.ToString() : Match.MapName;

            if (string.IsNullOrEmpty(mapName))
            {
                throw new Exception("Invalid Option");
            }
            
            var t = Time.time;
            Debug.LogError(mapName + " NAME");
            Instance.LoadMapBattleImpl(mapName, () =>
            {
               
                    
                    Debug.LogError("MAP  " + mapName + "  LOADED IN " + (Time.time - t) + " seconds");
                    App.AudioManager.SetCurrentSoundVolume();
                    App.AudioManager.SetCurrentMusicVolume();
                    Boot.PlaceCam(App.MapBattle.CamSlot);
                    callback?.Invoke();
               
            }, _async);
        }

        private void LoadMapMenuImpl(string name, Action callback, bool async = false)
        {
            mapMenu = null;
            mapBattle = null;

            Boot.LoadMap(name, () =>
            {
                mapMenu = Boot.Map as MapMenu;
                if (mapMenu == null)
                {
                    throw new Exception($"Menu Map Not Found In \"{name}\"");
                }

                callback();
                ActivatedGC = true;
                Backend.usedShipIndex.Clear();

            }, async);
        }

        private void LoadMapBattleImpl(string name, Action callback, bool _async = false)
        {
            mapMenu = null;
            mapBattle = null;


            Boot.LoadMap(name, () =>
            {
                mapBattle = Boot.Map as MapBattle;
                if (mapBattle == null)
                {
                    throw new Exception($"Battle Map Not Found In \"{name}\"");
                }

                ActivatedGC = true;
                callback();

            }, _async);
        }

        private void LateUpdate()
        {
            if (ActivatedGC)
            {
                ActivatedGC = false;
                Resources.UnloadUnusedAssets();
                GC.Collect();
            }
        }


        public static void GoToBattle(int mode) 
        {
            Match.SetMode(mode, mode);
            UI.ShowWaitTutor();

            PhotonNetwork.UseRpcMonoBehaviourCache = true;
            PhotonNetwork.networkingPeer.DisconnectTimeout = 25000;
            PhotonNetwork.networkingPeer.QuickResendAttempts = 3;
            PhotonNetwork.networkingPeer.SentCountAllowance = 10;
            PhotonNetwork.BackgroundTimeout = 60 * 60f;

            EventHandler tmp = null;
            tmp = (a, b) =>
            {
                Net.ConnectToMaster -= tmp;
                BattleRandom();
            };

            Net.ConnectToMaster += tmp;

            Net.InitializeConnection(errorCause => 
            {
                Net.ConnectToMaster -= tmp;
                GotoMenu(false);

                if (!TutorialHandler.IsActive)
                {
                    UI.DialogWindow.ShowQuestion(Boot.Localization.Get("reconnect_popup_text"),
                                  () => GoToBattle(mode), null);
                }
            });
        }

        bool endAction = false;


        
        bool IsEndAction()
        {
            return endAction;
        }
        int failCount = 0;


        bool backOk = false;
        void OnBackNotHandled(object sender, EventArgs e)
        {
            if (UI && UI.DialogWindow && Boot.Localization)
            {
                UI.DialogWindow.ShowQuestion(Boot.Localization.Get("quit_from_game"), delegate {
#if !UNITY_EDITOR
                    using (var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    using (var curr = unity.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        curr.Call<bool>("moveTaskToBack", true);
                        curr.Call("finish");
                    }
#endif
                    Application.Quit();
                }, null);
            }
        }

        void OnApplicationQuit()
        {
            GC.Collect();
        }

        bool isInited = false;


        void InitImpl()
        {
            if (isInited)
            {
                return;
            }

            version = AppVersion.FromString(Application.version);


            appSettings = androidSettings;


            LayerWater = LayerMask.NameToLayer("Water");
            LayerGround = LayerMask.NameToLayer("Ground");
            LayerPerimeter = LayerMask.NameToLayer("IslandPerimeter");
            LayerIgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");


            GameObject go = new GameObject("Temp");
            go.transform.SetParent(this.transform);
            temp = go.transform;

            httpAdv = Boot.Create<HttpAdv>();

            backend = new Backend(_tickable, Bootstrapper.Coroutine);

            net = Boot.Create<P2PNet>();
            _match = new Match();

            _edgeViewHolder = new EdgeViewHolder(_match, _playersHolder);

            rateGameHandler = new RateGameHandler(this, Bootstrapper.Coroutine);
            socialPopupHandler = new SocialPopupHandler(this);


            shipCamera = Boot.Create<ShipCamera>();
            menuCamera = Boot.Create<MenuCamera>();
            observeCamera = Boot.Create<ObservingCamera>();
            sectorsView = Boot.Create<SectorsView>();

            purchaser = Boot.Create<Purchaser>();
            ads = Boot.Create<UnityAds>();

            _tutorialProgress = new TutorialProgress();
            _battleFinilizer = new BattleFinalizer(_eventsManager, _match);
            _tutorialHandler = new TutorialHandler();

            buyController = Boot.Create<UIBuyController>();

            Boot.PreSpawn<PhotonObj>("MatchEvent");
            Boot.PreSpawn<PhotonObj>("Player");
            Boot.PreSpawn<PhotonObj>("Ship");
            Boot.PreSpawn<WeaponSector>();
            Boot.PreSpawn<SupportWeaponSector>();
            Boot.PreSpawn<SupportGun>();
            Boot.PreSpawn<GunSquad>();
            Boot.PreSpawn<Ball>();

            Boot.PreSpawn<SectorView>();

            Boot.PreSpawn<AnimShipDeath>(ShipDeathAnimName);

            Boot.PreSpawn<MapEdgeView>();

            Boot.PreSpawn<UIKillIndicator>();

            analytics = Boot.Create<Analytics>();
            analytics.Init();
            analytics.Add(Boot.Create<UnityAnalytics>().Init());
            analytics.Add(Boot.Create<AppsFlyerAnalyticsService>().Init());

            appMetricaAnalyticsService = Boot.Create<AppMetricaAnalyticsService>();
            analytics.Add(appMetricaAnalyticsService.Init());


            Debug.LogFormat("Backend {0}", BackendServer);
            Debug.LogFormat("Photon {0}", PhotonServer); ;
            Boot.Localization.Load(localization.text);

            StartCoroutine(GetVersion());

            isInited = true;

            UI.Splash.SetLoadingProgress(0.1f);


            PreloadMenu();
        }

        private void PreloadMenu()
        {
            viewData = Boot.Create<ViewData>();

            Boot.PreSpawn<UIFeedback>();

            Boot.PreSpawn<UIPlayerHeader>();
            Boot.PreSpawn<UIMainMenu>();
            Boot.PreSpawn<NewUIShipYard>();
            Boot.PreSpawn<UIWorkshopShop>();
            Boot.PreSpawn<UIShipStats>();
            Boot.PreSpawn<UIChooseShip>();
            Boot.PreSpawn<UIWorkshop>();
            Boot.PreSpawn<UIMoney>();
            Boot.PreSpawn<UIMoneyMain>();
            Boot.PreSpawn<UIDailyPanel>();
            Boot.PreSpawn<UIMoneyExchangePopup>();

            Boot.PreSpawn<UIRatings>();
            Boot.PreSpawn<UISettingsMenu>();
            Boot.PreSpawn<UIShipYardStats>();

            Boot.PreSpawn<UIOffer>();
            Boot.PreSpawn<UICorsairOffer>();

            Boot.PreSpawn<UIReward>();

            Boot.PreSpawn<UIPopUpBuyShipSuccess>();


            UI.Splash.SetLoadingProgress(0.2f);

            UI.LoadBattle();
            UI.LoadMenu();

            UI.Splash.SetLoadingProgress(0.25f);
        }

        IEnumerator GetVersion()
        {
            string myIp = "";
            bool isIPv6 = false;
            try
            {
                var addressList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
                var myAddress = addressList[addressList.Length - 1];
                myIp = myAddress.ToString();
                isIPv6 = myAddress.AddressFamily == AddressFamily.InterNetworkV6;
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }

            Debug.LogFormat($"{name} GetVersion: my IP = {myIp}, is it v6 = {isIPv6}");

            var evt = "starting_GetVersion";
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("IP", myIp);
            data.Add("isIPv6", isIPv6);
            Analytics?.DebugEvent(evt, data);
            Analytics?.ForceSend();

            var servers = appSettings.servers
                .FirstOrDefault(x => x.serverType == Bootstrapper.Instance.serverType)?.serversParams;

            if (servers == null || servers.Count == 0)
            {
                Debug.LogError($"No servers for type {Bootstrapper.Instance.serverType}");
                yield break;
            }

            while (!backOk)
            {
                foreach (var srv in servers)
                {
                    yield return null;

                    endAction = false;

                    Http.SendGet(srv.backend + "current", success =>
                    {
                        BackendServer = srv.backend;
                        backOk = true;
                        endAction = true;
                        OnServerVersionComplete(success);
                    },
                    error =>
                    {
                        endAction = true;
                        Debug.LogErrorFormat("App: OnServerVersionFailed() : {0}", error);
                        failCount++;

                        var failEvt = "starting_OnServerVersionFailed";
                        Dictionary<string, object> failData = new Dictionary<string, object>();
                        failData.Add("error", error);
                        failData.Add("failCount", failCount);
                        failData.Add("failServer", srv.backend);
                        Analytics?.DebugEvent(failEvt, failData);
                        Analytics?.ForceSend();
                    });

                    yield return new WaitUntil(IsEndAction);

                    if (backOk)
                    {
                        yield break;
                    }
                }
            }
        }

        public string GetDeviceId()
        {
            var clazz = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var activity = clazz.GetStatic<AndroidJavaObject>("currentActivity");
            var contentResolver = activity.Call<AndroidJavaObject>("getContentResolver");
            var secureClazz = new AndroidJavaClass("android.provider.Settings$Secure");
            var androidId = secureClazz.CallStatic<string>("getString", contentResolver, "android_id");

            return androidId;
        }

        void OnServerVersionComplete(string strVersion)
        {
            failCount = 0;
            int rev;
            Int32.TryParse(strVersion, out rev);

            var evt = "starting_OnServerVersionComplete";
            Analytics?.DebugEvent(evt);
            Analytics?.ForceSend();

            if (rev > version.revnum)
            {
                evt = "starting_OnServerVersionComplete_DifferentVersion";
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("server_version", rev);
                data.Add("client_version", version.revnum);
                Analytics?.DebugEvent(evt, data);
                Analytics?.ForceSend();
                Debug.LogWarningFormat("App: OnServerVersionComplete(): Old App Version {0}: expected {1}", version.revnum, rev);
                UI.ShowNewVersion();
            }
            else
            {

                backend.Initialized += OnBackendInitialized;
                backend.Initialize();
            }
        }

        public static event EventHandler PurchaserInitSuccess;
        private void OnBackendInitialized(object sender, EventArgs e)
        {
            backend.Initialized -= OnBackendInitialized;
            RefreshPhotonServers();
            EventsManager.Subscribe(EventLogic.InMenu, RefreshPhotonServers);

            var evt = "starting_OnBackendInitialized";
            Analytics?.DebugEvent(evt);
            Analytics?.ForceSend();
            StartCoroutine(Purchaser.Init(() => 
            {
                Debug.LogError("PurchaserInitOK");
                purchaserInitSuccess = true;
                PurchaserInitSuccess.SafeRaise(this, EventArgs.Empty);
            }, 
            () => { Debug.LogError("PurchaserInitFail");},
            ProceedInit
            ));
            
        }
        #region PhotonServerAdaptation
        private void RefreshPhotonServers(object sender, EventArgsGeneric<object[]> e)
        {
            RefreshPhotonServers();
        }

        public void RefreshPhotonServers()
        {
            if (Bootstrapper.Instance.photonServerFromBack)
            {
                StartCoroutine(RefreshPhotonServersRoutine());
            }
        }

        IEnumerator RefreshPhotonServersRoutine()
        {
            serversListReceived = false;
            Dictionary<string, Ping> serversPings = new Dictionary<string, Ping>();
            var isFail = false;
            Action<string> onSetup = s =>
            {
                Debug.LogError("SUCCESS " + s);
                var deserializeObject = JsonConvert.DeserializeObject<SettingsResponse>(s);
                Debug.LogError(version.revnum);
                deserializeObject.Servers.TryGetValue(version.revnum,out var gameServers);
                if (gameServers == null)
                {
                    Debug.LogError("CANNOT RECEIVE SERVER LIST FOR THIS APP VERSION");
                    deserializeObject.Servers.TryGetValue(1, out gameServers);
                    if (gameServers == null)
                    {
                        isFail = true;
                        return;
                    }
                    Debug.LogError("DEFAULT SERVERS");
                }
                foreach (var serverName in gameServers)
                {
                    try
                    {
                        Debug.LogError(serverName + " ping it");
                        var addresses = Dns.GetHostAddresses(serverName);
                        serversPings.Add(serverName, new Ping(addresses.First().ToString()));
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(serverName + " " + e);
                        var evt = "CANNOT RESOLVE SERVER " + serverName;
                        Analytics?.DebugEvent(evt);
                        Analytics?.ForceSend();
                    }
                }

                serversListReceived = true;
                isFail = false;
            };
            Action<string> onError = f =>
            {
                Debug.LogError("FAILED TO RECEIVE GAME SERVERS");
                isFail = true;
            };
            Http.SendGet(BackendServer +"Api/new/settings",onSetup,onError);
            while (!serversListReceived)
            {
                if (isFail)
                {
                    Debug.LogError("DONT RECEIVED GAME SERVERS");
                    yield break;
                }
                yield return new WaitForSeconds(1);
            }
            yield return new WaitForSeconds(1);
            foreach (KeyValuePair<string, Ping> pair in serversPings)
            {
                Debug.LogError("SERVERS" + pair.Key + " " + pair.Value.time);
            }
            var successfulPing = serversPings.Where(x => x.Value.time > 0);
            if (successfulPing.Count() < serversPings.Count)
            {
                foreach (var item in serversPings.Where(x => x.Value.time <= 0))
                {
                    var evt = "CANNOT PING " + item.Key;
                    Analytics?.DebugEvent(evt);
                    Analytics?.ForceSend();
                }
            }
            if (successfulPing.Count() <= 0)
            {
                var message = "CANNOT PING ANY SERVER ->Go to Random for this version";
                Debug.LogError(message);
                Analytics?.DebugEvent(message);
                Analytics?.ForceSend();
                var rand = UnityEngine.Random.Range(0, serversPings.Count);
                var selectedServer = serversPings.ElementAt(rand);
                Debug.LogError("go to " + selectedServer.Key);
                Bootstrapper.Instance.SetupPhotonSettings(Bootstrapper.Instance.serverType, selectedServer.Key);
                yield break;
            }

            var minPing = successfulPing.Min(x => x.Value.time);
            var bestServer = "";
            foreach (var server in serversPings)
            {
                if (server.Value.time == minPing)
                {
                    bestServer = server.Key; 
                }
            }
            Bootstrapper.Instance.SetupPhotonSettings(Bootstrapper.Instance.serverType, bestServer);

            Debug.LogError("Best Servers Found! beta = " + bestServer + " with ping " + minPing);


        }
        #endregion
        private void ProceedInit()
        {
            FinishInit();
        }


        void FinishInit()
        {
            var evt = "starting_FinishInit";
            Analytics?.DebugEvent(evt);
            Analytics?.ForceSend();

            UI.LateLoadBattle();
            UI.LateLoadMenu();

            net.Init(() => 
            {              
            });

            var startTutorial = backend.IsNewUser;

            if (startTutorial || TutorialProgress.CurrentStep != TutorialEnums.Undefined)
            {
                if (TutorialProgress.CurrentStep != TutorialEnums.Finished)
                {
                    _tutorialHandler.Initialize();

                    if (startTutorial && TutorialProgress.CurrentStep == TutorialEnums.Undefined)
                    {
                        TutorialProgress.CurrentStep = TutorialEnums.step_1;
                    }

                    if (TutorialProgress.CurrentStep != TutorialEnums.step_1)
                    {
                        // A step whose segment restarts after a relaunch gives the segment's first step.
                        TutorialProgress.CurrentStep = _tutorialHandler.GetSegmentStartingStep((TutorialEnums)PlayerPrefs.GetInt("TutorialSavedStep", 1));
                    }

                    Debug.Log($"App FinishInit: Starting tutorial on step = {TutorialProgress.CurrentStep}");

                    _tutorialHandler.Start((int)TutorialProgress.CurrentStep);

                    Debug.LogFormat("App FinishInit: First run StartBattle = {0} , <b>" + (_tutorialHandler.StartBattle ? "<color=red>Run Battle!</color>" : "<color=green>Run MainMenu</color>") + "</b>",
                        _tutorialHandler.StartBattle);

                    if (_tutorialHandler.StartBattle)
                    {
                        UI.Splash.SetLoadingComplete();
                        GoToBattle(2);
                    }
                    else GotoMenu(false);

                    return;
                }                
            }
           
            GotoMenu(false);
        }

        public static void OpenStoreAppPage()
        {
            Application.OpenURL("market://details?id=" + Application.identifier);
        }
    }
}
