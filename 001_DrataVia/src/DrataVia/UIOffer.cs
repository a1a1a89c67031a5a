/*
 * Shows a bundle offer window. On show it takes either the newbie offer from BackendEx or the next
 * available offer from a rotation whose position is kept in PlayerPrefs. It fills the reward rows,
 * the price labels and the stats of the ship found among the rewards, and refreshes a countdown
 * every second for timed offers. OnSpawn has to run before any showing, because it builds the
 * sprite map, the localized formats and the row list that UpdateOffer and ClearItems use. A
 * purchase goes through App.Purchaser, and both the success and failure callbacks close the window
 * through App.UI.HideOffer.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Common.Models.Price;
using Common.Models.Reward;
using Warship.Models.Data.Ship;
using Warship.Models.Rewards;

namespace DrataVia
{
    public class UIOffer : BaseUICloseable
    {
        [Header("Text Fields")]

        public Text OfferTxt;
        public Text PriceTxt;
        public Text OldPriceTxt;

        [Header("Offers Items")]

        public GameObject StartKitItem;

        /// <summary>
        /// Parent for StartKitItem copies, one for each money or consumable reward.
        /// </summary>
        public Transform ScrollItems;

        [Header("Buttons")]

        public Tapper BuyButton;
        public Button BackButton;
        public Button CloseButton;

        [Header("Ship Info")]

        public Text ShipName;
        public Text ShipRank;

        [SerializeField]
        private Image shipRankIcon;

        public Text MainWeaponText;
        public Text SupportWeaponText;
        public Text StrenghtText;
        public Text DamageText;
        public Text SpeedText;
        public Text HandlingText;
        public Image offerImage;
        public Image leftFrame;

        /// <summary>
        /// Copied into mapImages by sprite name in OnSpawn, so offer.GetTemplate() must match one
        /// of these names.
        /// </summary>
        public List<Sprite> listImages;

        /// <summary>
        /// Searched by CardType to pick the left frame sprite, so Generic, Dutch and Halloween each
        /// need an entry here.
        /// </summary>
        public List<CardBack> listCard;

        /// <summary>
        /// Not reset between offers; the stat labels show whichever ship the latest processed
        /// "ship" reward assigned.
        /// </summary>
        private WarshipData _offerShipData;

        private Localization _localization;

        /// <summary>
        /// Format with one placeholder, filled with the hh:mm:ss countdown in UpdateTime.
        /// </summary>
        private string _descriptionLoc;

        /// <summary>
        /// Format filled with the offer bonus when the offer has no time span.
        /// </summary>
        private string profitNoTimerLoc;

        /// <summary>
        /// Reward rows created by this window; ClearItems destroys them all and empties the list.
        /// </summary>
        private List<GameObject> _offerItems;

        /// <summary>
        /// Offer currently on screen; OnSecondTick checks it for null before reading it.
        /// </summary>
        private ProductData offer;

        public Dictionary<string, Sprite> mapImages = new Dictionary<string, Sprite>();

        /// <summary>
        /// Callers set this before showing; OnShow reads it once and then resets it, so only the
        /// next showing uses the newbie offer.
        /// </summary>
        public bool isNewbie;

        protected override void OnSpawn()
        {

            // Dictionary.Add throws on a repeated key, so sprite names in listImages must be
            // unique.
            foreach (Sprite ima in listImages)
            {
                mapImages.Add(ima.name, ima);
            }

            _localization = Boot.Localization;
            // Subscribes so the formats are re-read on a language change, and calls the handler
            // once so they are ready before the first show.
            _localization.OnChanged += UpdateLocalization;
            UpdateLocalization();

            App.UIManager.Bind(BackButton, UIEnums.UIOffer_BackButton, Hide);
            App.UIManager.Bind(CloseButton, UIEnums.UIOffer_CloseButton, Hide);

            App.UIManager.Bind(BuyButton, UIEnums.UIOffer_OnBuy, OnBuy);

            _offerItems = new List<GameObject>();
        }

        private void OnBuy()
        {
            App.Purchaser.Buy(offer, OnSuccesfulPurchase, OnFailedPurchase);
        }

        private void OnFailedPurchase()
        {
            Debug.LogError($"Purchase of offer id = {offer.id} failed!");
            App.UI.HideOffer();
        }

        private void OnSuccesfulPurchase()
        {
            // Rewards are read again here to report each money reward to analytics.
            FacebookSDK.Purchased(offer);

            AndReward offerReward = offer.GetReward() as AndReward;
            List<Reward> rewards = offerReward?.Rewards;
            int count = rewards.Count;

            for (int i = 0; i < count; ++i)
            {
                // Only money rewards are reported; each becomes a MoneyPrice with its value
                // negated, e.g. a 500 reward becomes -500, and the window's object name is passed
                // last.
                if (rewards[i].Type == "money")
                {
                    MoneyReward reward = (MoneyReward)rewards[i];
                    MoneyPrice customPrice = new MoneyPrice()
                    {
                        Kind = reward.Kind,
                        Value = -reward.Value,
                        Type = reward.Type,
                    };

                    AnalyticsData.ChangeMoney($"inapp/{offer.id}", "inapp", customPrice, name);
                }
            }

            App.UI.HideOffer();
        }

        /// <summary>
        /// Looks up an offer sprite by template name and throws with that name when none matches.
        /// </summary>
        private Sprite GetOfferImage(string name)
        {
            Sprite result;
            if (!mapImages.TryGetValue(name, out result))
            {
                throw new System.Exception(string.Format("Offer Image \"{0}\" Not Found", name));
            }

            return result;
        }

        private void UpdateLocalization()
        {
            _descriptionLoc = _localization.Get(DESCRIPTION_TIME_KEY);
            profitNoTimerLoc = _localization.Get(DESCRIPTION_NO_TIME_KEY);
        }

        /// <summary>
        /// Rotates through offers: starts after the last shown index and stores the new index so
        /// the next opening moves on; before any offer was shown, the search starts at the first.
        /// </summary>
        private ProductData GetOfferNew()
        {
            // A key that was never stored gives -1, so the search in GetNextAvailableOfferIndex
            // begins at index 0.
            int lastOfferIndex = PlayerPrefs.GetInt(PLAYER_PREFS_LAST_BUNDLE_OFFER_INDEX, -1);
            int index = GetNextAvailableOfferIndex(lastOfferIndex);
            if (index == -1)
            {
                return null;
            }

            List<ProductData> offers = App.Purchaser.Offers;
            if (index > offers.Count || index < 0)
            {
                return null;
            }

            // Stored before display so that the next opening starts after this offer.
            PlayerPrefs.SetInt(PLAYER_PREFS_LAST_BUNDLE_OFFER_INDEX, index);

            // The frame follows the offer's position in the list: index 2 gets Dutch, index 3 gets
            // Halloween, and every other index gets Generic.
            CardBack.CardType bgKey = CardBack.CardType.Generic;
            if (index == 2)
                bgKey = CardBack.CardType.Dutch;
            if (index == 3)
                bgKey = CardBack.CardType.Halloween;
            leftFrame.sprite = listCard.Find((card) => card.Type == bgKey).CardSprite;

            return offers[index];
        }

        /// <summary>
        /// Steps forward in a circle from lastOfferIndex and returns the first offer whose
        /// condition holds and, if it has a time span, is inside it.
        /// </summary>
        private int GetNextAvailableOfferIndex(int lastOfferIndex)
        {
            List<ProductData> offers = App.Purchaser.Offers;

            // A stored index at or past the end of the list, which happens when the list has
            // shrunk, counts as never shown, so the search restarts at 0.
            if (lastOfferIndex >= offers.Count)
                lastOfferIndex = -1;

            int i = lastOfferIndex;
            int count = offers.Count;

            while (true)
            {
                ++i;

                if (i >= count)
                    i = 0;

                ProductData product = offers[i];
                bool show = product.GetConditionResult();
                // Only offers that have a time span are checked against it.
                if (product.HaveTimeSpan())
                    show &= product.IsInTimeSpan();

                if (show)
                    break;

                // Stops after wrapping back to the start; the last shown offer is tried last, so it
                // is shown again when it is the only one available. With 3 offers and last = 1, it
                // tries 2, then 0, then 1, then gives up.
                if (i == lastOfferIndex)
                {
                    i = -1;
                    break;
                }
            }

            return i;
        }

        /// <summary>
        /// Old rows are cleared first so that reopening does not add rows to the previous ones. The
        /// newbie path takes its offer from the backend with a Generic frame and does not advance
        /// the stored rotation index.
        /// </summary>
        private void UpdateOffer(bool newbie = false)
        {
            ClearItems();

            if (newbie)
            {
                offer = BackendEx.GetOffer();
                leftFrame.sprite = listCard.Find((card) => card.Type == CardBack.CardType.Generic).CardSprite;
            }
            else
            {
                offer = GetOfferNew();
            }

            // When no offer is found the window closes right away, and nothing below reads the
            // null offer.
            if (offer == null)
            {
                App.UI.HideOffer();
                return;
            }

            AndReward offerReward = offer.GetReward() as AndReward;
            List<Reward> rewards = offerReward?.Rewards;
            int count = rewards.Count;

            offerImage.sprite = GetOfferImage(offer.GetTemplate());

            // Money and consumable rewards use the same row prefab, filled with the icon named by
            // Kind and the amount.
            for (int i = 0; i < count; i++)
            {
                if (rewards[i].Type == "money")
                {
                    string kind = (rewards[i] as MoneyReward).Kind;
                    int value = (rewards[i] as MoneyReward).Value;
                    GameObject item = Instantiate(StartKitItem, ScrollItems);
                    _offerItems.Add(item);
                    item.GetComponent<StarterKitUnit>().Init(App.ViewData.GetNamedIcon(kind), value);
                }

                if (rewards[i].Type == "consumable")
                {
                    string kind = (rewards[i] as ConsumableReward).Kind;
                    int value = (rewards[i] as ConsumableReward).Value;
                    GameObject item = Instantiate(StartKitItem, ScrollItems);
                    _offerItems.Add(item);
                    item.GetComponent<StarterKitUnit>().Init(App.ViewData.GetNamedIcon(kind), value);
                }

                if (rewards[i].Type == "ship")
                {
                    // The model number indexes App.Backend.Ships; with several ship rewards the
                    // last one wins.
                    int shipModel = ((ShipBuyReward)rewards[i]).Model;
                    _offerShipData = App.Backend.Ships[shipModel];
                }
            }

            // The cast drops the fraction, e.g. 4.99 becomes 4; CalculateBonus then adds the bonus
            // to give the crossed-out old price.
            int basePrice = (int)offer.localizedPrice;
            int bonus = offer.GetBonus();

            OldPriceTxt.text = basePrice.CalculateBonus(bonus).ToString();
            PriceTxt.text = offer.localizedPriceString;

            ShipName.text = _offerShipData.Name;
            ShipRank.text = _offerShipData.Rank.GetRankText();
            shipRankIcon.sprite = App.ViewData.ShipType(_offerShipData.Category).right;

            // Total cannons across all four firing sectors.
            int cannonsCount =
                  (int)_offerShipData.FiringSectors.Back.CannonCount
                + (int)_offerShipData.FiringSectors.Front.CannonCount
                + (int)_offerShipData.FiringSectors.Left.CannonCount
                + (int)_offerShipData.FiringSectors.Right.CannonCount;

            float ft36Damage = (float)_offerShipData.Main.Ft36.Damage[0].Value;
            int cannonsPerSector = (int)_offerShipData.FiringSectors.Left.CannonCount;
            float ft36Reload = (float)_offerShipData.Main.Ft36.Reload[0].Value;

            MainWeaponText.text = cannonsCount.ToString();
            SupportWeaponText.text = _offerShipData.Support.Count.ToString();
            StrenghtText.text = _offerShipData.Hull.Levels[0].Health.ToString();
            // Left-sector cannons times first-level damage times 10, divided by reload plus 2 and
            // rounded, e.g. 10 cannons, damage 5, reload 8 gives 500/10 = 50.
            DamageText.text = Mathf.Round(cannonsPerSector * ft36Damage * 10f / (ft36Reload + 2f)).ToString();
            SpeedText.text = _offerShipData.Sail[0].MaxSpeed.ToString();
            // TurnTime divided by 1000 and rounded to one decimal, e.g. 3260 gives 3.3.
            HandlingText.text = System.Math.Round((
                _offerShipData.Handweel[0].TurnTime / 1000f),
                1).ToString();

            // Timed offers show the countdown; other offers show the bonus text.
            if (offer.HaveTimeSpan())
                UpdateTime();
            else
            {
                int profit = offer.GetBonus();
                OfferTxt.text = string.Format(profitNoTimerLoc, profit);
            }
        }

        /// <summary>
        /// Closes the window once a timed offer leaves its window. Otherwise it writes the
        /// remaining time from its Hours, Minutes and Seconds components only, so 1 day 2 h 5 min
        /// shows 02:05:00.
        /// </summary>
        private void UpdateTime()
        {
            if (!offer.HaveTimeSpan())
                return;

            if (offer.HaveTimeSpan() && !offer.IsInTimeSpan())
            {
                App.UI.HideOffer();
                return;
            }

            System.TimeSpan time = offer.GetTimeLeft();
            int profit = offer.GetBonus();

            string timeString = $"{time.Hours:D2}:{time.Minutes:D2}:{time.Seconds:D2}";

            OfferTxt.text = string.Format(_descriptionLoc, timeString);
        }

        /// <summary>
        /// Throws rather than opening with nothing to show when the availability check for the
        /// chosen path fails; the per-second tick is subscribed only after the offer has been
        /// filled.
        /// </summary>
        protected override void OnShow()
        {
            if (isNewbie)
            {
                if (!BackendEx.IsOfferAvailable())
                    throw new System.Exception("Showing UIOffer Without Offer");
            }
            else
            {
                if (!BackendEx.CheckOffersAvailability())
                    throw new System.Exception("Showing UIOffer Without Offer");
            }

            UpdateOffer(isNewbie);
            isNewbie = false;
            Boot.OnSecondTick += OnSecondTick;
        }

        private void OnSecondTick(int second)
        {
            if (offer != null && offer.HaveTimeSpan())
                UpdateTime();
        }

        /// <summary>
        /// Unsubscribes the tick, so UpdateTime stops while the window is hidden.
        /// </summary>
        protected override void OnHide()
        {
            Boot.OnSecondTick -= OnSecondTick;
            ClearItems();
        }

        private void ClearItems()
        {
            _offerItems.ForEach(Destroy);
            _offerItems.Clear();
        }

        private const string DESCRIPTION_TIME_KEY = "starter_kit_description_time";
        private const string DESCRIPTION_NO_TIME_KEY = "bank_sales_bonus";

        /// <summary>
        /// PlayerPrefs key that holds the index of the last rotated offer shown.
        /// </summary>
        private const string PLAYER_PREFS_LAST_BUNDLE_OFFER_INDEX = "lastOfferIndex";
    }
}
