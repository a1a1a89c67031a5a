using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    /// <summary>
    /// The results table after a battle (with UITable). waitForReward is held true by the tutorial while its reward is
    /// due; firstTime tells a table shown right after the battle from one reopened from the reward screen.
    /// </summary>
    public class UITableReward : BaseUI
    {
        public bool waitForReward;
        private bool firstTime;

        [SerializeField] private Button next;

        protected override void OnSpawn()
        {
            // Right after the battle the table leads on to the extra reward, whose way on is the reward screen; reopened
            // from the reward screen, it leads back there.
            App.UIManager.Bind(next, UIEnums.UITableReward_next, () =>
            {
                if (firstTime) App.UI.ShowAdditionalReward();
                else App.UI.ShowReward();
            });
        }

        public void SetFirstTime(bool firstTime)
        {
            this.firstTime = firstTime;
        }
    }
}
