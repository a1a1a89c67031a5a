/*
 * Runs a shipyard screen in which the player queues ship spare parts or wood on a server-side
 * queue and collects finished operations as progress toward ships. On spawn it runs a server
 * migration at most once per app revision, fetches the static shipyard config once, and then syncs
 * the queue. Each server reply (sync, enqueue, dequeue, skip, slot purchase) becomes a
 * QueueResponse that goes to RefreshShipyard, which rebuilds every slot view and then stores the
 * reply as LastResponse. Ship ids map to config Guids through the spare-part entries of the static
 * data, and -1 stands for wood. Most lookups need the static data and at least one queue reply, so
 * they only work once GetStaticAndSync has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Warship.Models;
using UnityEngine;
using UnityEngine.UI;
using Warship.Rest.Contracts.Responses.Shipyards;
using Warship.Rest.Contracts.Responses.Queue;
using Warship.Rest.Contracts.Responses;
using Common.Client.Serializers;
using UnityEngine.Advertisements;
using Random = UnityEngine.Random;
using Warship.Models.Data;
using Newtonsoft.Json;
using TypeNameHandling = Newtonsoft.Json.TypeNameHandling;
using Common.Models.Price;
using Newtonsoft.Json.Linq;
using App = DrataVia.App;
using DrataVia;

/// <summary>
/// Screen component whose serialized fields are scene references for the money bar, the slot
/// prefabs, the three scrolling rows, the buttons and the level-up window.
/// </summary>
public class NewUIShipYard: DrataVia.BaseUICloseable
{
	[SerializeField]
	private Image goldIcon;
	[SerializeField]
	private Image silverIcon;
    [SerializeField]
    private UIMoneyNewShipyard money;
    [SerializeField]
    private NewShipYardSlot slot;
    [SerializeField]
    private ShipInYard allShipsSlot;
    [SerializeField]
	private Button moreProduction;
	[SerializeField]
	private Text moreProductionPrice;
	[SerializeField]
	private Image moreProductionPriceType;
	[SerializeField]
	private Button moreQueue;
	[SerializeField]
	private Text moreQueuePrice;
	[SerializeField]
	private Image moreQueuePriceType;
    [SerializeField]
    private Button toBattle;
    [SerializeField]
    private Button addWoodToQueueSlot;
    [SerializeField]
    private Text woodCount;
    [SerializeField]
    private Text workShopLevel;
    [SerializeField]
    private Text workshopExperience;
    [SerializeField]
    public GameObject parentForProductionSlots;
    [SerializeField]
    public GameObject parentForQueueSlots;
    [SerializeField]
    private GameObject parentForAllShipsSlots;
    [SerializeField]
    private GameObject Info;
    [SerializeField]
    private GameObject topPanel;
    [SerializeField]
    private GameObject contentPanel;
    [SerializeField]
    private Button goToInfo;
    [SerializeField]
    private Button backButton;
    [SerializeField]
    private Button backButtonFromInfo;
    [SerializeField]
	private Image workshopProgressBar;
    [SerializeField]
    private ScrollRect scrollBarPassive;
    [SerializeField]
    private ScrollRect scrollAllShips;
    [SerializeField]
    private ScrollRect scrollBarActive;
    [SerializeField]
    private NewShipyardLvlUp lvlUpWindow;

    /// <summary>
    /// Ship cards in the all-ships row, in the order ShowShips created them. InitAllShips later
    /// reorders their siblings, not this list.
    /// </summary>
    public List<ShipInYard> items = new List<ShipInYard>();

    /// <summary>
    /// Spare-part counts per config Guid. RefreshShipyard replaces the whole dictionary with
    /// resp.Progress, so values from UpdateProgress last only until the next server reply.
    /// </summary>
    private Dictionary<Guid, int> progress = new Dictionary<Guid, int>();

    /// <summary>
    /// Endpoint paths are relative to App.BackendServer. The words configId and operationId inside
    /// them are replaced with a Guid string through string.Replace before sending.
    /// </summary>
    private const string STATIC_DATA_ADDRESS = "Api/new/shipyards";
    private const string SYNC_DATA_ADDRESS = "api/Queue/sync";
    private const string ENQUEUE_DATA_ADDRESS = "api/Queue/configId/enqueue";
    private const string DEQUEUE_DATA_ADDRESS = "api/Queue/operationId/dequeue";
    private const string RENT_ACTIVE_SLOTS_ADDRESS = "api/Queue/rentSlot";
    private const string BUY_PASSIVE_SLOTS_ADDRESS = "api/Queue/buySlot";
    private const string SKIP_BY_GOLD_ADDRESS = "api/Queue/operationId/skipByGold";
    private const string SKIP_BY_ADS_ADDRESS = "api/Queue/operationId/skipByAdv";

    // ответ статического запроса
    public SparePartResponse[] sparePartsFromStatic;
    /// <summary>
    /// The one Woods entry that is not a SparePartResponse. Ship id -1 maps to its Id and
    /// StartPrice.
    /// </summary>
    private WoodResponse woodResponseFromStatic;

    /// <summary>
    /// Static config, set once by GetStaticAndSync. Callers read only its first element, and
    /// RefreshAmounts uses Single, so it must hold exactly one entry.
    /// </summary>
    public List<ShipyardResponse> staticResponse;

    // ответ запроса очереди(синхронизации)
    public QueueResponse LastResponse { get; private set; }

    /// <summary>
    /// Raised after every successful Sync, after the Sync callback has run, and not only on the
    /// first static load.
    /// </summary>
    public event Action StaticSynced;

    /// <summary>
    /// Raised at the end of every RefreshShipyard call that gets a non-null response.
    /// </summary>
    public event Action LastResponseUpdated;

    /// <summary>
    /// The reply currently on screen. It is set at the start of RefreshShipyard, so during a
    /// refresh resp holds the new state and LastResponse still holds the old one.
    /// </summary>
    private QueueResponse resp;

    private bool passiveQueueFull;

    private bool activeQueueFull;

    /// <summary>
    /// Set once the static GET has been parsed. Afterwards GetStaticAndSync only syncs.
    /// </summary>
    private bool staticWasObtained;

    /// <summary>
    /// Level taken from the last RefreshAmounts call. Because RefreshAmounts runs before
    /// InitAllShips and InstantiateQueueSlots, both of them see the new level.
    /// </summary>
    private int currentWorkShopLevel;

    /// <summary>
    /// Last level seen by SetWorkshopTitleInfo. It starts at 0, so the first refresh always counts
    /// as a level change and triggers another Sync.
    /// </summary>
    private int currentLevel;

    /// <summary>
    /// Marks the current reply as a purchase of shipId and runs RefreshShipyard on it again. That
    /// refresh takes the ShipPurchased branch, which calls BuyShip and reports analytics.
    /// </summary>
    public void CallbackForPurchased(int shipId, bool shipPurchased, int _progress)
    {
        resp.ShipId = shipId;
        resp.ShipPurchased = shipPurchased;

        Debug.LogError("BUYED SHIP FOR REAL");

        RefreshShipyard(resp);

    }

    /// <summary>
    /// Inserts the value, or overwrites it when the Guid is already present.
    /// </summary>
    public void UpdateProgress(Guid guid, int newProgressValue)
    {
        if (!progress.ContainsKey(guid))
        {
            progress.Add(guid, newProgressValue);
        }
        else
        {
            progress[guid] = newProgressValue;
        }
    }

    /// <summary>
    /// Opens the level-up window with the level of the reply now on screen. RefreshShipyard calls
    /// it only when that level is above the one in LastResponse.
    /// </summary>
    private void LvlUpWharf()
    {
        int lvl = resp.Level;
        lvlUpWindow.Init(this, lvl);
    }

    /// <summary>
    /// Runs as a coroutine so that selection can wait for a sync to finish and scroll over several
    /// frames.
    /// </summary>
    public void SelectShip(int shipId)
    {
        StartCoroutine(SelectShipRoutine(shipId));
    }

    /// <summary>
    /// Waits one frame, then waits until isSyncing clears, and then clicks the card for shipId. It
    /// then moves the scroll by step each frame until the card is within 150 px of the screen
    /// centre, or until the scroll is within pos of the edge it is moving toward. Example on a
    /// 1920-wide screen: a card at x=100 is 860 px from the centre at 960, which is more than 150,
    /// and it lies left of the centre, so horizontalNormalizedPosition drops by 0.015 per frame
    /// until the card is close enough or the position falls below 0.1.
    /// </summary>
    private IEnumerator SelectShipRoutine(int shipId)
    {
        yield return null;

        while (isSyncing)
            yield return null;

        foreach (Transform t in parentForAllShipsSlots.transform)
        {

            ShipInYard currentSlot = t.gameObject.GetComponent<ShipInYard>();
            if (currentSlot.shipIndex == shipId)
            {
                currentSlot.OnClick();
                while (Mathf.Abs(currentSlot.transform.position.x - (Screen.width / 2f)) > 150f)
                {
                    yield return null;
                    if (currentSlot.transform.position.x < Screen.width / 2f)
                    {
                        if (scrollAllShips.horizontalNormalizedPosition < pos)
                            break;
                        scrollAllShips.horizontalNormalizedPosition -= step;
                    }
                    else
                    {
                        if (scrollAllShips.horizontalNormalizedPosition > 1 - pos)
                            break;
                        scrollAllShips.horizontalNormalizedPosition += step;
                    }
                }
                // When a card matches, the routine ends here and leaves externalActivated as it
                // was. It is cleared only when no card has the id.
                yield break;
            }
        }

        externalActivated = false;
    }



    /// <summary>
    /// Backing field for blockAllUI.
    /// </summary>
    private bool blockAll_ = false;

    /// <summary>
    /// Setting this to true schedules a reset to false after 0.3 s through Boot.WaitTime. Each set
    /// schedules its own reset, so the flag clears 0.3 s after the earliest pending set.
    /// </summary>
    public bool blockAllUI
    {
        get
        {
            return blockAll_;
        }
        set
        {
            blockAll_ = value;
            if (blockAll_)
            {
                Boot.WaitTime(0.3f, () => blockAll_ = false);
            }
        }
    }

	/// <summary>
	/// Called by Sync, Enqueue and Dequeue before they post, so the UI is held for a short time
	/// while a request is sent.
	/// </summary>
	public void TemporaryBlockUI()
	{
		blockAllUI = true;
	}

	/// <summary>
	/// Checks the gold balance against the skip price from the static config. If gold is short, it
	/// shows the no-money dialog that links to the gold bank. Otherwise it finds the ship's
	/// Processing operation and posts a gold skip. If the balance read returns null, the lifted
	/// comparison is false and the request is sent anyway.
	/// </summary>
	public void SkipForGold(int shipId)
    {
        int? pd = null;
        pd = App.Backend.PlayerData.Read<int?>("money/gold");
		int priceForSkip = GetMyPriceForSkip();
        if (pd < priceForSkip)
        {
			App.UI.DialogWindow.ShowMessageLink(Boot.Localization.Get("popup_nomoney_description"), Boot.Localization.Get("popup_nomoney_ref"), () =>
			{
				App.UI.ShowBank("gold");
			}
			);

            return;
        }
        // First throws when the ship's config has no Processing operation in resp.
        Guid opId = GetMyOperationIdWithState(GetMyGuid(shipId), QueueOperationState.Processing);
        SendGoldSkipResultToServer(opId);
    }

    private void SendGoldSkipResultToServer(Guid OpId)
    {
        // Puts the operation Guid into the path in place of the operationId word.
        string send = App.BackendServer + SKIP_BY_GOLD_ADDRESS.Replace("operationId", OpId.ToString());
        App.Backend._api.SendPost(
                send
                , ""//json
                , s =>
                {
                    var queueResponse = Json.Deserialize<QueueResponse>(s);

                    // Single requires that the reply contains exactly one operation with this id.
                    // Its ConfigId then maps back to a ship id.
                    var guid = queueResponse.Operations.Single(x => x.OperationId == OpId).ConfigId;

                    int operationId = GetMyId(guid);
                    string nameOfShip = App.Backend.Ships.ElementAtOrDefault(operationId)?.Name;

                    Debug.Log("Check if shipId is really shipid: " + $"shipId = {operationId}, name = {nameOfShip}");

                    // The reported price is how much gold fell between the previous reply and this
                    // one. Example: LastResponse.Gold 500 and reply Gold 450 give a price of 50,
                    // which is logged as a workshop event of 50 and a money change of -50.
                    int LastGoldValue = LastResponse.Gold;
                    int CurrentGoldValue = queueResponse.Gold;

                    int price = LastGoldValue - CurrentGoldValue;
                    string kind = "gold";

                    DrataVia.AnalyticsData.WorkshopEvent(
                                    "buy/ship/" + nameOfShip,
                                    "skip_gold",
                                    kind,
                                    price);

                    var moneyPriceToReport = new MoneyPrice()
                    {
                        Kind = kind,
                        Value = -price
                    };

                    DrataVia.AnalyticsData.ChangeMoney(
                                    "skip/ship/" + nameOfShip,
                                    "skip_gold",
                                    moneyPriceToReport,
                                    name);

                    RefreshShipyard(queueResponse);
                }, f =>
                {
                    Debug.LogError(f + " SKIP BY GOLD FAIL ");
                }
                );
    }

    /// <summary>
    /// Reads the gold skip price from the first static entry. It throws if the static data has not
    /// loaded yet.
    /// </summary>
    public int GetMyPriceForSkip()
    {
        var info = staticResponse.First();
        return info.SkipConfig.GoldForBuySkip;
    }

    /// <summary>
    /// Gold skip duration from the same skip config, or null when the config has none.
    /// </summary>
    public TimeSpan? GetMySkipTimeGold()
    {
        var info = staticResponse.First();
        return info.SkipConfig.SkipTimeByGold;
    }

    /// <summary>
    /// True while a rewarded ad is on screen and for 0.5 s after it closes. ToBattleClicked ignores
    /// clicks during that time.
    /// </summary>
    private bool isBusy = false;
    /// <summary>
    /// Only a Finished result runs successCallback. Any other result is logged to analytics as a
    /// view with no reward, tagged with the ship id.
    /// </summary>
    private void ShowAds(Action successCallback, int id)
    {
        isBusy = true;

		App.Ads.ShowRewarded(result =>
		{
			if (result == ShowResult.Finished)
			{
				successCallback();
			}
			else
			{
				DrataVia.AnalyticsData.VideoAdsWatchResult(result, name + " Skipped ship id" + id, "no_reward", 0);
			}

			Boot.WaitTime(.5f, () => isBusy = false);
		});
	}

    /// <summary>
    /// Posts to the player adv endpoint, stores AdvDailyViews in currentViews, and then runs the
    /// callback. If the request fails, it only logs and never runs the callback.
    /// </summary>
    public void RefreshCurrentViews(Action callback = null)
    {
        string g = App.BackendServer + "api/player/adv";
        App.Backend._api.SendPost(
            g
            , ""
            , x =>
            {
                var responce = Json.Deserialize<UIAdditionalReward.AdvDailyResponse>(x);
                currentViews = responce.AdvDailyViews;
                callback?.Invoke();
            }, f =>
            {
                Debug.LogError("fail " + f);
            }
            );
    }

    /// <summary>
    /// Remaining daily ad views according to the last RefreshCurrentViews reply.
    /// </summary>
    public int currentViews = 0;

    /// <summary>
    /// When true, TargetFirst does nothing. Nothing in this class sets it to true.
    /// SelectShipRoutine clears it only when no card matches.
    /// </summary>
    public bool externalActivated = false;

    /// <summary>
    /// Refreshes the view count first, so the ad is offered only if the server reports views left.
    /// At zero or fewer views, nothing happens.
    /// </summary>
    public void SkipForAds(int shipId)
    {

        RefreshCurrentViews(() =>
        {
            if (currentViews > 0)
            {
                ShowAds(() =>
                {
                    Guid opId = GetMyOperationIdWithState(GetMyGuid(shipId), QueueOperationState.Processing);
                    SendAdvResultToServer(opId);
                }, shipId);
            }
        });

    }

    /// <summary>
    /// Posts an ad skip for the operation. It then refreshes the view count before it logs
    /// analytics and redraws.
    /// </summary>
    private void SendAdvResultToServer(Guid OpId)
    {
        string send = App.BackendServer + SKIP_BY_ADS_ADDRESS.Replace("operationId", OpId.ToString());
        App.Backend._api.SendPost(
                send
                , ""//json
                , s =>
                {

                    var queueResponse = Json.Deserialize<QueueResponse>(s);

                    // RefreshShipyard for this reply runs only inside this callback, so if the
                    // views request fails, the skipped operation does not appear on screen until a
                    // later sync.
                    RefreshCurrentViews(() =>
                    {

                        Guid guid = queueResponse.Operations.Single(x => x.OperationId == OpId).ConfigId;

                        int operationId = GetMyId(guid);
                        string nameOfShip = App.Backend.Ships.ElementAtOrDefault(operationId)?.Name;

                        Debug.Log("Check if shipId is really shipid: " + $"shipId = {operationId}, name = {nameOfShip}");

                        DrataVia.AnalyticsData.WorkshopEvent("buy/ship/" + nameOfShip, "skip_ad", "", 0);

                        RefreshShipyard(queueResponse);
                    });

                },
                f =>
                {
                    Debug.LogError(f + " SKIP BY ADS FAIL ");
                }
                );
    }

    /// <summary>
    /// Ad skip duration from the first static entry's skip config.
    /// </summary>
    public TimeSpan? GetMySkipTimeAdv()
    {
        var info = staticResponse.First();
        return info.SkipConfig.SkipTimeByAdv;
    }

    #region Unity events

    /// <summary>
    /// Wires the buttons. The info button and the back button on the info panel share one toggle
    /// handler, so each press flips the panel.
    /// </summary>
    private void Start()
    {
        moreProduction.onClick.AddListener(MoreProductionClicked);
        moreQueue.onClick.AddListener(MoreQueueClicked);
        App.UIManager.Bind(toBattle, UIEnums.UINewShipYardBattleButton, ToBattleClicked);
        addWoodToQueueSlot.onClick.AddListener(AddWoodToQueueSlot);
        goToInfo.onClick.AddListener(WorkShopInfoButtonClicked);
        backButton.onClick.AddListener(App.UI.ShowMainMenu);
        backButtonFromInfo.onClick.AddListener(WorkShopInfoButtonClicked);
    }
    #endregion

    #region Rest

    /// <summary>
    /// PlayerPrefs key that stores the app revision number for which migration last succeeded.
    /// </summary>
    private const string PPKeyForMigrate = "MigratedBy";

    /// <summary>
    /// Acts only when no other handler has already set the flag. It marks the event as handled and
    /// returns to the main menu.
    /// </summary>
    protected override void HandleHardwareBackButton(object sender, FlagEventArgs e)
    {
        if (!e.flag)
        {
            e.flag = true;

            App.UI.ShowMainMenu();
        }
    }

    /// <summary>
    /// Calls the server migration at most once per app revision. If the stored revnum matches the
    /// current one, it continues at once. Otherwise it posts, and on success it stores the revnum
    /// and continues. On failure the callback never runs, so this spawn loads no static data or
    /// queue.
    /// </summary>
    private void Migrate(Action callback)
    {
        var version = AppVersion.FromString(UnityEngine.Application.version);
        if (version.revnum == PlayerPrefs.GetInt(PPKeyForMigrate, 0))
        {
            callback();
            return;
        }
        string send =

            App.BackendServer + "api/Queue/migrate";
        App.Backend._api.SendPost(
               send
               , string.Empty
               , s =>
               {
                   Debug.LogError("MIGRATE OK");
                   PlayerPrefs.SetInt(PPKeyForMigrate, version.revnum);
                   callback();
               }
               , f =>
               {
                   Debug.LogError(f + " MIGRATE FAIL DONT INITIALIZED");
               });
    }

    /// <summary>
    /// On screens wider than an aspect ratio of 1.9 (for example 2340x1080, which is about 2.17),
    /// it widens the right edge of the three scroll areas by 242 units. Migration must finish
    /// before the first load.
    /// </summary>
    protected override void OnSpawn()
    {
        float aspect = (float)UnityEngine.Screen.width / UnityEngine.Screen.height;
        if (aspect > 1.9f)
        {
            scrollAllShips.GetComponent<RectTransform>().offsetMax += new Vector2(242, 0);
            scrollBarActive.GetComponent<RectTransform>().offsetMax += new Vector2(242, 0);
            scrollBarPassive.GetComponent<RectTransform>().offsetMax += new Vector2(242, 0);
        }

        Migrate(() => { GetStaticAndSync(); });
    }

    /// <summary>
    /// Every show syncs again (static data is fetched only on the first call), then raises
    /// ShipyardInitialized and selects the first card.
    /// </summary>
    protected override void OnShow()
    {
        GetStaticAndSync(() =>
        {
            App.EventsManager.Raise(EventLogic.ShipyardInitialized);
            TargetFirst();
        });
    }

    /// <summary>
    /// Finds the smallest sibling index among the ship cards, where 99 means there are no cards,
    /// and selects that card's ship. Sibling indices start at 0, so whenever a card exists this
    /// picks the first child in hierarchy order.
    /// </summary>
    private void TargetFirst()
    {
        if (externalActivated)
            return;

        int minIndex = 99;
        foreach (Transform t in parentForAllShipsSlots.transform)
        {
            int index = t.GetSiblingIndex();
            if (index < minIndex)
                minIndex = index;
        }

        if (minIndex != 99)
        {
            int shipId = parentForAllShipsSlots.transform.GetChild(minIndex).GetComponent<ShipInYard>().shipIndex;
            SelectShip(shipId);
        }
    }

    /// <summary>
    /// On the first call it GETs the static config, splits Woods into the wood entry and the
    /// spare-part entries, and then syncs and refreshes the ad views before it runs the callback.
    /// Later calls only sync. If the static request fails, it logs and nothing further runs.
    /// </summary>
    private void GetStaticAndSync(Action callback = null)
    {
        // если статика ещё не была получена
        if (!staticWasObtained)
        {
            App.Backend._api.SendGet(
                App.BackendServer + STATIC_DATA_ADDRESS
                , s =>
                {
                    var settings = new JsonSerializerSettings();
                    // With TypeNameHandling.Objects, Newtonsoft uses the $type field in the JSON
                    // to create the concrete Woods subclasses. Without it,
                    // OfType<SparePartResponse> below would find nothing.
                    settings.TypeNameHandling = TypeNameHandling.Objects;

                    staticResponse = JsonConvert.DeserializeObject<List<ShipyardResponse>>(s, settings);
                    // Single throws unless exactly one entry is not a spare part.
                    woodResponseFromStatic = staticResponse.First().Woods.Single(x => !(x is SparePartResponse));
                    sparePartsFromStatic = staticResponse.First().Woods.OfType<SparePartResponse>().ToArray();

                    staticWasObtained = true;
                    Sync(() => { RefreshCurrentViews(); callback?.Invoke(); });
                }
            ,
                f =>
                {
                    Debug.LogError("CANT GET STATIC " + f);
                });
        }
        else
        {
            Sync(() =>
            {
                callback?.Invoke();
            });
        }
    }

    /// <summary>
    /// True from the start of Sync until its reply is handled. A failed sync leaves it true.
    /// </summary>
    public bool isSyncing = false;

    /// <summary>
    /// Set by the first successful Sync, which redraws a second time from the same reply.
    /// </summary>
    private bool isInited = false;

    /// <summary>
    /// The order matters: it redraws from the reply, clears isSyncing, runs the caller's callback,
    /// and then raises StaticSynced. On the first success it runs RefreshShipyard again with resp,
    /// which is the reply it just applied.
    /// </summary>
    public void Sync(Action callback = null)
    {
        isSyncing = true;

        TemporaryBlockUI();

        string send = App.BackendServer + SYNC_DATA_ADDRESS;

        App.Backend._api.SendPost(
            send
            , string.Empty//json
            , s =>
            {

                var response = Json.Deserialize<QueueResponse>(s);

                RefreshShipyard(response);

                isSyncing = false;

                callback?.Invoke();

                StaticSynced?.Invoke();

                if (!isInited)
                {
                    isInited = true;
                    RefreshShipyard(resp);
                }
            }
            ,
            f =>
            {
                Debug.LogError(f + " FAIL SYNC ");
            }
            );
    }

    /// <summary>
    /// Ignores a null reply. Otherwise it stores the reply, destroys every child of the three rows,
    /// and rebuilds them. Because items is cleared first, ShowShips always creates new cards here.
    /// progress must be set before InitAllShips reads spare-part counts, and RefreshAmounts must
    /// set the level before InitAllShips and InstantiateQueueSlots use it.
    /// </summary>
    private void RefreshShipyard(QueueResponse response, Action callback = null)
    {
        if (response == null)
        {
            return;
        }

        resp = response;
        parentForProductionSlots.transform.KillAllChildren();
        parentForQueueSlots.transform.KillAllChildren();
        parentForAllShipsSlots.transform.KillAllChildren();
        items.Clear();
        ShowShips();
        progress = resp.Progress;
        RefreshAmounts();
        InitAllShips();
        InstantiateProcessSlots();
        InstantiateQueueSlots();

        // Purchase branch. The ship is handed to BuyShip, and its full spare-part cost is reported
        // as spent shards.
        if (resp.ShipPurchased)
        {
            if (resp.ShipId != null)
            {
                int shipId = (int)resp.ShipId;

                if (shipId == 24)
                {
                    App.EventsManager.Raise(EventLogic.DequeueFlore);
                }
                // Counts the ship's non-Planned operations in the previous reply, minus one.
                // Example: three such operations with a reward of 5 give count 2 and a difference
                // of 10, which is passed as both the shard and the wood difference. With one
                // operation the count is 0, and the difference becomes null.
                int count = (LastResponse.Operations.Count(x => x.ConfigId == GetMyGuid(shipId) && (x.State != QueueOperationState.Planned))) - 1; // С учётом того что отправляем целиком
                count = Mathf.Max(count, 0);
                int? woodDifference = count * GetMySparePartReward(shipId);
                if (woodDifference == 0)
                    woodDifference = null;

                BuyShip(resp.ShipId.Value, woodDifference, woodDifference);
                string nameOfShip = App.Backend.Ships.ElementAtOrDefault(shipId)?.Name;

                int shardDifferenceTmp = GetTotalNeededSparePartFromId(resp.ShipId.Value);

                DrataVia.AnalyticsData.WorkshopEvent(
    "buy/ship/" + nameOfShip,
                "buy_ship",
                "SparePart",
                shardDifferenceTmp);

                DrataVia.AnalyticsData.ChangeShards(
                    "buy/ship/" + nameOfShip,
                    -shardDifferenceTmp,
                    name,
                    "buy");

            }
        }

        if (callback != null)
            callback();


        // The level-up window opens only when a previous reply exists and the level has risen.
        // LastResponse is assigned after this check, so the comparison is always against the old
        // reply.
        if (LastResponse != null && LastResponse.Level < response.Level)
        {
            LvlUpWharf();
        }

        LastResponse = response;

        LastResponseUpdated?.Invoke();
    }

    /// <summary>
    /// Draws production slots. Complete and Processing operations come first, with Complete before
    /// Processing, and each gets a slot. The ship id comes from the matching spare-part config, or
    /// -1 when there is none, as for wood. The gap between ProcessQueueSize and ProcessQueueLimit
    /// is then filled with empty slots of id -2. Example: limit 3 and size 1 give two empty slots.
    /// </summary>
    private void InstantiateProcessSlots()
    {
        // Важно сегментировать по состоянию, потому что сортировка вместе заложенных и просто запланированных нужна при ДЕстайте

        ////processing and complete
        OperationState[] processAndPlanned = resp.Operations.Where(x => x.State == QueueOperationState.Processing || x.State == QueueOperationState.Complete).ToArray();
        // Array.Sort is not stable, so operations with the same state may come out in any order
        // among themselves.
        Array.Sort(processAndPlanned, new ActiveSlotsComparer());

        foreach (var ops in processAndPlanned)
        {
            SparePartResponse spareResponsesFromStaticByConfigId = sparePartsFromStatic.FirstOrDefault(x => x.Id == ops.ConfigId);
            int currentShipId = -1;
            if (spareResponsesFromStaticByConfigId != null)
            {
                currentShipId = spareResponsesFromStaticByConfigId.ShipId;
            }
            Instantiate(slot, Vector3.zero, Quaternion.identity, parentForProductionSlots.transform).Init(currentShipId, ops, this);

        }

        ////empty active new style
        if (resp.ProcessQueueSize < resp.ProcessQueueLimit)
        {
            int count = resp.ProcessQueueLimit - resp.ProcessQueueSize;

            for (int i = 0; i < count; i++)
                Instantiate(slot, Vector3.zero, Quaternion.identity, parentForProductionSlots.transform).Init(-2, null, this, 0, 0, true, true);
        }

    }

    /// <summary>
    /// Draws queue slots: one per Paid operation, then empty open slots up to WaitQueueLimit, then
    /// locked placeholders tagged with the level that opens them.
    /// </summary>
    private void InstantiateQueueSlots()
    {
        ////queue plans
        foreach (var ops in resp.Operations.Where(x => x.State == QueueOperationState.Paid))
        {
            SparePartResponse spareResponsesFromStaticByConfigId = sparePartsFromStatic.FirstOrDefault(x => x.Id == ops.ConfigId);
            int currentShipId = -1;
            if (spareResponsesFromStaticByConfigId != null)
            {
                currentShipId = spareResponsesFromStaticByConfigId.ShipId;
            }
            Instantiate(slot, Vector3.zero, Quaternion.identity, parentForQueueSlots.transform).Init(currentShipId, ops, this);
        }

        //ладно мы их отрендерили
        if (resp.WaitQueueSize < resp.WaitQueueLimit)
        {
            int count = resp.WaitQueueLimit - resp.WaitQueueSize;

            for (int i = 0; i < count; i++)
                Instantiate(slot, Vector3.zero, Quaternion.identity, parentForQueueSlots.transform).Init(-2, null, this, 0, 0, true);
        }

        //а теперь define пустые слоты по максимуму
        int alreadyInstantiated = resp.WaitQueueLimit;
        List<ShipyardLevelResponse> levelsResponse = staticResponse.First().Levels;
        int difference = resp.WaitQueueLimit - levelsResponse.Single(x => x.Level == GetCurrentShipyardLevel()).WaitQueueSize;
        foreach (ShipyardLevelResponse level in levelsResponse)
        {
            if (!(level.Level <= GetCurrentShipyardLevel()))
            {
                int dif = level.WaitQueueSize + difference - alreadyInstantiated;
                if (dif > 0)
                {
                    for (int i = 0; i < dif; i++)
                    {
                        Instantiate(slot, Vector3.zero, Quaternion.identity, parentForQueueSlots.transform).Init(-2, null, this, 0, 0, true, false, level.Level);
                    }
                    alreadyInstantiated = level.WaitQueueSize + difference;
                }
            }
        }
    }

	/// <summary>
	/// Buys an extra queue slot. The price comes from BuySlotConfig and is checked against the gold
	/// balance whatever its kind. On success it logs analytics and redraws from the reply.
	/// </summary>
	private void MoreQueueClicked()
	{
		string priceKind = staticResponse.First().BuySlotConfig.Price.Type.ToString().ToLower();
		int priceValue = staticResponse.First().BuySlotConfig.Price.Value;

		int? pd = null;
		pd = DrataVia.App.Backend.PlayerData.Read<int?>("money/gold");
		int priceForSkip = priceValue;
		if (pd < priceForSkip)
		{
			App.UI.DialogWindow.ShowMessageLink(Boot.Localization.Get("popup_nomoney_description"), Boot.Localization.Get("popup_nomoney_ref"), () =>
			{
				App.UI.ShowBank("gold");
			}
			);

			return;
		}

		string send = App.BackendServer + BUY_PASSIVE_SLOTS_ADDRESS;
		App.Backend._api.SendPost(
			send
			, ""//json
			,
			s =>
			{
				DrataVia.AnalyticsData.WorkshopEvent(
					string.Empty,
					"buy_slot",
					priceKind,
					priceValue);

				var moneyPriceToReport = new MoneyPrice()
				{
					Kind = priceKind,
					Value = priceValue
				};

				DrataVia.AnalyticsData.ChangeMoney(
								"shipyard/buy_slot",
								"buy_slot",
								moneyPriceToReport,
								name);

				RefreshShipyard(JsonConvert.DeserializeObject<QueueResponse>(s));
			}, f =>
			{
				Debug.LogError(f + " FAIL BUY PASSIVE SLOTS ");
			}

			);
	}

	/// <summary>
	/// Rents an extra production slot in the same way, using RentSlotConfig and the rentSlot
	/// endpoint.
	/// </summary>
	private void MoreProductionClicked()
	{
		string priceKind = staticResponse.First().RentSlotConfig.Price.Type.ToString().ToLower();
		int priceValue = staticResponse.First().RentSlotConfig.Price.Value;

		int? pd = null;
		pd = App.Backend.PlayerData.Read<int?>("money/gold");
		int priceForSkip = staticResponse.First().RentSlotConfig.Price.Value;
		if (pd < priceForSkip)
		{
			App.UI.DialogWindow.ShowMessageLink(Boot.Localization.Get("popup_nomoney_description"), Boot.Localization.Get("popup_nomoney_ref"), () =>
			{
				App.UI.ShowBank("gold");
			}
			);

			return;
		}

		string send = App.BackendServer + RENT_ACTIVE_SLOTS_ADDRESS;
		App.Backend._api.SendPost(
			send
			, ""//json
			,
			s =>
			{
				DrataVia.AnalyticsData.WorkshopEvent(
								string.Empty,
								"rent_slot",
								priceKind,
								priceValue);

				var moneyPriceToReport = new MoneyPrice()
				{
					Kind = priceKind,
					Value = priceValue
				};

				DrataVia.AnalyticsData.ChangeMoney(
								"shipyard/rent_slot",
								"rent_slot",
								moneyPriceToReport,
								name);

				RefreshShipyard(JsonConvert.DeserializeObject<QueueResponse>(s));
			}, f =>
			{
				Debug.LogError(f + " FAIL RENT ACTIVE SLOTS ");
			}
			);
	}

    /// <summary>
    /// Shows a preview slot for the ship. It removes any earlier preview, and stops if the ship
    /// needs no more parts or the queue is full. The preview is a selected Paid slot priced at the
    /// ship's start price, inserted at index WaitQueueSize, and the queue scrolls toward it.
    /// Example: size 2 and limit 10 scroll to 0.2-0.03=0.17.
    /// </summary>
    public void TryEnqueueSomething(int shipId)
    {
        DestroyTryingFrame();
        if (!CanPlace(shipId))
            return;
        if (!HasFreeSlots())
            return;
        NewShipYardSlot tryingSlot = Instantiate(slot, Vector3.zero, Quaternion.identity, parentForQueueSlots.transform);
        OperationState state = new OperationState();
        state.State = QueueOperationState.Paid;
        // The cast and Single throw unless exactly one spare-part config has the ship's Guid.
        int cost = ((WoodResponse)sparePartsFromStatic.Where(x => x.Id == GetMyGuid(shipId)).Single()).StartPrice.Value;
        tryingSlot.Init(shipId, state, this, cost);
        tryingSlot.isSelected = true;
        tryingSlot.GetComponent<RectTransform>().SetSiblingIndex(resp.WaitQueueSize);
        float pos = ((float)resp.WaitQueueSize / resp.WaitQueueLimit) - OFFSET_FOR_VISUAL;
        scrollBarPassive.horizontalNormalizedPosition = Mathf.Clamp01(pos);
    }

    /// <summary>
    /// Moves the scroll target slightly left of the preview's proportional position.
    /// </summary>
    private const float OFFSET_FOR_VISUAL = 0.03f;

    /// <summary>
    /// Same preview for wood (id -1), without the capacity checks and without scrolling.
    /// </summary>
    public void AddWoodToQueueSlot()
    {
        DestroyTryingFrame();
        NewShipYardSlot tryingSlot = Instantiate(slot, Vector3.zero, Quaternion.identity, parentForQueueSlots.transform);
        OperationState state = new OperationState();
        state.State = QueueOperationState.Paid;
        int cost = woodResponseFromStatic.StartPrice.Value;
        tryingSlot.Init(-1, state, this, cost);
        tryingSlot.isSelected = true;
        tryingSlot.GetComponent<RectTransform>().SetSiblingIndex(resp.WaitQueueSize);
    }

    /// <summary>
    /// Wood (-1) uses the wood start price. Any other id needs exactly one Woods entry with the
    /// ship's config Guid, or Single throws.
    /// </summary>
    private ShipyardPriceResponse GetEnqueuePrice(int shipID)
    {
        if (shipID == -1)
            return woodResponseFromStatic.StartPrice;
        return staticResponse.First().Woods.Where(x => x.Id == GetMyGuid(shipID)).Single().StartPrice;
    }

    /// <summary>
    /// Checks the silver balance against the start price and shows the no-money dialog linking to
    /// the silver bank when it is short. Wood skips the CanPlace check. Otherwise it enqueues the
    /// config Guid.
    /// </summary>
    public void Enqueue(int shipId)
    {
        if (shipId == 24)
        {
            if (App.TutorialHandler.IsActive)
            {
                App.EventsManager.Raise(EventLogic.EnqueueFlore);
            }
        }

        int? pd = null;
        pd = App.Backend.PlayerData.Read<int?>("money/silver");
        int priceForEnqueue = GetEnqueuePrice(shipId).Value;
        if (pd < priceForEnqueue)
        {
            App.UI.DialogWindow.ShowMessageLink(Boot.Localization.Get("popup_nomoney_description"), Boot.Localization.Get("popup_nomoney_ref"), () =>
            {
                App.UI.ShowBank("silver");
            }
            );
            return;
        }
        if (shipId != -1 && !CanPlace(shipId))
            return;
        if (shipId == -1)
        {
            Guid configId = woodResponseFromStatic.Id;
            Enqueue(configId);
        }
        else
        {
            Enqueue(GetMyGuid(shipId));
        }
    }

    /// <summary>
    /// The SparePart reward that one finished operation of this ship gives. Both Single calls throw
    /// unless exactly one config and exactly one SparePart reward exist.
    /// </summary>
    public int GetMySparePartReward(int shipId)
    {
        return ((WoodResponse)sparePartsFromStatic.Where(x => x.ShipId == shipId).Single()).Rewards.Single(x => x.Type == ShipyardPriceTypeResponse.SparePart).Value;
    }

    /// <summary>
    /// True while parts already held, plus the parts every queued operation of this config will
    /// give (whatever its state), stay below the total. Example: total 20, held 10, reward 5. With
    /// one operation, 15&lt;20 is true. With two, 20&lt;20 is false.
    /// </summary>
    private bool CanPlace(int shipID)
    {
        int currentSparePart = GetCurrentSparePartFromId(shipID);
        IEnumerable<OperationState> responses = resp.Operations.Where(x => x.ConfigId == GetMyGuid(shipID));
        int totalNeeded = GetTotalNeededSparePartFromId(shipID);
        int reward = GetMySparePartReward(shipID);
        return ((responses.Count() * reward) + currentSparePart) < totalNeeded;
    }

    /// <summary>
    /// Open queue slots remain while the size is below the limit.
    /// </summary>
    private bool HasFreeSlots()
    {
        return resp.WaitQueueSize < resp.WaitQueueLimit;
    }

    /// <summary>
    /// SelectShipRoutine stops scrolling when it comes within pos of an edge, and moves by step
    /// each frame.
    /// </summary>
    private const float pos = 0.1f;
    private const float step = 0.015f;

    /// <summary>
    /// Posts the enqueue and redraws. It logs analytics with the start price from the static
    /// config. If the ship can still take more parts, it opens a new preview for it after 10
    /// frames.
    /// </summary>
    private void Enqueue(Guid configId)
    {

        TemporaryBlockUI();
        string send =
String.Concat(App.BackendServer, ENQUEUE_DATA_ADDRESS.Replace("configId", configId.ToString()));

        App.Backend._api.SendPost(
                send
                , ""//json
                , s =>
                {
                    var queueResponse = Json.Deserialize<QueueResponse>(s);
                    RefreshShipyard(queueResponse);

                    int operationId = GetMyId(configId);
                    string nameOfShip = App.Backend.Ships.ElementAtOrDefault(operationId)?.Name;

                    int price = GetEnqueuePrice(operationId).Value;
                    string priceKind = GetEnqueuePrice(operationId).Type.ToString().ToLower();

                    DrataVia.AnalyticsData.WorkshopEvent(
                        "buy/ship/" + nameOfShip,
                        "enqueue",
                        priceKind,
                        price);

                    var moneyPriceToReport = new MoneyPrice()
                    {
                        Kind = priceKind,
                        Value = price
                    };

                    DrataVia.AnalyticsData.ChangeMoney(
                        "order/ship/" + nameOfShip,
                        "enqueue",
                        moneyPriceToReport,
                        name);

                    void callback()
                    {
                        TryEnqueueSomething(GetMyId(configId));
                    }

                    // Wood maps to -1 and never gets an automatic follow-up preview.
                    if (operationId != -1 && CanPlace(operationId))
                    {
                        Boot.WaitFrames(10, callback);
                    }
                },
                f =>
                {
                    Debug.LogError(f + " FAIL ENQUEUE ");
                }
                );
    }

    /// <summary>
    /// Finds the ship's Complete operation, or the wood one for -1. With none, NOT_FOUND_GUID is
    /// passed on, and First below throws.
    /// </summary>
    public void Dequeue(int shipId)
    {
        if (shipId == -1)
        {
            Guid shipGuid = GetMyOperationIdWithComplete(woodResponseFromStatic.Id);
            Dequeue(shipGuid);
        }
        else
        {
            Dequeue(GetMyOperationIdWithComplete(GetMyGuid(shipId)));
        }

    }

    /// <summary>
    /// Collects a Complete operation. Shards gained are the config's progress after minus progress
    /// before, where a missing key counts as 0. Example: 8 before and 13 after report +5.
    /// </summary>
    private void Dequeue(Guid opId)
    {
        TemporaryBlockUI();

        OperationState q = resp.Operations.First(x => x.OperationId == opId && x.State == QueueOperationState.Complete);
        string send = String.Concat(App.BackendServer,
DEQUEUE_DATA_ADDRESS.Replace("operationId", q.OperationId.ToString()));

        App.Backend._api.SendPost(
                send
                , ""//json
                , s =>
                {

                    var queueResponse = Json.Deserialize<QueueResponse>(s);

                    int operationId = GetMyId(q.ConfigId);
                    string nameOfShip = App.Backend.Ships.ElementAtOrDefault(operationId)?.Name;
                    DrataVia.AnalyticsData.WorkshopEvent(
                        "buy/ship/" + nameOfShip,
                        "dequeue",
                        string.Empty,
                        0);

                    int causedMoney = 0;
                    int LastMoneyValue = 0;
                    queueResponse.Progress.TryGetValue(q.ConfigId, out causedMoney);
                    LastResponse?.Progress.TryGetValue(q.ConfigId, out LastMoneyValue);
                    int difference = causedMoney - LastMoneyValue;

                    DrataVia.AnalyticsData.ChangeShards(
                        "buy/ship/" + nameOfShip,
                        difference,
                        name,
                        "dequeue");

                    RefreshShipyard(queueResponse);
                }, f =>
                {
                    Debug.LogError(f + " FAIL DEQUEUE ");
                }
                );
    }

    /// <summary>
    /// Lists the ids of non-fake ships the player does not own, in the order of App.Backend.Ships.
    /// It re-initialises a card only when the id at its position has changed, and creates cards for
    /// the rest. Cards past the end of the id list are left as they are. Values 0, 2000, 0 and 20
    /// are placeholders until InitAllShips runs.
    /// </summary>
    private void ShowShips()
    {
        int[] shipIndices = App.Backend.Ships
            .Where(x => !x.Fake && !(App.Backend.HasShip(x.Id)))
            .Select(x => x.Id)
            .ToArray();
        for (int i = 0; i < shipIndices.Length; i++)
        {

            if (i < items.Count)
            {
                if (items[i].shipIndex != shipIndices[i])
                {
                    items[i].Init(shipIndices[i], 0, 2000, this, 0, 20);
                }
            }
            else
            {
                CreateShip(shipIndices[i]);
            }
        }
    }

    /// <summary>
    /// The local slot here hides the slot field of the same name.
    /// </summary>
    private void CreateShip(int index)
    {
        var slot = Instantiate(allShipsSlot, parentForAllShipsSlots.transform).GetComponent<ShipInYard>();
        slot.Init(index, 0, 2000, this, 0, 20);
        items.Add(slot);
    }

    /// <summary>
    /// Gives cards that have a spare-part config their real held and needed counts, workshop level
    /// and required level. Cards without one keep the placeholders from ShowShips.
    /// </summary>
    private void InitAllShips()
    {
        foreach (ShipInYard ship in items)
        {
            int index = ship.shipIndex;
            if (GetTotalNeededSparePartFromId(index) != -1)
            {
                int totalNeeded = GetTotalNeededSparePartFromId(index);
                int lvl = ((WoodResponse)sparePartsFromStatic.Where(x => x.ShipId == index).Single()).Level;
                int currentSparePart = GetCurrentSparePartFromId(index);
                ship.Init(index, currentSparePart, totalNeeded, this, currentWorkShopLevel, lvl);
            }
        }
        // Orders cards by their configured Position. Each SetSiblingIndex shifts the other cards,
        // so the whole pass runs ten times to let later moves settle earlier ones. A card without
        // exactly one config throws inside the try and keeps its place.
        for (int i = 0; i < 10; i++)
        {
            foreach (ShipInYard v in items)
            {
                int index = -1;
                try
                {
                    index = ((WoodResponse)sparePartsFromStatic.Where(x => x.ShipId == v.shipIndex).Single()).Position;

                }
                catch (Exception)
                {

                }
                if (index != -1)
                {
                    v.GetComponent<RectTransform>().SetSiblingIndex(index);
                }
            }
        }

    }

    /// <summary>
    /// Returned by GetMyGuid when a ship id has no single config. GetCurrentSparePartFromId turns
    /// it into -1.
    /// </summary>
    public static readonly Guid DEFAULT_GUID = new Guid("2a9971fe-eaf0-4f62-a5fb-96b3f7fda297");

    /// <summary>
    /// Returned by GetMyOperationIdWithComplete when no Complete operation exists.
    /// </summary>
    public static readonly Guid NOT_FOUND_GUID = new Guid("7cca6e06-626f-4fa0-ae3e-c247c0b211b8");

    public Guid GetMyOperationIdWithComplete(Guid configId)
    {
        Guid opId = NOT_FOUND_GUID;
        try
        {
            opId = resp.Operations.First(x => x.ConfigId == configId && x.State == QueueOperationState.Complete).OperationId;
        }
        catch (Exception)
        {

        }
        return opId;
    }

    /// <summary>
    /// Unlike the method above, this throws when no operation matches.
    /// </summary>
    public Guid GetMyOperationIdWithState(Guid configId, QueueOperationState state)
    {
        return resp.Operations.First(x => x.ConfigId == configId && x.State == state).OperationId;
    }

    /// <summary>
    /// Maps -1 to the wood config. Other ids map to their spare-part config Guid, or to
    /// DEFAULT_GUID when there is not exactly one config.
    /// </summary>
    public Guid GetMyGuid(int shipId)
    {
        try
        {
            return shipId == -1 ? woodResponseFromStatic.Id : ((WoodResponse)sparePartsFromStatic.Where(x => x.ShipId == shipId).Single()).Id;
        }
        catch (Exception)
        {
            return DEFAULT_GUID;
        }
    }

    /// <summary>
    /// The reverse mapping. First throws when the Guid is neither wood nor a spare part.
    /// </summary>
    private int GetMyId(Guid shipGuid)
    {
        return shipGuid == woodResponseFromStatic.Id ? -1 : sparePartsFromStatic.First(x => x.Id == shipGuid).ShipId;
    }

    /// <summary>
    /// Updates the wood, slot-price and money labels, then the level header. prevNeeded is the
    /// experience threshold of the previous level, with 1 used at level 1. Single throws if the
    /// level is missing from the static data.
    /// </summary>
    private void RefreshAmounts()
    {
        woodCount.text = resp.Woods.ToString();
        moreProductionPrice.text = (staticResponse.First().RentSlotConfig.Price.Value).ToString();
        moreQueuePrice.text = (staticResponse.First().BuySlotConfig.Price.Value).ToString();
        money.RefreshAmounts(resp.Gold, resp.Silver,resp.Points);


        int exp = resp.Experience;
        int lvl = resp.Level;
        var neededResponse = staticResponse.Single().Levels.Single(x => x.Level == lvl);
        int needed = neededResponse.Experience;
        int prevNeeded = lvl == 1 ? 1 : staticResponse.Single().Levels.Single(x => x.Level == (lvl - 1)).Experience;

        currentWorkShopLevel = lvl;
        SetWorkshopTitleInfo(lvl, exp, needed, prevNeeded);

    }

    /// <summary>
    /// Clears the selection flag on every card and slot. Every child must carry the matching
    /// component.
    /// </summary>
    public void DeselectedAll()
    {
        foreach (Transform t in parentForAllShipsSlots.transform)
        {
            t.GetComponent<ShipInYard>().isSelected = false;
        }
        foreach (Transform t in parentForQueueSlots.transform)
        {
            t.GetComponent<NewShipYardSlot>().isSelected = false;
        }
        foreach (Transform t in parentForProductionSlots.transform)
        {
            t.GetComponent<NewShipYardSlot>().isSelected = false;
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so a removed preview is still a child for the
    /// rest of this frame.
    /// </summary>
    private void DestroyTryingFrame()
    {
        foreach (Transform t in parentForQueueSlots.transform)
        {
            if (t.GetComponent<NewShipYardSlot>().isTryingFrame)
            {
                Destroy(t.gameObject);
            }
        }
    }

    /// <summary>
    /// On a level change it records the level and starts another Sync. That sync's refresh sees the
    /// same level and does not trigger again. Bar example: previous threshold 100, needed 250 and
    /// exp 160 give a fill of 60/150 = 0.4.
    /// </summary>
    private void SetWorkshopTitleInfo(int lvl, int exp, int neededExp, int prevNeededExp)
    {

        if (lvl != currentLevel)
        {
            currentLevel = lvl;
            Sync();
        }

        workShopLevel.text = Boot.Localization.Get("main_header_level") + " " + lvl.ToString();
        workshopExperience.text = "" + exp.ToString() + "/ " + neededExp.ToString();

        int currLevelInExperince = exp - prevNeededExp;
        int needToLvlUpCurrentInExperince = neededExp - prevNeededExp;

        workshopProgressBar.fillAmount = (float)(currLevelInExperince) / (float)(needToLvlUpCurrentInExperince);
    }

    /// <summary>
    /// Returns null until the static data has loaded.
    /// </summary>
    public List<LobbyShipResponse> GetLobbyList()
    {
        if (!staticWasObtained || staticResponse == null)
            return null;
        var info = staticResponse.First();
        return info.LobbyShips;
    }

    /// <summary>
    /// Returns null unless the ship has exactly one spare-part config.
    /// </summary>
    public int? GetRequiredShipyardLevel(int shipId)
    {
        try
        {
            return ((WoodResponse)sparePartsFromStatic.Where(x => x.ShipId == shipId).Single()).Level;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public int? GetCurrentShipyardLevel()
    {
        return currentWorkShopLevel;
    }

    /// <summary>
    /// Returns -1 when the ship has no config, and 0 when the config has no progress entry yet.
    /// </summary>
    public int GetCurrentSparePartFromId(int shipId)
    {
        Guid findGuid = GetMyGuid(shipId);
        if (findGuid.Equals(DEFAULT_GUID))
            return -1;
        foreach (KeyValuePair<Guid, int> p in progress)
        {
            if (p.Key.Equals(findGuid))
            {
                return p.Value;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns -1 when the ship does not have exactly one spare-part entry. InitAllShips uses -1 to
    /// skip such cards.
    /// </summary>
    public int GetTotalNeededSparePartFromId(int shipId)
    {
        int totalNeedValue = -1;
        try
        {
            totalNeedValue = sparePartsFromStatic.Where(x => x.ShipId == shipId).Single().TotalPrice.Value;

        }
        catch (Exception)
        {

        }
        return totalNeedValue;
    }

    /// <summary>
    /// Ignored while a rewarded ad is running or just closed.
    /// </summary>
    private void ToBattleClicked()
    {
        if (isBusy)
            return;
        App.UI.MainHeader.GoBattle();
    }

    /// <summary>
    /// The info panel is shown by moving the content and top panels away by this amount and back.
    /// </summary>
    private Vector3 offset = new Vector3(10000, 10000, 0);

    /// <summary>
    /// SetActive runs first, so the check reads the new state, and each press either adds or
    /// subtracts the offset.
    /// </summary>
    private void WorkShopInfoButtonClicked()
    {
        Info.gameObject.SetActive(!Info.gameObject.activeInHierarchy);

        if (Info.gameObject.activeInHierarchy)
        {
            contentPanel.transform.position += offset;
            topPanel.transform.position += offset;
        }
        else
        {
            contentPanel.transform.position -= offset;
            topPanel.transform.position -= offset;
        }
    }

    /// <summary>
    /// Hands the purchase to the stats screen and then syncs, so the queue reflects it.
    /// </summary>
    public void BuyShip(int shipID, int? difshards, int? difwood)
    {
        App.UI.ShipYardStats.BuyForEnoughShards(shipID, difshards, difwood);
        Sync();
    }
    #endregion

    /// <summary>
    /// Puts Complete before Processing. Every other pair compares as equal.
    /// </summary>
    private class ActiveSlotsComparer : IComparer<OperationState>
    {
        public int Compare(OperationState p1, OperationState p2)
        {
            if (p1.State == QueueOperationState.Complete && p2.State == QueueOperationState.Processing)
                return -1;
            if (p1.State == QueueOperationState.Processing && p2.State == QueueOperationState.Complete)
                return 1;
            return 0;
        }
    }
}
