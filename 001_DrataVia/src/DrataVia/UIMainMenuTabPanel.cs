/*
 * Main menu tab bar with three tabs: Favorites, Shop and Port. Awake binds each toggle through the
 * UI manager to TabToggled, using the tab's index as the key. TabToggled records the current tab,
 * raises TabToggledEvent and restyles all three tabs. ForceSetTab switches tabs from code,
 * optionally with the bound callbacks held off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    [System.Serializable]
    public class MainMenuTabs
    {
        public UIMainMenuTab Favorites;
        public UIMainMenuTab Shop;
        public UIMainMenuTab Port;

        /// <summary>
        /// The enum order matches the left-to-right order that TabToggled uses to pick each tab's
        /// inactive side.
        /// </summary>
        public enum TabsIndex
        { 
            Favorites,
            Shop,
            Port
        }
    }
    public class UIMainMenuTabPanel : MonoBehaviour
    {
        public event System.Action<MainMenuTabs.TabsIndex> TabToggledEvent;
        
        [SerializeField] private MainMenuTabs tabs = new MainMenuTabs();

        private bool inInit;
        /// <summary>
        /// Shop is reported as the current tab until a toggle or ForceSetTab changes it.
        /// </summary>
        private MainMenuTabs.TabsIndex currentActiveTab = MainMenuTabs.TabsIndex.Shop;

        public MainMenuTabs.TabsIndex CurrentActiveTab => currentActiveTab;

        private void Awake()
        {
            // Each binding passes the condition () => !inInit, which ForceSetTab makes false while
            // blockEvent is set.
            App.UIManager.Bind(tabs.Favorites.tabToggle, UIEnums.UIMainMenu_Tab, TabToggled, (int)MainMenuTabs.TabsIndex.Favorites, () => !inInit);
            App.UIManager.Bind(tabs.Shop.tabToggle, UIEnums.UIMainMenu_Tab, TabToggled, (int)MainMenuTabs.TabsIndex.Shop, () => !inInit);
            App.UIManager.Bind(tabs.Port.tabToggle, UIEnums.UIMainMenu_Tab, TabToggled, (int)MainMenuTabs.TabsIndex.Port, () => !inInit);

        }

        /// <summary>
        /// Setting isOn can fire the bound toggles, and blockEvent makes their condition false
        /// during the switch. TabToggled is still called directly, so currentActiveTab,
        /// TabToggledEvent and the visuals update either way. inInit is cleared afterwards.
        /// </summary>
        public void ForceSetTab(MainMenuTabs.TabsIndex tab, bool blockEvent = false)
        {
            inInit = blockEvent;
            switch (tab)
            {
                case MainMenuTabs.TabsIndex.Favorites:
                    tabs.Favorites.tabToggle.isOn = true;
                    TabToggled(new ComplexKey<UIEnums, int>(UIEnums.UIMainMenu_Tab, (int) tab));
                    break;

                case MainMenuTabs.TabsIndex.Shop:
                    tabs.Shop.tabToggle.isOn = true;
                    TabToggled(new ComplexKey<UIEnums, int>(UIEnums.UIMainMenu_Tab, (int) tab));

                    break;

                case MainMenuTabs.TabsIndex.Port:
                    tabs.Port.tabToggle.isOn = true;
                    TabToggled(new ComplexKey<UIEnums, int>(UIEnums.UIMainMenu_Tab, (int) tab));
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(tab), tab, null);
            }

            inInit = false;
        }
        
        private void TabToggled(ComplexKey<UIEnums, int> key)
        {
            Debug.Log($"TabToggled: {key.key} {key.val}");
            currentActiveTab = (MainMenuTabs.TabsIndex) key.val;
            TabToggledEvent?.Invoke((MainMenuTabs.TabsIndex)key.val);

            // Tabs left of the active one get inactiveRight and tabs right of it get inactiveLeft:
            // for Shop, Favorites is inactiveRight and Port is inactiveLeft.
            switch ((MainMenuTabs.TabsIndex) key.val)
            {
                case MainMenuTabs.TabsIndex.Favorites:
                    tabs.Favorites.SetTabGraphicMode(UIMainMenuTab.TabMode.active);
                    tabs.Shop.SetTabGraphicMode(UIMainMenuTab.TabMode.inactiveLeft);
                    tabs.Port.SetTabGraphicMode(UIMainMenuTab.TabMode.inactiveLeft);
                    break;

                case MainMenuTabs.TabsIndex.Shop:
                    tabs.Favorites.SetTabGraphicMode(UIMainMenuTab.TabMode.inactiveRight);
                    tabs.Shop.SetTabGraphicMode(UIMainMenuTab.TabMode.active);
                    tabs.Port.SetTabGraphicMode(UIMainMenuTab.TabMode.inactiveLeft);
                    break;

                case MainMenuTabs.TabsIndex.Port:
                    tabs.Favorites.SetTabGraphicMode(UIMainMenuTab.TabMode.inactiveRight);
                    tabs.Shop.SetTabGraphicMode(UIMainMenuTab.TabMode.inactiveRight);
                    tabs.Port.SetTabGraphicMode(UIMainMenuTab.TabMode.active);
                    break;
            }
        }
    }
}
