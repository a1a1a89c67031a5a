/*
 * Popup shown after a ship purchase, with the ship's icon and class sprite, its name, and an
 * optional spare-parts line. OK and the hardware back button both close it, open the main menu,
 * switch to the Port tab and select the bought ship.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIPopUpBuyShipSuccess : BaseUICloseable
    {
        [SerializeField]
        private Tapper okButton;

        [SerializeField]
        private Image _shipImage;

        [SerializeField]
        private Image _shipClassImage;

        [SerializeField]
        private Text _shipNameText;

        [SerializeField]
        private Text sparePartsText;

        [SerializeField]
        private RectTransform spare;

        [SerializeField]
        private RectTransform next;

        private int shipId;

        /// <summary>
        /// Localization key of a format whose two placeholders take parts and wood.
        /// </summary>
        private static string SPARE_PARTS_FORMAT = "popup_buy_ship_success_spare_parts";

        public void Init(int shipId, string parts, string wood)
        {
            this.shipId = shipId;
            _shipImage.sprite = App.ViewData.ShipIcon(shipId);

            var shipCategory = App.Backend.Ships[shipId].Category;
            Sprite ShipCategory = App.ViewData.ShipType(shipCategory).right;

            _shipClassImage.sprite = ShipCategory;
            // The class icon is set to its native size before being placed next to the name.
            _shipClassImage.SetNativeSize();

            string shipName = App.Backend.Ships[shipId].Name;
            _shipNameText.text = shipName;

            // Moves the class icon left by 37 plus half the name width at 15 units per character,
            // using integer division, e.g. 10 characters gives -37 - 75 = -112.
            _shipClassImage.rectTransform.anchoredPosition = new Vector2(-37 - 15 * shipName.Length / 2, _shipClassImage.rectTransform.anchoredPosition.y);

            // The spare-parts rows appear only when both parts and wood are non-empty.
            if (string.IsNullOrEmpty(parts) || string.IsNullOrEmpty(wood))
            {
                spare.gameObject.SetActive(false);
                next.gameObject.SetActive(false);
            }
            else
            {
                spare.gameObject.SetActive(true);
                next.gameObject.SetActive(true);

                var format = Boot.Localization.Get(SPARE_PARTS_FORMAT);
                sparePartsText.text = string.Format(format, parts, wood);
            }
        }

        protected override void OnSpawn()
        {
            App.UIManager.Bind(okButton, UIEnums.UIPopUpBuyShipSuccess_OkButton, ClickOnOk);
        }

        /// <summary>
        /// Hides first, then shows the main menu, so that shipsPanel is reached once the menu is
        /// opened.
        /// </summary>
        private void ClickOnOk()
        {

            Hide();

            App.UI.ShowMainMenu();
            App.UI.MainMenu.shipsPanel.ForceTab(MainMenuTabs.TabsIndex.Port);
            App.UI.MainMenu.shipsPanel.ForceToggleItem(shipId);
        }

        protected override void HandleHardwareBackButton(object sender, FlagEventArgs e)
        {
            // A set flag means another listener has already handled the press; setting it here
            // claims the press.
            if (e.flag)
                return;

            e.flag = true;
            ClickOnOk();
        }

        /// <summary>
        /// Unbinds the OK button that OnSpawn bound.
        /// </summary>
        protected override void OnDespawn()
        {
            App.UIManager.UnBind(UIEnums.UIPopUpBuyShipSuccess_OkButton);
        }
    }
}
