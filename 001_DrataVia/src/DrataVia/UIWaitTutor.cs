using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    /// <summary>
    /// The wait screen before a battle: counts down the gathering time the server announced.
    /// </summary>
    public class UIWaitTutor : BaseUI
    {
        [SerializeField] private Text time;
        private float end;

        public void BattleGather(int seconds)
        {
            end = Time.time + seconds;
        }

        private void Update()
        {
            time.text = Mathf.CeilToInt(Mathf.Max(0f, end - Time.time)).ToString();
        }
    }
}
