/*
 * Shows the death screen with the killer's name, rank and ship stats next to the player's own name
 * and rank. Init picks one of two modes. In respawn mode it shows the destroyed text and a
 * countdown, then opens ship selection. Otherwise it offers the spectate and results buttons. The
 * results button resets the UI and queues commands that show rewards, hide ships, wait 0.1 s, tear
 * down the camera and return to the menu.
 */
using Common;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Warship.Models.Actions;

namespace DrataVia
{
    public class UIDeath : BaseUI {

        [SerializeField] private Button spectate;
        [SerializeField] private Button results;

        [SerializeField] private Image killerRank;
        [SerializeField] private Text killerName;
        [SerializeField] private Image myRank;
        [SerializeField] private Text myName;

        [SerializeField] private Text shipName;
        [SerializeField] private Image shipPic;
        [SerializeField] private Image shipType;
        [SerializeField] private Text shipTypeNum;
        [SerializeField] private Image premium;

        [SerializeField] private Text guns;
        [SerializeField] private Text health;
        [SerializeField] private Text damage;
        [SerializeField] private Text speed;

        [SerializeField] private Image mainDamage;
        [SerializeField] private Image mainRange;
        [SerializeField] private Image mainReload;

        [SerializeField] private Image supportDamage;
        [SerializeField] private Image supportRange;
        [SerializeField] private Image supportReload;

        [SerializeField] private GameObject battleOverText;
        [SerializeField] private GameObject shipDestroyedText;

        [SerializeField] private GameObject blackBottom;

        [SerializeField] private int countDownTime = 3;
        [SerializeField] private string locKeyCountDown;
        [SerializeField] private Text countDown;
        private int currentTime;

        /// <summary>
        /// Starts true, so Reward does nothing until Init clears it. Reward sets it again, so each
        /// Init allows one results request.
        /// </summary>
        private bool IsBusy = true;

        protected override void OnSpawn() {
            App.UIManager.Bind(spectate, UIEnums.UIDeath_ShowSpectator, App.UI.ShowSpectator);
            App.UIManager.Bind(results, UIEnums.UIDeath_ShowReward, Reward);
        }

        /// <summary>
        /// Guarded by IsBusy against repeated clicks. The commands are queued in the order listed
        /// and then started.
        /// </summary>
        private void Reward() {
            if (IsBusy) {
                return;
            }

            IsBusy = true;

            App.UI.ResetState();

            var commnads = new ProcSequenceCommands();
            commnads.AddCommand(new ShowRewardCommand());
            commnads.AddCommand(new HideAllShipsCommand());
            commnads.AddCommand(new WaitCommand(0.1f));
            commnads.AddCommand(new DeinitCameraCommand());
            commnads.AddCommand(new GotoMenuCommand());
            commnads.StartExecute();
        }

        /// <summary>
        /// Fills every field from the killer's ship data. forRespawn switches between the respawn
        /// countdown view and the spectate and results view.
        /// </summary>
        public void Init(Ship killer, bool forRespawn = false) {
            IsBusy = false;
            killerRank.sprite = App.ViewData.RankIcon(killer.PlayerLevel);
            killerName.text = killer.PlayerName;
            myRank.sprite = App.ViewData.RankIcon(App.PlayersHolder.SelfPlayer.Level);
            myName.text = App.PlayersHolder.SelfPlayer.Name;

            shipName.text = killer.Dummy.Name;
            shipPic.sprite = App.ViewData.ShipIcon(killer.Dummy.Template);
            shipType.sprite = App.ViewData.ShipType(killer.Category).right;
            shipTypeNum.text = App.ViewData.RankToString(killer.Dummy.Rank);
            premium.gameObject.SetActive(killer.IsPremium);

            guns.text = killer.Dummy.FiringSectors.GetTotalCannons().ToString();
            health.text = killer.Dummy.Hull.Health.ToString();
            // The floor truncates the broadside damage and max speed, so 12.7 is shown as 12.
            damage.text = Mathf.FloorToInt((float)killer.Dummy.GetLeftBroadDamage()).ToString();
            speed.text = Mathf.FloorToInt((float)killer.Dummy.Sail.MaxSpeed).ToString();

            // These progress values become Image fill amounts, which Unity reads on a 0 to 1
            // scale.
            mainDamage.fillAmount = killer.CalcMainDamageProgress();
            mainRange.fillAmount = killer.CalcMainRangeProgress();
            mainReload.fillAmount = killer.CalcMainReloadProgress();
            supportDamage.fillAmount = killer.CalcSupportDamageProgress();
            supportRange.fillAmount = killer.CalcSupportRangeProgress();
            supportReload.fillAmount = killer.CalcSupportReloadProgress();

            shipDestroyedText.SetActive(forRespawn);
            blackBottom.gameObject.SetActive(forRespawn);

            spectate.gameObject.SetActive(!forRespawn);
            results.gameObject.SetActive(!forRespawn);
            battleOverText.gameObject.SetActive(!forRespawn);

            if (forRespawn == true) {
                StartCoroutine(StartTimer());
            }
        }

        /// <summary>
        /// For a countDownTime of 3 this shows the label with 3, 2 and 1, one second apart, and
        /// opens ship selection after about three seconds; 0 is never shown. A countDownTime of 0
        /// or less opens ship selection at once.
        /// </summary>
        private IEnumerator StartTimer() {
            this.currentTime = this.countDownTime;
            var loc = Boot.Localization.Get(this.locKeyCountDown);
            for (int i = 0; i < this.countDownTime; i++) {
                this.countDown.text = loc + " " + this.currentTime;
                yield return new WaitForSeconds(1);
                this.currentTime--;
            }
            App.UI.ShowChooseShip();
        }


    }
}
