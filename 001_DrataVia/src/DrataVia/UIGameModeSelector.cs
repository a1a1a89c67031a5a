/*
 * Menu that lets the player pick a game mode or return to the main menu. At most the first three
 * mode buttons are bound, each with its array index as id, and a click passes that index to
 * App.GoToBattle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIGameModeSelector : BaseUI
    {
        [SerializeField]
        private Button[] _btnModes;
        [SerializeField]
        private Button _btnBack;
        protected override void OnSpawn()
        {
            for (int i = 0, n = Mathf.Min(3, _btnModes.Length); i < n; i++)
            {
                App.UIManager.Bind(_btnModes[i], UIEnums.UIGameModeSelector_Click, OnClick, i);
            }

            App.UIManager.Bind(_btnBack, UIEnums.UIGameModeSelector_Back, OnClickBack);
        }

        private void OnClickBack()
        {
            App.UI.ShowMainMenu();
        }

        private void OnClick( ComplexKey<UIEnums, int> key)
        {
            App.GoToBattle(key.val);
        }

    }
}
