using System;
using UnityEngine;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// The menu's jobs as a user runs them: from the main menu that the host's start shows a returning player, by the
    /// controls the screens bind, checked on the player's document and on the screen.
    /// </summary>
    [Collection("Engine")]
    public class MenuJobTests : HostedTest
    {
        public MenuJobTests()
        {
            TestGame.StartMenuSynced(Server);
        }

        private static int Silver => App.Backend.PlayerData.Player.Money.Silver;

        [Fact]
        public void TheDailyRewardIsTakenOnceADay()
        {
            TestGame.Press(UIEnums.UIMainMenu_DailyPanel);
            var silver = Silver;
            TestGame.Press(UIEnums.UIDailyPanel_OnTake);
            TestGame.Pump(() => Silver > silver, "the daily reward did not come");
            Assert.Equal(silver + 100, Silver);

            TestGame.Press(UIEnums.UIMainMenu_DailyPanel);
            Assert.False(App.UIManager.GetButtonTransform(UIEnums.UIDailyPanel_OnTake).gameObject.activeInHierarchy);
            Assert.True(Host.Failed == null, Host.Failed);
        }
    }
}
