/*
 * Sells in-game products through Unity IAP. Init turns the backend's purchase items into
 * ProductData, sorts them, files them by id prefix and registers them with UnityPurchasing, which
 * answers through the IStoreListener callbacks. A live purchase runs Buy, InitiatePurchase,
 * ProcessPurchase (receipt check), App.Backend.Purchase, then OnBackendPurchaseOk or
 * OnBackendPurchaseFailure, which fire the stored callbacks. While initState is still InProgress,
 * which lasts until the restore wait ends after OnInitialized, purchases that the store delivers
 * are queued as restores. Only one Buy can be in flight; the state field blocks a new one until
 * the previous purchase ends.
 */
namespace DrataVia
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Purchasing;
    using UnityEngine.Purchasing.Extension;
    using UnityEngine.Purchasing.Security;
    using Warship.Models.Data.Market;
    using Warship.Models.Rewards;
    using Common.Models.Reward;

    /// <summary>
    /// One backend PurchaseItem paired with its store Product; prod stays null until OnInitialized
    /// fills it, so the localized getters show a loading text or a zero price before then.
    /// </summary>
    public class ProductData
	{
		public string id;
		public ProductType type;
		public PurchaseItem item;
		public Product prod;

		public ProductData(PurchaseItem item)
		{
			this.item = item;
			this.id = item.Price.Product;
			// The backend's numeric product type is cast directly; Init rejects any result other
			// than Consumable or NonConsumable.
			this.type = (ProductType)item.Price.ProductType;
		}

		public decimal localizedPrice { get { return prod != null ? prod.metadata.localizedPrice : decimal.Zero; } }
		public string localizedPriceString { get { return prod != null ? prod.metadata.localizedPriceString : Boot.Localization.Get("splash_loading"); } }
		public string localizedTitle { get { return prod != null ? prod.metadata.localizedTitle : Boot.Localization.Get("splash_loading"); } }
		public string localizedDescription { get { return prod != null ? prod.metadata.localizedDescription : Boot.Localization.Get("splash_loading"); } }
		public string isoCurrencyCode { get { return prod != null ? prod.metadata.isoCurrencyCode : Boot.Localization.Get("splash_loading"); } }

		public int GetBonus()
		{
			return item.Bonus;
		}

		public Common.Models.Reward.Reward GetReward()
		{
			return this.item.Reward;
		}

		public int GetMoney()
		{
			return item.Reward.GetMoney();
		}

		public int GetSilver()
		{
			return item.Reward.GetSilver();
		}

		public int GetGold()
		{
			return item.Reward.GetGold();
		}

		public int GetPoint()
		{
			return item.Reward.GetPoint();
		}

		public string GetTemplate()
		{
			return item.Template;
		}

		/// <summary>
		/// The period, counter and ship getters read Value or Model only when the reward has the
		/// matching subclass, and return 0 otherwise.
		/// </summary>
		public int GetPeriod()
		{
			if (!(item.Reward is PremiumReward)) return 0;
			return (item.Reward as PremiumReward).Value;
		}

		public int GetCounter()
		{
			if (!(item.Reward is CounterReward)) return 0;
			return (item.Reward as CounterReward).Value;
		}

		public int GetShipId()
		{
			if (!(item.Reward is ShipBuyReward)) return 0;
			return (item.Reward as ShipBuyReward).Model;
		}

		/// <summary>
		/// A missing condition means the product is always available; otherwise it is checked
		/// against the current player data.
		/// </summary>
		public bool GetConditionResult()
        {
			if (item.Condition == null)
            {
				return true;
            }

			return item.Condition.Check(App.Backend.PlayerData);
        }

		// Behavior

		public DateTime StartDT { get; private set; }
		/// <summary>
		/// StartDT and EndDT stay at DateTime.MinValue unless SetDateTimes is called, which Init
		/// does only for the first two offers; HaveTimeSpan reads MinValue as "no window".
		/// </summary>
		public DateTime EndDT { get; private set; }

		public TimeSpan GetTimeLeft()
		{
			// Negative once EndDT has passed; for a product without a window this is a large
			// negative span.
			return EndDT - DateTime.UtcNow;
		}

		public void SetDateTimes(DateTime startDT, DateTime endDT)
		{
			this.StartDT = startDT;
			this.EndDT = endDT;
		}

		public bool IsInTimeSpan()
		{
			// Half-open window [StartDT, EndDT) in UTC, matching the DateTimeUTC values that Init
			// passes in.
			return (DateTime.UtcNow >= this.StartDT && DateTime.UtcNow < this.EndDT);
		}

		public bool HaveTimeSpan()
		{
			return this.StartDT != DateTime.MinValue && this.EndDT != DateTime.MinValue;
		}
	}

	/// <summary>
	/// Receives every store callback from UnityPurchasing, so one instance owns the catalog, the
	/// init state and the single purchase in flight.
	/// </summary>
	public class Purchaser : BaseObj, IStoreListener
	{
		/// <summary>
		/// Moves from Unknown to InProgress in Init, then to Ok in OnWaitRestore or to Failed; Init
		/// accepts only Unknown, so an instance starts Init once.
		/// </summary>
		public enum InitStates
		{
			Unknown,
			InProgress,
			Failed,
			Ok,
		}

		/// <summary>
		/// Started is set by Buy and Sent once the receipt has passed and the backend call is made;
		/// Restoring and Restored cover purchases replayed during init.
		/// </summary>
		public enum PurchaseStates
		{
			Unknown,
			Restoring,
			Restored,
			Started,
			Sent,
			Failed,
			Ok,
		}

		/// <summary>
		/// All products sorted by item.Sort; mapProducts indexes the same objects by store id.
		/// </summary>
		private List<ProductData> products = new List<ProductData>();

		// Category
		private List<ProductData> silvers = new List<ProductData>();
		private List<ProductData> golds = new List<ProductData>();
		private List<ProductData> gungems = new List<ProductData>();
		private List<ProductData> ships = new List<ProductData>();
		private List<ProductData> chests = new List<ProductData>();
		private List<ProductData> corsairs = new List<ProductData>();
		private List<ProductData> premiums = new List<ProductData>();
		private List<ProductData> offers = new List<ProductData>();

		// Maps
		private Dictionary<string, ProductData> mapProducts = new Dictionary<string, ProductData>();
		private Dictionary<string, ProductData> mapSilvers = new Dictionary<string, ProductData>();
		private Dictionary<string, ProductData> mapGolds = new Dictionary<string, ProductData>();
		private Dictionary<string, ProductData> mapGungems = new Dictionary<string, ProductData>();
		private Dictionary<string, ProductData> mapChests = new Dictionary<string, ProductData>();
		private Dictionary<string, ProductData> mapCorsairs = new Dictionary<string, ProductData>();
		private Dictionary<string, ProductData> mapPremiums = new Dictionary<string, ProductData>();
		private Dictionary<string, ProductData> mapOffers = new Dictionary<string, ProductData>();
		private Dictionary<string, ProductData> mapShips = new Dictionary<string, ProductData>();
		/// <summary>
		/// Keyed by GetShipId, so a ship_ product whose reward is not a ShipBuyReward gets key 0,
		/// and a second such product makes Dictionary.Add throw in Init.
		/// </summary>
		private Dictionary<int, ProductData> mapProdShips = new Dictionary<int, ProductData>();

		private InitStates initState;
		private PurchaseStates state;
		private IStoreController controller; // The Unity Purchasing system.
		private IExtensionProvider extensions;

		public List<ProductData> Products { get { return this.products; } }
		public List<ProductData> Silvers { get { return this.silvers; } }
		public List<ProductData> Golds { get { return this.golds; } }
		public List<ProductData> Gungems { get { return this.gungems; } }
		public List<ProductData> Ships { get { return this.ships; } }
		public List<ProductData> Chests { get { return this.chests; } }
		public List<ProductData> Corsairs { get { return this.corsairs; } }
		public List<ProductData> Premiums { get { return this.premiums; } }
		public List<ProductData> Offers { get { return this.offers; } }

		// Prefixes
		private const string IdStrSilver = "silver_";
		private const string IdStrGold = "gold_";
		private const string IdStrGungem = "gungem_";
		private const string IdStrShip = "ship_";
		private const string IdStrChest = "chest_";
		private const string IdStrPremium = "premium_";
		private const string IdStrCorsair = "corsair_";
		private const string IdStrOffer = "offer_";

		/// <summary>
		/// The product bought by the current Buy; ClearPurchase resets it to null.
		/// </summary>
		ProductData purchase;
		/// <summary>
		/// Ids delivered during init that still wait for a backend answer; OnWaitRestore holds init
		/// open until this list is empty.
		/// </summary>
		List<string> restoring = new List<string>();
		Action initOkCallback;
		Action initFailureCallback;
		Action purchaseOkCallback;
		Action purchaseFailureCallback;

		/// <summary>
		/// This lookup and the ones below return null for an unknown id.
		/// </summary>
		public ProductData GetData(string id)
		{
			ProductData prod = null;
			mapProducts.TryGetValue(id, out prod);
			return prod;
		}

		public ProductData GetSilver(string id)
		{
			ProductData prod = null;
			mapSilvers.TryGetValue(id, out prod);
			return prod;
		}

		public ProductData GetGold(string id)
		{
			ProductData prod = null;
			mapGolds.TryGetValue(id, out prod);
			return prod;
		}

		public ProductData GetGungem(string id)
		{
			ProductData prod = null;
			mapGungems.TryGetValue(id, out prod);
			return prod;
		}

		public ProductData GetChest(string id)
		{
			ProductData prod = null;
			mapChests.TryGetValue(id, out prod);
			return prod;
		}

		public ProductData GetCorsair(string id)
		{
			ProductData prod = null;
			mapCorsairs.TryGetValue(id, out prod);
			return prod;
		}

		public ProductData GetPremium(string id)
		{
			ProductData prod = null;
			mapPremiums.TryGetValue(id, out prod);
			return prod;
		}

		public ProductData GetOffer(string id)
		{
			ProductData prod = null;
			mapOffers.TryGetValue(id, out prod);
			return prod;
		}

		public ProductData GetShip(string id)
		{
			ProductData prod = null;
			mapShips.TryGetValue(id, out prod);
			return prod;
		}

		public ProductData GetProductByShip(int id)
		{
			ProductData prod = null;
			mapProdShips.TryGetValue(id, out prod);
			return prod;
		}

		/// <summary>
		/// Read only for the elapsed-time values in the log messages.
		/// </summary>
		private float initStartTS;

		public bool InitOk { get { return initState == InitStates.Ok; } }
		public bool InitNotOk { get { return !InitOk; } }
		private bool ReadyForInit { get { return initState == InitStates.Unknown; } }
		private bool NotReadyForInit { get { return !ReadyForInit; } }
		private bool InitInProgress { get { return initState == InitStates.InProgress; } }

		private bool StartedPurchase { get { return state == PurchaseStates.Started; } }
		private bool NotStartedPurchase { get { return !StartedPurchase; } }
		private bool IsSentPurchase { get { return state == PurchaseStates.Sent; } }
		private bool NotSentPurchase { get { return !IsSentPurchase; } }
		/// <summary>
		/// Restoring, Started and Sent block a new Buy.
		/// </summary>
		private bool ReadyForPurchase { get { return state == PurchaseStates.Unknown || state == PurchaseStates.Restored || state == PurchaseStates.Failed || state == PurchaseStates.Ok; } }
		private bool NotReadyForPurchase { get { return !ReadyForPurchase; } }
		private bool IsRestoring { get { return state == PurchaseStates.Restoring; } }
		private bool NotRestoring { get { return !IsRestoring; } }

		/// <summary>
		/// Runs the init callback right away but leaves initState at InProgress; it becomes Ok only
		/// in OnWaitRestore, so InitOk and Buy stay unavailable through the restore wait.
		/// </summary>
		private void SetInitOk()
		{
			CallInitOk();
		}

		private void SetInitFailure()
		{
			initState = InitStates.Failed;
			CallInitFailure();
		}

		private void CallInitFailure()
		{
			// The callback is taken and the fields are cleared before it runs, so it fires at most
			// once even if it starts more work on this object.
			var cb = initFailureCallback;
			ClearInit();
			if (cb != null)
				cb();
		}

		private void CallInitOk()
		{
			var cb = initOkCallback;
			ClearInit();
			if (cb != null)
				cb();
		}

		private void SetPurchaseOk()
		{
			state = PurchaseStates.Ok;
			CallPurchaseOk();
		}

		private void SetPurchaseFailure()
		{
			state = PurchaseStates.Failed;
			CallPurchaseFailure();
		}

		private void CallPurchaseOk()
		{
			var cb = purchaseOkCallback;
			ClearPurchase();
			if (cb != null)
				cb();
		}

		private void CallPurchaseFailure()
		{
			var cb = purchaseFailureCallback;
			ClearPurchase();
			if (cb != null)
				cb();
		}

		private void ClearInit()
		{
			initOkCallback = null;
			initFailureCallback = null;
		}

		/// <summary>
		/// Also hides the wait screen that Buy shows, so every path that ends a purchase removes
		/// it.
		/// </summary>
		private void ClearPurchase()
		{
			purchase = null;
			purchaseOkCallback = null;
			purchaseFailureCallback = null;
			App.UI.HideWait();
		}

		/// <summary>
		/// Coroutine: it builds the catalog, yields a frame, calls InProcess, then starts
		/// UnityPurchasing.Initialize; the result comes back later in OnInitialized or
		/// OnInitializeFailed, not from this method.
		/// </summary>
		public IEnumerator Init(Action ok, Action failure, Action InProcess)
		{
			if (NotReadyForInit)
			{
				throw new Exception(string.Format("Purchaser: Init() \"{0}\"", initState));
			}

			initStartTS = Time.realtimeSinceStartup;
			initState = InitStates.InProgress;
			initOkCallback = ok;
			initFailureCallback = failure;

			// Init Products
			foreach (var pl in App.Backend.Purchases)
			{
				// Each value of App.Backend.Purchases becomes one ProductData.
				ProductData data = new ProductData(pl.Value);
				switch (data.type)
				{
					case ProductType.Consumable:
					case ProductType.NonConsumable:
						break;
					default:
						// Subscriptions and any other store product type stop Init with an
						// exception.
						throw new System.NotSupportedException(string.Format("Unsupported Product Type \"{0}\" for Product \"{1}\"", data.type, data.id));
				}
				// Store ids must be unique across the whole catalog.
				if (mapProducts.ContainsKey(data.id))
				{
					throw new Exception(string.Format("Duplicate Purchaser Product Id \"{0}\"", data.id));
				}
				products.Add(data);
				mapProducts.Add(data.id, data);
			}

			if (products.Count == 0)
				throw new Exception(string.Format("Purchaser Products is Empty"));

			// Sorting first makes every category list, and therefore offers[0] and offers[1],
			// follow item.Sort.
			products.Sort((l, r) => { return l.item.Sort.CompareTo(r.item.Sort); });
			for (int i = 0, cnt = products.Count; i < cnt; i++)
			{
				ProductData pData = products[i];

				if (pData.id.StartsWith(IdStrSilver))
				{
					silvers.Add(pData);
					mapSilvers.Add(pData.id, pData);
				}

				if (pData.id.StartsWith(IdStrGold))
				{
					golds.Add(pData);
					mapGolds.Add(pData.id, pData);
				}

				if (pData.id.StartsWith(IdStrGungem))
				{
					gungems.Add(pData);
					mapGungems.Add(pData.id, pData);
				}

				if (pData.id.StartsWith(IdStrChest))
				{
					chests.Add(pData);
					mapChests.Add(pData.id, pData);
				}

				if (pData.id.StartsWith(IdStrCorsair))
				{
					corsairs.Add(pData);
					mapCorsairs.Add(pData.id, pData);
				}

				if (pData.id.StartsWith(IdStrPremium))
				{
					premiums.Add(pData);
					mapPremiums.Add(pData.id, pData);
				}

				if (pData.id.StartsWith(IdStrOffer))
				{
					offers.Add(pData);
					mapOffers.Add(pData.id, pData);
				}

				if (pData.id.StartsWith(IdStrShip))
				{
					ships.Add(pData);
					mapShips.Add(pData.id, pData);
					mapProdShips.Add(pData.GetShipId(), pData);
				}
			}

			// Init Offers
			{
				// At least two offer_ products are required; the first two in sort order get the
				// Offer1 and Offer2 windows from Settings.
				if (offers.Count < 2)
				{
					throw new Exception(string.Format("Offer Products Not Found"));
				}

				offers[0].SetDateTimes(Settings.Inst.Offer1Starts.DateTimeUTC, Settings.Inst.Offer1Ends.DateTimeUTC);
				offers[1].SetDateTimes(Settings.Inst.Offer2Starts.DateTimeUTC, Settings.Inst.Offer2Ends.DateTimeUTC);
			}

			yield return null;

			// InProcess is called without a null check, so the caller must pass a delegate.
			InProcess();

			// Init
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (var pl in mapProducts)
			{
				// Products are registered only by their general id, which is why OnInitialized
				// expects the store-specific id to equal it.
				builder.AddProduct(pl.Value.id, pl.Value.type);
			}

			Debug.LogFormat("Purchaser: Init()");
			UnityPurchasing.Initialize(this, builder);

			yield return null;
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			Debug.Log("Purchaser: Init Ok");

			this.controller = controller;
			this.extensions = extensions;

			for (int i = 0; i < products.Count; i++)
			{
				ProductData data = products[i];
				// Every product was registered in Init, so the lookup is expected to find each
				// one.
				Product prod = controller.products.WithID(data.id);

				// A product with a different store specific id stops initialization.
				if (prod.definition.id != prod.definition.storeSpecificId)
				{
					Debug.LogWarningFormat("Purchaser: Product \"{0}\" Has Different Store Specific Id \"{1}\"", data.id, prod.definition.storeSpecificId);
					SetInitFailure();
					return;
				}

				data.prod = prod;
			}

			Debug.LogWarningFormat("Purchaser: OnInitialized(): OK {0}", UnityEngine.Time.realtimeSinceStartup - initStartTS);
			Debug.LogWarningFormat("Purchaser: OnInitialized(): Waiting Restore");
			SetInitOk();
			// Gives the store 3 seconds to replay unfinished transactions; ProcessPurchase treats
			// them as restores because initState is still InProgress.
			WaitRestore(3);
		}

		private void WaitRestore(float time)
		{
			Boot.WaitTime(time, OnWaitRestore);
		}

		/// <summary>
		/// While restores wait for the backend, this checks again every second before finishing
		/// init. Example: two restored ids answered 4.5 s after OnInitialized are seen at the
		/// checks at 3 s and 4 s, and init becomes Ok at about 5 s.
		/// </summary>
		private void OnWaitRestore()
		{
			Debug.LogWarningFormat("Purchaser: OnWaitRestore(): {0}", UnityEngine.Time.realtimeSinceStartup - initStartTS);
			if (IsRestoring)
			{
				if (restoring.Count > 0)
				{
					Debug.LogWarningFormat(string.Format("Purchaser: OnInitialized(): Restoring {0}. Waiting more...", restoring.Count));
					WaitRestore(1);
					return;
				}

				// Restored counts as ready, so Buy is allowed after a restore.
				state = PurchaseStates.Restored;
			}

			initState = InitStates.Ok;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.LogFormat("Purchaser: Init Failed \"{0}\"", error.ToString());

			string EventName = "PurchaserInitError";
			App.Analytics?.DebugEvent(EventName, error.ToString());
			App.Analytics?.ForceSend();

			SetInitFailure();
		}

		/// <summary>
		/// Refuses when init is not Ok or a purchase is in progress, calling failure synchronously;
		/// otherwise it stores the callbacks, marks Started and shows the wait screen until
		/// ClearPurchase.
		/// </summary>
		public void Buy(ProductData data, Action ok, Action failure = null)
		{
			if (InitNotOk)
			{
				Debug.LogWarningFormat("Purchaser: Buy(): Init Not Ok \"{0}\"", data.id);
				if (failure != null)
					failure();
				return;
			}

			if (NotReadyForPurchase)
			{
				// Example: Buy pressed in the process of prior purchase
				Debug.LogErrorFormat("Purchaser: Buy(): Not Ready for Purchase: state \"{0}\" product \"{1}\"", state, data.id);
				if (failure != null)
					failure();
				return;
			}

			// Save
			purchase = data;
			purchaseOkCallback = ok;
			purchaseFailureCallback = failure;

			// Start
			state = PurchaseStates.Started;
			App.UI.ShowWait();

			// Buy the consumable product using its general identifier. Expect a response either 
			// through ProcessPurchase or OnPurchaseFailed asynchronously.
			Debug.LogFormat("Purchaser: Initiate Purchase \"{0}\"", purchase.id);
			// data.prod was set in OnInitialized; the answer arrives in ProcessPurchase or
			// OnPurchaseFailed.
			controller.InitiatePurchase(data.prod);
		}

		/// <summary>
		/// The failed product is not compared with the current purchase; the stored failure
		/// callback fires in any case.
		/// </summary>
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			Debug.LogWarningFormat("Purchaser: Purchase \"{0}\" Failed \"{1}\"", product.definition.storeSpecificId, failureReason);

			string EventName = "PurchaseFailure";
			Dictionary<string, object> param = new Dictionary<string, object>()
			{
				{ "product", product.definition.storeSpecificId },
				{ "reason", failureReason.ToString() },
			};
			App.Analytics?.DebugEvent(EventName, param);
			App.Analytics?.ForceSend();

			SetPurchaseFailure();
		}

		/// <summary>
		/// Two modes: during init every delivered product is queued as a restore; afterwards only a
		/// purchase started by Buy is handled, and any other is left Pending so the store offers it
		/// again later. The id checked and sent is the bought product's id.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			var productId = args.purchasedProduct.definition.id;
			var oldProductId = productId;

			if (InitInProgress)
			{
				// Restoring
				Debug.LogWarningFormat("Restoring {0} \"{1}\"", Time.realtimeSinceStartup - initStartTS, productId);
				restoring.Add(productId);
				state = PurchaseStates.Restoring;
			}
			else
			{
				if (NotStartedPurchase)
				{
					// Unknown purchase received
					Debug.LogWarningFormat("Purchaser: ProcessPurchase(): \"{0}\" Not Started Purchase State \"{1}\"", productId, state);
					return PurchaseProcessingResult.Pending;
				}

				productId = purchase.id;
			}

			Debug.LogWarningFormat("Purchaser: ProcessPurchase(): \"{0}\" State \"{1}\"", oldProductId, state);

			// Parses the receipt and searches for an entry whose productID matches. It is accepted
			// only if that entry is a GooglePlayReceipt, whose purchaseToken becomes the value
			// sent to the backend. An empty result, a non-Google entry or any exception leaves
			// valid false.
			string receipt = string.Empty;
			bool valid = true;
			var validator = new CrossPlatformValidator(
				UnityEngine.Purchasing.Security.GooglePlayTangle.Data(),
				UnityEngine.Purchasing.Security.AppleTangle.Data(),
				Application.identifier);
			try
			{
				Debug.LogFormat("Purchaser: Validating Receipt...");
                var rec = args.purchasedProduct.receipt;
                Debug.LogError("Raw Receipt Length = " + (rec != null ? rec.Length : 0));
                var result = validator.Validate(args.purchasedProduct.receipt);
                Debug.LogFormat("Purchaser: Receipt is valid. Checking product ids...");
                valid = false;
                bool found = false;
                for (int i = 0; i < result.Length; i++)
                {
                    IPurchaseReceipt r = result[i];
                    if (r.productID == productId)
                    {
                        found = true;
                        GooglePlayReceipt gp = r as GooglePlayReceipt;
                        valid = gp != null;
                        if (valid)
                        {
                            Debug.LogError(string.Format("Deserialized! Fields: transactionID = {0}, productID = {1}, packageName = {2}, purchaseState = {3}", gp.transactionID, gp.productID, gp.packageName, gp.purchaseState));
                            receipt = gp.purchaseToken;
                            break;
                        }
                        else
                        {
                            Debug.LogWarningFormat("Purchaser: Validation Failed: Found Receipt Is Not GooglePlayReceipt");
                        }
                        break;
                    }
                }

                if (!valid)
                {
                    if (!found)
                        Debug.LogWarningFormat("Purchaser: Validation Failed: Receipt \"{0}\" Not Found", productId);
                }
			}
			catch (Exception exc)
			{
				Debug.LogWarningFormat("Purchaser: Receipt Invalid: {0}", exc);
				valid = false;
			}
            if (!valid)
			{
				// A rejected receipt fires the failure callbacks and returns Complete, so the
				// store closes the transaction and the backend is never called.
				SetPurchaseFailure();
				return PurchaseProcessingResult.Complete;
			}

			// During a restore the state stays Restoring so OnWaitRestore keeps waiting.
			if (NotRestoring)
			{
				state = PurchaseStates.Sent;
			}

			Debug.LogFormat("Purchaser: Sending To Backend \"{0}\"", productId);
			App.Backend.Purchase(productId, receipt, OnBackendPurchaseOk, OnBackendPurchaseFailure);

			// Left Pending until the backend answers; OnBackendPurchaseOk confirms consumables.
			return PurchaseProcessingResult.Pending;
		}

		/// <summary>
		/// For a restore it drops the id from the waiting list; for a live purchase it requires the
		/// id to match. In any other state it logs and returns without confirming. It then records
		/// the donation time, stores the id in Settings and confirms consumables; callbacks and
		/// analytics run only for live purchases.
		/// </summary>
		private void OnBackendPurchaseOk(string productId)
		{
			Debug.LogFormat("Purchaser: OnBackendPurchaseOk(): \"{0}\"", productId);
			if (IsRestoring)
			{
				int idx = restoring.IndexOf(productId);
				if (idx < 0)
				{
					Debug.LogErrorFormat("Purchaser: OnBackendPurchaseOk(): Restoring Product Not Found \"{0}\"", productId);
					// On Product Not Found go on ignoring Ok Operation
				}
				else
				{
					restoring.RemoveAt(idx);
				}
			}
			else if (IsSentPurchase)
			{
				if (productId != purchase.id)
				{
					Debug.LogErrorFormat("Purchaser: OnBackendPurchaseOk(): Invalid Product \"{0}\", expected \"{1}\"", productId, purchase.id);
					SetPurchaseFailure();
					return;
				}
			}
			else
			{
				Debug.LogErrorFormat("Purchaser: OnBackendPurchaseOk(): \"{0}\": Unsupported State: \"{1}\"", productId, state);
				return;
			}

			Debug.LogFormat("Purchaser: Confirming \"{0}\"", productId);

			Debug.Log("Purchaser OnBackendPurchaseOk(): Updating player statistics by donation time");
			// Stamps the player's statistics with the backend's current time as the last donation.
			App.Backend?.PlayerData?.Change<Warship.Models.State.Statistics>(@"statistics", (statistics) =>
			{
				statistics.LastDonate = App.Backend.PlayerData.Now;
				return statistics;
			});

			var productData = GetData(productId);
			if (productData != null)
			{ // Fix for real money chests
				Settings.Inst.AddToPurchasesList(productData.id);

				switch (productData.type)
				{
					case ProductType.NonConsumable:
						break;
					case ProductType.Consumable:
						// Only consumables are confirmed; NonConsumable transactions are left as
						// they are.
						controller.ConfirmPendingPurchase(productData.prod);
						break;
				}
			}
			else
				Debug.LogError("Purchaser OnBackendPurchaseOk(): Product " + productId + " ProductData is not found! Does it exist in products?");

			if (NotRestoring)
			{
				if (productData != null)
				{
					App.Analytics.Purchase(productData.isoCurrencyCode, productData.localizedPrice.ToString());
					AnalyticsData.Purchase(productData);
				}
				SetPurchaseOk();
			}
		}

		/// <summary>
		/// A restore failure just removes the id from the waiting list; the transaction stays
		/// pending in the store. A live failure with a matching id fires the failure callbacks; a
		/// mismatch is only logged and the state stays Sent.
		/// </summary>
		private void OnBackendPurchaseFailure(string productId)
		{
			Debug.LogFormat("Purchaser: OnBackendPurchaseFailure(): \"{0}\"", productId);

			if (IsRestoring)
			{
				int idx = restoring.IndexOf(productId);
				if (idx < 0)
				{
					Debug.LogErrorFormat("Purchaser: OnBackendPurchaseFailure(): Restoring Product Not Found \"{0}\"", productId);
					return;
				}
				restoring.RemoveAt(idx);
				// Ignore Failure on Restore
				return;
			}

			if (IsSentPurchase)
			{
				if (productId != purchase.id)
				{
					Debug.LogErrorFormat("Purchaser: OnBackendPurchaseFailure(): Invalid Product \"{0}\", expected \"{1}\"", productId, purchase.id);
					return;
				}
				SetPurchaseFailure();
				return;
			}

			Debug.LogErrorFormat("Purchaser: OnBackendPurchaseFailure(): \"{0}\": Unsupported State: \"{1}\"", productId, state);
		}
	}
}
