/*
 * Level-up popup: SetValues shows the rank icon, the level number and the gold, silver and point
 * rewards, and the close button hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UINewLevel : BaseUICloseable
    {
        [SerializeField] private Image imageLevel;
        [SerializeField] private Text textLevel;
        [SerializeField] private GameObject boxGold;
        [SerializeField] private Text textGold;
        [SerializeField] private GameObject boxSilver;
        [SerializeField] private Text textSilver;
        [SerializeField] private GameObject boxPoint;
        [SerializeField] private Text textPoint;
        [SerializeField] private Button close;
        protected override void OnSpawn()
        {
            App.UIManager.Bind(close, UIEnums.UINewLevel_Close, Hide);
        }

        public void SetValues(int level, int gold, int silver, int point)
        {
            imageLevel.sprite = App.ViewData.RankIcon(level);
            // level is zero-based here: the icon takes it as is while the text adds one, so 4
            // shows as 5.
            textLevel.text = (level + 1).ToString();
            // A reward box shows only for an amount above zero.
            boxGold.SetActive(gold > 0);
            textGold.text = gold.ToString();
            boxSilver.SetActive(silver > 0);
            textSilver.text = silver.ToString();
            boxPoint.SetActive(point > 0);
            textPoint.text = point.ToString();
        }
    }
}
