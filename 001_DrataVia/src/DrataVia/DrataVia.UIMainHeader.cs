using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIMainHeader : BaseUI
    {
        [Header("Buttons")]
        [SerializeField] private Button toFightButton;
        [SerializeField] private Button cheatsButton;

        public Button CheatsButton
        {
            get { return cheatsButton; }
        }

        protected override void OnShow()
        {
            base.OnShow();
            toFightButton.interactable = true;
        }

        public void GoBattle()
        {
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }

#if !UNITY_EDITOR && UNITY_WEBGL 
            if (App.BattleServerAdapter.Initialized)
            {
                App.BattleServerAdapter.StartPlay(isDisconnected => { App.GoToBattle(0); });
            }
            else
            {
                App.GoToBattle(0);
            }
#else
            App.GoToBattle(0);
#endif
            AnalyticsData.GoToBattleButtonClick();
            App.EventsManager.Raise(EventLogic.StartBattle);
        }

        protected override void OnSpawn()
        {
            App.UIManager.Bind(toFightButton, UIEnums.UIMainHeader_StartBattle, GoBattle);
        }
    }
}
