/*
 * The constructor makes one ApiController and hands it to the auth controller, CommonData,
 * PlayerData and TopsController. Initialize and ReInitialize both go through Run, which queues
 * commands on a new ProcSequenceCommands. When those commands are done, ReadStaticData copies the
 * handbooks out of CommonData and LoadPlayer fetches the player's document; only then is the
 * caller's event raised. Until that fetch succeeds PlayerData is null, so the player properties
 * and actions throw NullReferenceException before it. Separately, each CheckMaintance event of the
 * tickable asks the server for its status.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Client;
using Common.Client.Controllers;
using Common.Client.Data;
using Common.Client.Serializers;
using Common.Models.Results;
using Common.Models.Reward;
using GooglePlayGames;
using Newtonsoft.Json;
using UnityEngine;
using Warship.DataAccess.Contracts.Exchange;
using Warship.Models.Actions;
using Warship.Models.Builders;
using Warship.Models.Data;
using Warship.Models.Data.Awards;
using Warship.Models.Data.Bot;
using Warship.Models.Data.Chest;
using Warship.Models.Data.Effects;
using Warship.Models.Data.Levels;
using Warship.Models.Data.Market;
using Warship.Models.Data.Ship;
using Warship.Models.Data.Skins;
using Warship.Models.Dummy;
using Warship.Models.IO;
using Warship.Models.State.ShipState;
using Warship.Models.Tops;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;
using Warship.Rest.Contracts.Requests.Commands;
using Warship.Rest.Contracts.Responses.CommunityPopups;
using Warship.Rest.Contracts.Responses.Exchanges;
using Warship.Runtime.Data;
using Warship.Runtime.Data.Map;

namespace DrataVia
{
    /// <summary>
    /// The game's client of its REST server: signs the player in, loads the static data and the player's
    /// document, sends the actions of the RootActions tree, and keeps the static data's handbooks.
    /// </summary>
    public class Backend
    {
        /// <summary>
        /// A PlayerPrefs key whose string is a JSON list of ship ids; this class only reads it,
        /// through FavoritedShipsList.
        /// </summary>
        private const string FavoredShipsList = "FavoredShipsList";

        private readonly ICoroutine _coroutine;
        private readonly IAuthController _auth;
        /// <summary>
        /// Null until the first Run. Initialize treats any non-null value as a sign-in already
        /// started, even one still running, and each Run replaces it.
        /// </summary>
        private ProcSequenceCommands _sequence;

        /// <summary>
        /// The one ApiController shared by the auth controller, CommonData, PlayerData and
        /// TopsController. Its Server stays empty until Initialize sets it, and CheckMaintenance
        /// waits for that.
        /// </summary>
        public readonly ApiController _api;

        /// <summary>
        /// Set before Initialize to sign in again while a sign-in has already run.
        /// </summary>
        public bool force;

        public readonly List<int> usedShipIndex = new List<int>();

        public event EventHandler Initialized;
        public event EventHandler ReInitialized;
        /// <summary>
        /// Raised with the current morale whenever PlayerData reports an update whose path starts
        /// with "morale", such as "morale/value".
        /// </summary>
        public event Action<int> OnMoraleChanged;

        public Backend(ITickable tickable, ICoroutine coroutine) : this(tickable, coroutine, App.Http)
        {
        }

        /// <summary>
        /// _api is made first because every object after it takes it, and CommonData comes before
        /// _playerData, which takes it as well.
        /// </summary>
        public Backend(ITickable tickable, ICoroutine coroutine, IHttpConnection http)
        {
            _coroutine = coroutine;
            _api = new ApiController(http);
            _auth = new UniversalAuthController(_api);
            CommonData = new CommonData(_api);
            _playerData = new PlayerData(CommonData, _api, _auth);
            // This handler stays on the same PlayerData object for the whole life of Backend,
            // since LoadPlayer loads into that object rather than replacing it.
            _playerData.OnUpdate += path =>
            {
                if (path.StartsWith("morale"))
                {
                    OnMoraleChanged?.Invoke(PlayerMorale);
                }
            };
            TopsController = new TopsController(_api);
            tickable.CheckMaintance += CheckMaintenance;
        }

        public CommonData CommonData { get; }
        private readonly PlayerData _playerData;
        /// <summary>
        /// Set only when a player fetch succeeds and never cleared, so after the first load a
        /// failed reload leaves the earlier document in place.
        /// </summary>
        private bool _playerLoaded;

        /// <summary>
        /// The player's document; null until it is loaded, as the screens that wake before it check.
        /// </summary>
        public PlayerData PlayerData => _playerLoaded ? _playerData : null;
        /// <summary>
        /// Needs a loaded player: while PlayerData is null this throws NullReferenceException, and
        /// so do BuyShip, ChangeCurrentShipID and the other action calls.
        /// </summary>
        public RootActions Actions => PlayerData.Actions.Root;
        public TopsController TopsController { get; }
        public SsesionData SessionData { get; } = new SsesionData();

        #region Static data
        public List<WarshipData> Ships { get; private set; }
        /// <summary>
        /// Read from CommonData on every access, unlike the handbooks that ReadStaticData keeps in
        /// properties.
        /// </summary>
        public StateShip StateShipData => CommonData.Read<StateShip>("ship_state");
        public LevelsData Levels { get; private set; }
        public List<WarshipBattleModeData> Modes { get; private set; }
        public MoneyReward KillReward { get; private set; }
        public AwardsData Awards { get; private set; }
        /// <summary>
        /// Throws NullReferenceException until ReadStaticData has filled Awards; Consumables below
        /// depends on Resources in the same way.
        /// </summary>
        public DailyGiftData DailyGifts => Awards.Daily;
        public Chests Chests { get; private set; }
        public Shop Orders { get; private set; }
        public Shop Shipyard { get; private set; }
        public PurchaseShop Purchases { get; private set; }
        public EffectsData EffectsData { get; private set; }
        public Skins SkinsData { get; private set; }
        public TopsData TopsData { get; private set; }
        public List<ExchangeResponse> ExchangesData { get; private set; }
        public List<PopupResponse> SocialPopupsData { get; private set; }
        public WarshipResources Resources { get; private set; }
        public List<ConsumableResource> Consumables => Resources.Consumables;
        public CannonballTypes CannonballTypes { get; private set; }
        public Dictionary<int, MapData> Maps { get; private set; }
        public List<BotData> Bots { get; private set; }
        #endregion

        #region Player
        public bool IsNewUser => Battles == 0;
        public int CurrentShip => PlayerData.Player.CurrentShip;
        public int CurrentShipIndex => PlayerData.Player.CurrentShip;
        /// <summary>
        /// Needs both the static data (Levels) and the player's document.
        /// </summary>
        public int PlayerLevel => LevelsData.GetLevel(PlayerData.Player.Experience, Levels);
        public string PlayerName => PlayerData.Player.Name;
        public int Battles => PlayerData.Player.Statistics.Battles;
        /// <summary>
        /// If Read gives null for "morale", the ?. skips GetValue and ?? makes the result 0.
        /// </summary>
        public int PlayerMorale => PlayerData.Read<Common.Models.CommonResources.RecoveryResourceValue>("morale")?.GetValue(PlayerData) ?? 0;
        public bool IsPremium => PlayerData.Player.Premium.IsActive(PlayerData);

        /// <summary>
        /// Parsed from PlayerPrefs on every access with JsonConvert's default settings, not
        /// Json.Settings. With no key it is a new empty list, and changes to the returned
        /// collection are never stored.
        /// </summary>
        public ICollection<int> FavoritedShipsList => PlayerPrefs.HasKey(FavoredShipsList)
            ? JsonConvert.DeserializeObject<List<int>>(PlayerPrefs.GetString(FavoredShipsList))
            : new List<int>();
        #endregion

        /// <summary>
        /// Signs in, loads the static data and then the player's document; Initialized tells it is done. A
        /// second call does nothing unless force is set.
        /// </summary>
        public void Initialize()
        {
            // Because _sequence is set as soon as Run starts, a second call during a sign-in that
            // is still running is ignored as well.
            if (_sequence != null && !force)
            {
                return;
            }

            // Cleared at once, so that setting force once allows exactly one more run.
            force = false;
            // Set before any command runs, so each run starts from App.BackendServer.
            _api.Server = App.BackendServer;
            // The three commands are queued in this order; when the last one is done, Run reads
            // the handbooks and loads the player.
            Run(Initialized, new FindBestServerCommand(_api, _coroutine), new AuthUserCommand(_playerData, _auth),
                new LoadStaticDataCommand(CommonData));
        }

        /// <summary>
        /// Links the Google account to this player, then loads the document again; ReInitialized tells it is done.
        /// </summary>
        public void ReInitialize()
        {
            // Checks neither _sequence nor force, and it uses PlayerData, so it must follow
            // Initialized. _auth fills both of AddAccountCommand's controller parameters, and
            // through Run the handbooks are read again before the player is reloaded.
            Run(ReInitialized, new AddAccountCommand(PlayerData, _auth, _auth));
        }

        public void SignOut()
        {
            PlayGamesPlatform.Instance.SignOut();
        }

        /// <summary>
        /// Each call makes a new sequence, so the handler added to an earlier sequence stays on
        /// that earlier object.
        /// </summary>
        private void Run(EventHandler done, params ICommand[] commands)
        {
            _sequence = new ProcSequenceCommands();
            foreach (var command in commands)
            {
                _sequence.AddCommand(command);
            }

            _sequence.AllCommandsDone += (sender, e) =>
            {
                // The handbooks are read first, so that both they and the player are ready when
                // the event is raised. If the player fetch fails, LoadPlayer only logs and the
                // event is never raised.
                ReadStaticData();
                LoadPlayer(() => done.SafeRaise(this, EventArgs.Empty));
            };
            _sequence.StartExecute();
        }

        /// <summary>
        /// Takes the handbooks out of the static data.
        /// </summary>
        public void ReadStaticData()
        {
            Ships = CommonData.Read<List<WarshipData>>("ships");
            Levels = CommonData.Read<LevelsData>("levels");
            // The top level is taken as the number of entries; for example, 30 entries make Max
            // 30.
            Levels.Max = Levels.Count;
            Modes = CommonData.Read<List<WarshipBattleModeData>>("modes");
            KillReward = CommonData.Read<MoneyReward>("kill_reward");
            Awards = CommonData.Read<AwardsData>("awards");
            Chests = CommonData.Read<Chests>("chests");
            Orders = CommonData.Read<Shop>("orders");
            Shipyard = CommonData.Read<Shop>("shipyard");
            Purchases = CommonData.Read<PurchaseShop>("purchases");
            EffectsData = CommonData.Read<EffectsData>("effects");
            SkinsData = CommonData.Read<Skins>("skins");
            TopsData = CommonData.Read<TopsData>("tops");
            ExchangesData = CommonData.Read<List<ExchangeResponse>>("exchanges");
            SocialPopupsData = CommonData.Read<List<PopupResponse>>("popups");
            Resources = CommonData.Read<WarshipResources>("resources");
            CannonballTypes = CommonData.Read<CannonballTypes>("cannonballs");
            Maps = CommonData.Read<Dictionary<int, MapData>>("maps");
            Bots = CommonData.Read<List<BotData>>("bots");
        }

        /// <summary>
        /// Fetches the player's document from the server.
        /// </summary>
        public void LoadPlayer(Action callback)
        {
            // Loads into the same _playerData object, marks it loaded, then calls back. This order
            // matters because the callback may read PlayerData, which stays null until
            // _playerLoaded is true.
            _api.SendGet(_api.PlayerUrl, json =>
            {
                _playerData.Load(json);
                _playerLoaded = true;
                callback();
            }, error => Debug.LogError("Backend: player not loaded " + error));
        }

        private void CheckMaintenance(object sender, EventArgs e)
        {
            // No status request is sent before Initialize has set a server address.
            if (string.IsNullOrEmpty(_api.Server))
            {
                return;
            }

            // The URL is joined as plain text, so Server must end with a slash: "X/" gives
            // "X/api/status".
            _api.SendGet(_api.Server + "api/status", json =>
            {
                var status = Json.Deserialize<StatusResponse>(json);
                // A status without maintenance does nothing here, and this method never hides the
                // window.
                if (status.Maintenance)
                {
                    App.UI.MaintenanceWindow.Show(status.MaintenanceTime);
                }
            }, error => Debug.LogError("Backend: status " + error));
        }

        #region Ships
        public bool HasShip(int shipId)
        {
            // Ownership needs an entry whose Battles is not 0. An entry under the id with Battles
            // 0 counts as lacking, the same as no entry at all.
            return PlayerData.Player.Ships.TryGetValue(shipId, out var state) && state.Battles != 0;
        }

        public bool LackShip(int shipId)
        {
            return !HasShip(shipId);
        }

        public string GetShipName(int shipId)
        {
            // Ships is a list indexed by the id, so ids must match list positions; an id outside
            // the list throws ArgumentOutOfRangeException.
            return Ships[shipId].Name;
        }

        /// <summary>
        /// The levels of the ship's hull, sail and wheel together; null for a ship the player lacks.
        /// </summary>
        public int? TotalUpgradeLevels(int shipId)
        {
            var state = PlayerData.Read<StateShip>($"ships/{shipId}");
            // This is lifted int? addition: hull 2, sail 1 and wheel 3 give 6, while a null state
            // makes all three terms null and so the sum null.
            return state?.Hull.Level + state?.Sail.Level + state?.Handweel.Level;
        }

        public bool IsShipFavorited(int shipId)
        {
            return FavoritedShipsList.Contains(shipId);
        }

        public StateShip GetCurrentPlayerShip()
        {
            return PlayerData.Read<StateShip>($"ships/{CurrentShip}");
        }

        public ShipDummy BuildCurrentShip()
        {
            return ShipDummyBuilder.MakeShipDummy(PlayerData, CurrentShip);
        }

        public ShipDummy BuildShipDummy(ShipEntity entity)
        {
            return ShipDummyBuilder.MakeShipDummy(PlayerData, entity);
        }

        /// <summary>
        /// Buys the ship from the shipyard's shop ("ship_{id}_buy"); forShards gives it without a price, for
        /// parts the server has counted.
        /// </summary>
        public static void BuyShip(int shipId, Action<ITransactionResult> callback, bool forShards = false)
        {
            // Static, so it acts on App.Backend and not on this instance; ship 7 gives the item
            // "ship_7_buy" in the "shipyard" shop.
            App.Backend.Actions.Market.BuyItem(App.Backend.PlayerData, "shipyard", $"ship_{shipId}_buy", callback, forShards);
        }

        public static void ChangeCurrentShipID(int shipId, Action<ITransactionResult> callback)
        {
            App.Backend.Actions.ChangeShip(App.Backend.PlayerData, shipId, callback);
        }
        #endregion

        #region Battle
        public double GetMoraleMult(WarshipBattleModeData mode)
        {
            return BattleAwards.GetMoraleMult(PlayerData, mode);
        }

        public ConsumableResource GetConsumable(ConsumeType type)
        {
            // Resource names must equal the enum member's name exactly, since string == is
            // case-sensitive; with no match, List.Find gives null.
            return Consumables.Find(consumable => consumable.Name == type.ToString());
        }

        public int GetBallSpeed(CannonballType type)
        {
            return type.GetBallSpeed();
        }

        public float GetDispersion(CannonballType type)
        {
            // Any type other than Normal, Bomb and Chain, including values with no name in the
            // enum, gets Support's dispersion.
            switch (type)
            {
                case CannonballType.Normal:
                    return (float)CannonballTypes.Normal.Dispersion;
                case CannonballType.Bomb:
                    return (float)CannonballTypes.Bomb.Dispersion;
                case CannonballType.Chain:
                    return (float)CannonballTypes.Chain.Dispersion;
                default:
                    return (float)CannonballTypes.Support.Dispersion;
            }
        }

        public void ApplyBattleResult(Action<ITransactionResult> callback, bool commercialViewed)
        {
            Actions.Battle.ApplyResult(PlayerData, commercialViewed, callback);
        }

        /// <summary>
        /// Asks the server for the tokens of a battle: the battle's and the profile's, or fail when the
        /// player may not battle.
        /// </summary>
        public void GetServiceTokens(Action<string, string> successCallback, Action failedCallback)
        {
            // Sends the access token the ApiController holds at this moment; the field names start
            // lowercase, so the camelCase settings write them unchanged.
            var request = new BattleTokenRequest { access_token = _api.AccessToken };
            _api.SendPost(_api.Server + "api/auth/service_tokens", Json.Serialize(request), json =>
            {
                var tokens = Json.Deserialize<ServiceTokenResponse>(json);
                // Both a refusal and a failed request end in failedCallback, so the caller cannot
                // tell them apart, and the error text is dropped.
                if (tokens.can_battle)
                {
                    successCallback(tokens.battle_token, tokens.profile_token);
                }
                else
                {
                    failedCallback();
                }
            }, error => failedCallback());
        }
        #endregion

        #region Awards, tops, exchange, purchases
        public void RewardForCommercial(Action<ITransactionResult> callback)
        {
            Actions.Awards.Commercial.TakeReward(PlayerData, callback);
        }

        public void RewardFreeGold(Action<ITransactionResult> callback)
        {
            Actions.Awards.FreeGold.TakeReward(PlayerData, callback);
        }

        public TopData GetTopData(string top)
        {
            return TopsData[top];
        }

        /// <summary>
        /// Runs the exchange on the server; once it is applied the player's document is fetched again.
        /// </summary>
        public void MakeExchange(ExchangeRequest request, Action<ExchangeRequestResponse> successCallback, Action<string> failedCallback)
        {
            _api.SendPost(_api.PlayerUrl + "/exchange", Json.Serialize(request), json =>
            {
                var response = Json.Deserialize<ExchangeRequestResponse>(json);
                // When the server does not apply the exchange, the callback still gets the
                // response, without a reload, so callers must check ExchangeApplied. Only a failed
                // request reaches failedCallback, with its error text.
                if (response.ExchangeApplied)
                {
                    LoadPlayer(() => successCallback(response));
                }
                else
                {
                    successCallback(response);
                }
            }, failedCallback);
        }

        /// <summary>
        /// Has the server check the store's receipt and give the product; the player's document is then
        /// fetched again. Both callbacks get the product's id.
        /// </summary>
        public void Purchase(string productId, string receiptToken, Action<string> successCallback, Action<string> failedCallback)
        {
            // The parameters go as productId, then receiptToken. The response body is not read,
            // and success is reported only after the document has been fetched again.
            var request = new CommandRequest { command = "purchase", parameters = new List<object> { productId, receiptToken } };
            _api.SendPost(_api.PlayerUrl + "/command", Json.Serialize(request),
                json => LoadPlayer(() => successCallback(productId)),
                error => failedCallback(productId));
        }
        #endregion
    }
}
