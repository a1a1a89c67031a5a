using UnityEngine;

namespace DrataVia
{
    /// <summary>
    /// The bank's free-gold offer (gold for watching an ad): shown while the day's ad views last.
    /// </summary>
    public class FreeGoldInBank : MonoBehaviour
    {
        public static FreeGoldInBank instance;

        [SerializeField] private GameObject freeGoldPanel;

        private void Awake()
        {
            instance = this;
        }

        public void CheckGold()
        {
            var viewsLeft = App.Backend.Awards.FreeGold.Counters.UserViews.GetValue(App.Backend.PlayerData);
            freeGoldPanel.SetActive(viewsLeft > 0);
        }
    }
}
