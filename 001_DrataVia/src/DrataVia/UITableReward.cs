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

        public void SetFirstTime(bool firstTime)
        {
            this.firstTime = firstTime;
        }
    }
}
