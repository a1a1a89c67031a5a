// Stands in for the game's REST server: an HTTP server on 127.0.0.1 that signs players in, serves the static
// data it ships (static_data.json), keeps each player's account (in memory, or in a folder's accounts.json from one
// start to the next) and runs their actions with the game's own rules (Common.Models, Warship.Models) on its copy.
// Its receipt check answers unpaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Common.Client.Data;
using Common.Client.Serializers;
using Common.Models.Price;
using Common.Models.Reward;
using Common.Models.Top;
using InProcessPhoton;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Warship.DataAccess.Contracts.Exchange;
using Warship.Models.Builders;
using Warship.Models.Data;
using Warship.Models.Data.Awards;
using Warship.Models.IO;
using Warship.Models.Messages;
using Warship.Models.Tops;
using Warship.Rest.Contracts.Requests.Commands;
using Warship.Rest.Contracts.Responses.CommunityPopups;
using Warship.Rest.Contracts.Responses.Exchanges;
using Warship.Rest.Contracts.Responses.Shipyards;
using Warship.Runtime.Entity;
using Warship.Runtime.IO;

namespace GameServer
{
    /// <summary>
    /// The game's server on http://127.0.0.1:{Port}/. The port is the one given, else DRATAVIA_SERVER_PORT,
    /// else a free one. Given a folder, its accounts.json keeps the accounts: read at Start, written after each request.
    /// </summary>
    public class GameServer : IDisposable
    {
        public const string PortVariable = "DRATAVIA_SERVER_PORT";

        private static readonly JsonSerializerSettings TypedJson = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects };

        private readonly HttpListener _listener = new HttpListener();
        private readonly CommonData _static = new CommonData();
        private readonly string _staticJson;
        private readonly ShipyardResponse _shipyard;
        private readonly List<Account> _accounts = new List<Account>();
        /// <summary>The battle tokens given out, each to the player whose battle's result it later brings.</summary>
        private readonly Dictionary<string, Account> _battles = new Dictionary<string, Account>();
        /// <summary>What each battle token's player sails with: its last ship's ammo, consumables and buffs.</summary>
        private readonly Dictionary<string, BattleInput> _sailed = new Dictionary<string, BattleInput>();
        private readonly System.Random _random = new System.Random();

        public GameServer(int port = 0, string folder = null)
        {
            Folder = folder;
            Port = port > 0 ? port : int.TryParse(Environment.GetEnvironmentVariable(PortVariable), out var set) ? set : FreePort();
            _staticJson = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "static_data.json"));
            _static.Load(_staticJson);
            _shipyard = JsonConvert.DeserializeObject<List<ShipyardResponse>>(JObject.Parse(_staticJson)["shipyards"].ToString(), TypedJson)[0];
            _listener.Prefixes.Add(Url);
        }

        public int Port { get; }

        /// <summary>Where the accounts file is kept; null: the accounts live in memory only.</summary>
        public string Folder { get; }

        private string AccountsFile => Path.Combine(Folder, "accounts.json");

        public string Url => $"http://127.0.0.1:{Port}/";

        public GameServer Start()
        {
            if (Folder != null && File.Exists(AccountsFile))
            {
                foreach (var saved in JArray.Parse(File.ReadAllText(AccountsFile)))
                {
                    var account = new Account(new PlayerData(_static), null);
                    JsonConvert.PopulateObject(saved.ToString(), account);
                    _accounts.Add(account);
                }
            }

            _listener.Start();
            Task.Run(Serve);
            return this;
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>
        /// The player the battle's server knows by the battle token, sailing the ship: the game's actor with the ammo,
        /// consumables and buffs of the server's copy of the player (BattleEntityBuilder.MakeBattleInput). A ship sailed
        /// again in the same battle (MultiSpawn) spends from what the battle has left, as the client's actors do.
        /// </summary>
        public IBattleActor MakeBattleActor(string battleToken, int shipId)
        {
            lock (_accounts)
            {
                var account = _battles[battleToken];
                var input = BattleEntityBuilder.MakeBattleInput(account.Player, account.Player.Player, shipId);
                if (_sailed.TryGetValue(battleToken, out var sailed)) (input.Ammo, input.Consumables, input.Buffs) = (sailed.Ammo, sailed.Consumables, sailed.Buffs);
                _sailed[battleToken] = input;
                return new BattleActor(this, account, new ActorEntity(input.Ship, input.Ammo, input.Consumables, input.Buffs));
            }
        }

        /// <summary>
        /// A player's result, once the battle is over for the player: the server's copy takes what the battle spent and
        /// counted (BattleAwards.ApplyResult, as the client's BattleController.Finish does on its own copy), and the result
        /// is stored in the document, where the player's "apply_result" action finds it.
        /// </summary>
        internal void StoreBattleResult(Account account, BattleResult battle)
        {
            lock (_accounts)
            {
                BattleAwards.ApplyResult(account.Player, battle);
                var result = new BattleStoreResult { Ship = battle.Ship, Mode = battle.Mode, Stats = battle.Statistics, FinishTime = account.Player.Now };
                account.Player.Transaction<List<BattleStoreResult>>("battleResults", results => (results ?? new List<BattleStoreResult>()).Append(result).ToList());
                Save();
            }
        }

        /// <summary>
        /// What the battle's server reads of the player it knows by the battle token, on the server's copy of the
        /// player's document.
        /// </summary>
        public T ReadBattlePlayer<T>(string battleToken, Func<PlayerData, T> read)
        {
            lock (_accounts)
            {
                return read(_battles[battleToken].Player);
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                int status;
                string answer;
                try
                {
                    var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    var token = context.Request.Headers["Authorization"]?.Replace("Bearer ", "");
                    lock (_accounts)
                    {
                        (status, answer) = Answer(context.Request.HttpMethod, context.Request.Url.AbsolutePath.Trim('/'), body, token);
                        Save();
                    }
                }
                catch (Exception e)
                {
                    (status, answer) = (400, e.Message);
                }

                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private void Save()
        {
            if (Folder == null) return;
            Directory.CreateDirectory(Folder);
            File.WriteAllText(AccountsFile, JsonConvert.SerializeObject(_accounts));
        }

        private (int, string) Answer(string method, string path, string body, string token)
        {
            var server = _static.Read<Settings>("server");
            AwardTops();
            switch (path)
            {
                case "current":
                    return (200, server.Current.ToString());
                case "Api/new/settings":
                    return Ok(_static.Read<JToken>("settings"));
                case "Api/new/shipyards":
                    return Ok(JObject.Parse(_staticJson)["shipyards"]);
                case "Api/new/spare_part_prices":
                    return Ok(_static.Read<JToken>("spare_part_prices"));
                case "api/static":
                    return (200, _staticJson);
                case "api/servers":
                    return Ok(_static.Read<JToken>("servers"));
                case "api/status":
                    return Ok(new StatusResponse { Maintenance = server.Maintenance, MaintenanceTime = server.MaintenanceTime, CurrentTime = DateTime.UtcNow });
                case "api/auth/login":
                    return Ok(SignIn(JObject.Parse(body)));
                case "api/auth/check":
                    var google = Json.Deserialize<GoogleTokenLoginRequest>(body);
                    return Ok(_accounts.Any(account => account.ExternTokens.Contains(google.token)));
                case "api/auth/connect":
                    return Connect(Json.Deserialize<ConnectRequest>(body));
            }

            var player = _accounts.FirstOrDefault(account => token != null && account.AccessToken == token);
            if (player == null)
            {
                return (401, "Unknown access token");
            }

            var queue = path.Split('/');
            if (queue.Length > 2 && queue[0] == "api" && queue[1] == "Queue")
            {
                return Ok(player.Queue.Answer(_shipyard, _static, queue.Skip(2).ToArray()));
            }

            if (path.StartsWith("api/player/new/join_community/"))
            {
                return Ok(new { awardApplied = JoinCommunity(player.Player, int.Parse(queue.Last())) });
            }

            if (path.StartsWith("api/tops/"))
            {
                return Ok(Top(queue.Last()));
            }

            switch (path)
            {
                case "api/player":
                    return (200, player.Player.ToString());
                case "api/player/action":
                    return Ok(ActionHandlers.Run(player.Player, Json.Deserialize<ActionRequest>(body)));
                case "api/player/exchange":
                    return Ok(new ExchangeRequestResponse { ExchangeApplied = Exchange(player.Player, Json.Deserialize<ExchangeRequest>(body)) });
                case "api/player/command":
                    return Purchase(Json.Deserialize<CommandRequest>(body));
                case "api/player/adv":
                    return Ok(new { advDailyViews = _static.Read<FreeGoldRewardData>("awards/freeGold").Counters.PerDay.GetValue(player.Player) });
                case "api/auth/service_tokens":
                    var battle = Guid.NewGuid().ToString("N");
                    _battles[battle] = player;
                    return Ok(new ServiceTokenResponse { battle_token = battle, profile_token = player.Id, can_battle = server.CanBattle });
            }

            return (404, "No such address: " + path);
        }

        private static (int, string) Ok(object answer)
        {
            return (200, Json.Serialize(answer));
        }

        /// <summary>
        /// A device id (with a Google token or "notoken") or a guest's refresh token names the account; one
        /// that names none makes a new player.
        /// </summary>
        private AuthResponse SignIn(JObject request)
        {
            var deviceId = (string)request["aId"];
            var google = (string)request["token"];
            var refresh = (string)request["refresh_token"];
            var account = _accounts.FirstOrDefault(known =>
                google != null ? known.ExternTokens.Contains(google) || (deviceId != null && known.DeviceId == deviceId) : known.RefreshToken == refresh);
            if (account == null)
            {
                account = NewAccount(deviceId);
            }

            if (google != null && google != "notoken" && !account.ExternTokens.Contains(google))
            {
                account.ExternTokens.Add(google);
            }

            return Session(account);
        }

        private (int, string) Connect(ConnectRequest request)
        {
            var guest = _accounts.FirstOrDefault(account => account.AccessToken == request.access_token);
            if (guest == null)
            {
                return (401, "Unknown access token");
            }

            var linked = _accounts.FirstOrDefault(account => account.ExternTokens.Contains(request.extern_token));
            if (linked != null && request.replace)
            {
                return Ok(Session(linked));
            }

            if (linked == null)
            {
                guest.ExternTokens.Add(request.extern_token);
            }

            return Ok(Session(guest));
        }

        private Account NewAccount(string deviceId)
        {
            var player = new PlayerData(_static);
            player.Load(_static.Read<JObject>("player").ToString());
            var id = Guid.NewGuid().ToString("N");
            player.Update("id", id);
            player.Update("name", "Captain " + (_accounts.Count + 1));
            player.Update("randoms", new Dictionary<string, int> { [Warship.Models.Random.RootRandom] = _random.Next() });
            player.Update("statistics/initializeTime", DateTime.UtcNow);
            var account = new Account(player, deviceId);
            _accounts.Add(account);
            return account;
        }

        private static AuthResponse Session(Account account)
        {
            account.AccessToken = Guid.NewGuid().ToString("N");
            return new AuthResponse
            {
                player = JObject.Parse(account.Player.ToString()),
                tokens = new TokenResponse { access_token = account.AccessToken, expires_in = 3600, refresh_token = account.RefreshToken, refresh_expires_in = 2592000 }
            };
        }

        /// <summary>
        /// Buys Value of the target with the source at the exchange's price, found between its tiers by the
        /// client's rule (GetSourceValue); false when the source is short or the value beyond the top tier.
        /// </summary>
        private bool Exchange(PlayerData player, ExchangeRequest request)
        {
            var exchange = _static.Read<List<ExchangeResponse>>("exchanges").Single(known => known.Id == request.ExchangeId);
            if (exchange.SourcePrice != request.Source || exchange.TargetPrice != request.Target)
            {
                return false;
            }

            if (exchange.Prices.Last().Value < request.Value)
            {
                return false;
            }

            var price = new MoneyPrice { Kind = request.Source.ToString().ToLower(), Value = DrataVia.ExchangeResponseExtension.GetSourceValue(exchange, request.Value) };
            if (!price.Pay(player).Success)
            {
                return false;
            }

            return new MoneyReward { Kind = request.Target.ToString().ToLower(), Value = request.Value }.Award(player).Success;
        }

        /// <summary>
        /// The store's receipt check, a billing service's: no receipt is paid here, so no product is given.
        /// </summary>
        private (int, string) Purchase(CommandRequest request)
        {
            return (402, "Receipt not paid: " + (string)request.parameters[0]);
        }

        /// <summary>
        /// The popup's award goes to a player who has seen fewer popups than its limit.
        /// </summary>
        private bool JoinCommunity(PlayerData player, int popupId)
        {
            var popup = _static.Read<List<PopupResponse>>("popups").Single(known => known.Id == popupId);
            var views = player.Read<int>("joinCommunity");
            if (views >= popup.ViewsLimit)
            {
                return false;
            }

            player.Update("joinCommunity", views + 1);
            return new MoneyReward { Kind = popup.Award.TypeResponse.ToString().ToLower(), Value = popup.Award.Value }.Award(player).Success;
        }

        /// <summary>
        /// A top's period that has ended is awarded: of its players (those whose entry ends with it), ranked by their
        /// score of that period, each of the first Awarded places at MinScore or more is sent a message of their place;
        /// the top's rule then starts their next period.
        /// </summary>
        private void AwardTops()
        {
            foreach (var (name, data) in _static.Read<TopsData>("tops"))
            {
                var ended = _accounts.Select(account => (account.Player, State: account.Player.Read<CachedValue>(data.Path)))
                    .Where(entry => entry.State != null && entry.State.EndTime < DateTime.UtcNow).ToList();
                foreach (var period in ended.GroupBy(entry => entry.State.EndTime))
                {
                    var ranked = period.Select(entry => (entry.Player, Score: entry.Player.Read<int>(data.Cache) - entry.State.Value))
                        .Where(entry => entry.Score >= data.MinScore).OrderByDescending(entry => entry.Score).Take(data.Awarded).ToList();
                    for (var place = 0; place < ranked.Count; place++)
                    {
                        var award = new DrataVia.TopAwardMessageView { Top = name, Prize = place };
                        ranked[place].Player.Change<List<Message>>("messages", messages => (messages ?? new List<Message>()).Append(award).ToList());
                    }
                }

                ended.ForEach(entry => data.GetValue(entry.Player));
            }
        }

        /// <summary>
        /// The top's players that its condition lets in, with their score of the current period.
        /// </summary>
        private TopState Top(string name)
        {
            var data = _static.Read<TopData>("tops/" + name);
            var top = new TopState { Name = name, EndTime = TopData.NextEnd(data.FirstEnd, data.Period), MinScore = data.MinScore };
            foreach (var account in _accounts.Where(account => data.Condition == null || data.Condition.Check(account.Player)))
            {
                top.Players[account.Id] = new PlayerTopState { PlayerId = account.Id, Name = account.Player.Player.Name, Score = data.GetValue(account.Player) };
            }

            return top;
        }
    }
}
