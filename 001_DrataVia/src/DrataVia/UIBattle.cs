/*
 * Drives the in-battle HUD. It chooses which control scheme is visible and forwards ability and
 * ammo clicks to the event system or to the player. It also shows a broadside reload fill, a
 * speedometer, the sail mode and a row of target-lock buttons. OnSpawn wires listeners and seeds
 * reload times, while OnShow resets the HUD each time it appears and subscribes to the next match
 * start. The active control's MoveHelper is deactivated when a control is selected and reactivated
 * on match start or when the battle settings window closes. Target buttons are kept in a
 * dictionary keyed by ship and synced by UpdateTargetButtons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace DrataVia
{
    public class UIBattle : BaseUI
    {
        [SerializeField] private UIAmmoTypePanel _ammoPanel;

        [SerializeField] private UIAbility repairSails;
        [SerializeField] private UIAbility speedBuff;
        [SerializeField] private UIAbility repairHulls;
        [SerializeField] private Transform sailsModes;
        [SerializeField] private UIDamage damage;
        [SerializeField] private UIWindIndicators windIndicators;

        [SerializeField] private Transform[] _controls;
        [SerializeField] private Transform _wheelRoot;
        [SerializeField] private Transform _wheelCenter;
        [SerializeField] private UIDraggHandler _draggHandler;

        [SerializeField] private Image _fillImage;

        [SerializeField] private Button _tutorMoveBtn;
        [SerializeField] private Button _tutorSteerBtn;
        [SerializeField] private Button _tutorFireBtn;
        [SerializeField] private Button _tutorZoomBtn;
        [SerializeField] private Button _tutorHullBtn;
        [SerializeField] private Button _tutorSailsBtn;
        [SerializeField] private Button _tutorOpenAmmoBtn;
        [SerializeField] private Button _tutorSelectChainsBtn;
        [SerializeField] private Button _tutorSelectBombsBtn;
        [SerializeField] private Button _tutorSelectCoreBtn;

        [SerializeField] private Transform _buffs;
        [SerializeField] private Transform _fire;
        [SerializeField] private Transform _zoom;
        [SerializeField] private Text speedValueText;

        [SerializeField] private HorizontalLayoutGroup targetsPanel;
        [SerializeField] private UIBattleTargetButton targetButtonPrefab;

        [SerializeField] private GameObject moveControls;

        /// <summary>
        /// Per-broadside reload window in Time.time seconds; UpdateScope maps the current time
        /// between start and end onto the fill image.
        /// </summary>
        private Dictionary<Broadside, float> broadsideCoolDownTimeStartValues = new Dictionary<Broadside, float>();
        private Dictionary<Broadside, float> broadsideCoolDownTimeEndValues = new Dictionary<Broadside, float>();
        private Ship lockedTargetShip;

        /// <summary>
        /// Holds one button per ship currently offered as a target; UpdateTargetButtons keeps its
        /// keys equal to the list it receives.
        /// </summary>
        private Dictionary<Ship, UIBattleTargetButton> targetsDict = new Dictionary<Ship, UIBattleTargetButton>();


        public UIAbility RepairSails => repairSails;

        public UIAbility SpeedBuff => speedBuff;

        public UIAbility RepairHulls => repairHulls;

        public UIWindIndicators WindIndicators => windIndicators;

        public void ShowBuffs(bool showBuffs)
        {
            _buffs.gameObject.SetActive(showBuffs);
        }

        public void ShowFireButton(bool showFire)
        {
            _fire.gameObject.SetActive(showFire);
        }

        public void ShowZoomButton(bool showZoom)
        {
            _zoom.gameObject.SetActive(showZoom);
        }

        public void ShowMoveControls(bool controls)
        {
            moveControls.SetActive(controls);
        }

        /// <summary>
        /// Every tutorial button except zoom is bound with an empty action; zoom raises ZoomBtn.
        /// </summary>
        protected override void OnSpawn()
        {
            App.BattleInput.Activate += OnActivateControl;

            App.UIManager.Bind(_tutorMoveBtn, UIEnums.UIBattle_moveBtn_tutor, () => { }, 0, () => true);
            App.UIManager.Bind(_tutorSteerBtn, UIEnums.UIBattle_rotateBtn_tutor, () => { }, 0, () => true);
            App.UIManager.Bind(_tutorFireBtn, UIEnums.UIBattle_fireBtn_tutor, () => { }, 0, () => true);
            App.UIManager.Bind(_tutorZoomBtn, UIEnums.UIBattle_zoomBtn_tutor, () =>
            {
                App.EventsManager.Raise(EventLogic.ZoomBtn);
            }, 0, () => true);
            App.UIManager.Bind(_tutorSelectBombsBtn, UIEnums.UIBattle_bombsBtn_tutor, () => { }, 0, () => true);
            App.UIManager.Bind(_tutorOpenAmmoBtn, UIEnums.UIBattle_chooseBtn_tutor, () => { }, 0, () => true);
            App.UIManager.Bind(_tutorHullBtn, UIEnums.UIBattle_hullsBtn_tutor, () => { }, 0, () => true);
            App.UIManager.Bind(_tutorSelectChainsBtn, UIEnums.UIBattle_chainsBtn_tutor, () => { }, 0, () => true);
            App.UIManager.Bind(_tutorSailsBtn, UIEnums.UIBattle_sailsBtn_tutor, () => { }, 0, () => true);
            App.UIManager.Bind(_tutorSelectCoreBtn, UIEnums.UIBattle_coreBtn_tutor, () => { }, 0, () => true);
            _ammoPanel.OnTypeChanged += ChangePlayerAmmo;

            repairSails.Button.onClick.AddListener(OnRepairSailsClick);
            repairHulls.Button.onClick.AddListener(OnRepairHullClick);
            speedBuff.Button.onClick.AddListener(OnSpeedBuff);

            // Must run before UpdateScope is called, since UpdateScope indexes both dictionaries
            // by broadside without checking the key.
            InitCoolDownTimeValues();
        }

        /// <summary>
        /// Re-applies the input scheme, which deactivates the new control's MoveHelper, then
        /// activates that helper again right away because the settings window has closed.
        /// </summary>
        private void OnCloseBattleSettings(object sender, System.EventArgs e)
        {
            UpdateControls();
            var helper = this._currentControl.GetComponent<MoveHelper>();
            if (helper)
            {
                helper.Activate();
            }
        }

        protected override void OnShow()
        {
            UpdateControls();

            damage.Reset();
            _ammoPanel.Init();
            // Subscribed on every show; OnMatchStarted removes itself, so only the first match
            // start after each show is handled.
            App.Match.MatchStarted += OnMatchStarted;
            ResetScope();

            speedBuff.ResetCooldown();
            repairHulls.ResetCooldown();
            repairSails.ResetCooldown();
            // Mode 0 leaves only the first child of sailsModes visible.
            SetSpeedMode(0);

            // Destroys every target button left over from the previous battle.
            foreach (Transform child in targetsPanel.transform)
                Destroy(child.gameObject);
        }

        private void UpdateControls()
        {
            // The current input enum value is used directly as an index into _controls.
            SelectControl((int) App.BattleInput.CurrentInput);
        }

        private void OnMatchStarted(object sender, System.EventArgs e)
        {
            App.Match.MatchStarted -= OnMatchStarted;

            var helper = this._currentControl.GetComponent<MoveHelper>();
            if (helper)
            {
                helper.Activate();
            }
        }

        private void OnActivateControl(object sender, EventArgsGeneric<bool> e)
        {
            // SendMessage with DontRequireReceiver calls SelectActive or SelectNonActive on the
            // current control's scripts and does nothing if none of them defines it.
            var methodName = e.Object1 ? "SelectActive" : "SelectNonActive";
            _currentControl.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }

        private Transform _currentControl;

        /// <summary>
        /// Shows only the control at idx and hides the rest; if idx is outside the array, all are
        /// hidden and _currentControl keeps its previous value.
        /// </summary>
        private void SelectControl(int idx)
        {
            for (var i = 0; i < _controls.Length; i++)
            {
                _controls[i].gameObject.SetActive(i == idx);
                if (i == idx)
                {
                    this._currentControl = _controls[i];

                    var helper = this._currentControl.GetComponent<MoveHelper>();
                    if (helper != null)
                    {
                        // The helper stays off until a match start or the settings window closing
                        // activates it.
                        helper.DeActivate();
                    }

                    // helper is null here when the control has no MoveHelper.
                    App.BattleInput.InitInput(_draggHandler, helper);
                }
            }
        }

        protected override void OnHide()
        {
            _ammoPanel.Deinit();
        }

        private void ChangePlayerAmmo(CannonballType type)
        {
            var player = App.PlayersHolder.SelfPlayer;
            if (player != null)
            {
                player.SetAmmoType(type);
            }
        }

        public void SetBombs(int val)
        {
            _ammoPanel.SetBombs(val);
        }

        /// <summary>
        /// Alpha 0 hides the image, and clearing raycastTarget stops it from receiving pointer
        /// clicks, so a disabled button is both invisible and unclickable.
        /// </summary>
        private void SetButton(Button button, bool enabled)
        {
            var image = button.GetComponent<Image>();
            image.color = enabled ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
            image.raycastTarget = enabled;
        }

        /// <summary>
        /// Activates the child at index mode and hides the others; for example, mode 2 with four
        /// children shows only the third.
        /// </summary>
        public void SetSpeedMode(int mode)
        {
            for (var i = 0; i < sailsModes.childCount; i++)
                sailsModes.GetChild(i).gameObject.SetActive(i == mode);
        }

        private void OnRepairSailsClick()
        {
            App.EventsManager.Raise(EventLogic.RepairSails);
        }

        private void OnRepairHullClick()
        {
            App.EventsManager.Raise(EventLogic.RepairHull);
        }

        private void OnSpeedBuff()
        {
            Debug.Log(">>>>>>>>>>>>>> SPEED!!!");
            App.EventsManager.Raise(EventLogic.SpeedBuff);
        }

        public void ShowDamage()
        {
            damage.ShowDamage(0.5f);
        }

        public void Initialize()
        {

            App.UI.SettingsBattle.Closed += this.OnCloseBattleSettings;
        }

        public void UpdateScope(WeaponSector weaponSector)
        {
            // InverseLerp clamps to the range 0 to 1: with start 10, end 14 and Time.time 12 the
            // fill is 0.5, and at or after 14 it is 1.
            _fillImage.fillAmount = Mathf.InverseLerp(broadsideCoolDownTimeStartValues[weaponSector.Type],
                broadsideCoolDownTimeEndValues[weaponSector.Type], Time.time);
        }

        public void UpdateSpeedometer(float speed)
        {
            var speedStr = string.Format("{0:F1}", speed);
            speedValueText.text = speedStr;
        }

        private void ResetScope()
        {
            _fillImage.fillAmount = 1;
        }

        /// <summary>
        /// Overwrites any earlier window for that side; UpdateScope compares the values against
        /// Time.time.
        /// </summary>
        public void AddCooldown(Broadside side, float startTime, float endTime)
        {
            broadsideCoolDownTimeStartValues[side] = startTime;
            broadsideCoolDownTimeEndValues[side] = endTime;
        }

        private void InitCoolDownTimeValues()
        {
            // Start is set just before end so UpdateScope shows a full fill at once;
            // Dictionary.Add throws if a key already exists, so a second call on the same instance
            // would fail.
            foreach (Broadside side in System.Enum.GetValues(typeof(Broadside)))
            {
                broadsideCoolDownTimeStartValues.Add(side, Time.time - 0.001f);
                broadsideCoolDownTimeEndValues.Add(side, Time.time);
            }
        }
        
        public void UpdateTargetButtons(List<Ship> targetShipsList)
        {
            // Iterates over a copy of the keys because entries are removed from targetsDict inside
            // the loop.
            foreach (Ship ship in targetsDict.Keys.ToList())
            {
                if (!targetShipsList.Contains(ship))
                {
                    // Untoggles the locked ship's button before destroying it, so the lock is
                    // released through the button's own toggle event.
                    if (ship == lockedTargetShip)
                    {
                        UnLockOnShip();
                    }

                    var targetButton = targetsDict[ship];
                    targetButton.ShipLockClicked -= OnShipLock;
                    targetButton.DeInit();

                    if (targetButton != null && targetButton.gameObject != null)
                    {
                        Destroy(targetButton.gameObject);
                    }

                    targetsDict.Remove(ship);
                }
            }
            
            foreach (Ship ship in targetShipsList)
            {
                // Only ships without a button get one, so repeated calls with the same list create
                // nothing.
                if (!targetsDict.ContainsKey(ship))
                {
                    var newTargetButton = Instantiate(targetButtonPrefab, targetsPanel.transform);
                    newTargetButton.Init(ship);
                    newTargetButton.ShipLockClicked += OnShipLock;
                    targetsDict.Add(ship, newTargetButton);
                    // The new button is passed in the event args, wrapped in an object array.
                    App.EventsManager.Raise(EventLogic.IconShipLockSpawned, new EventArgsGeneric<object[]>(new object[] { newTargetButton }));
                }
            }
            
        }

        /// <summary>
        /// lockedShip is null when the button was toggled off, and it is passed straight on to
        /// LockOnShip either way.
        /// </summary>
        private void OnShipLock(object sender, Ship lockedShip)
        {
            lockedTargetShip = lockedShip;
            
            // Raise event here so tutorial will check what notification is need
            App.EventsManager.Raise(EventLogic.ClickLockShipInBattle);

            App.ShipCamera.LockOnShip(lockedTargetShip);
        }

        /// <summary>
        /// Only untoggles the button; lockedTargetShip itself is cleared when the button's toggle
        /// event reports null back to OnShipLock.
        /// </summary>
        public void UnLockOnShip()
        {
            if (lockedTargetShip != null && targetsDict.TryGetValue(lockedTargetShip, out var targetButton))
            {
                if (targetButton != null)
                {
                    targetButton.Untoggle();
                }
            }
        }
    }
}
