using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    /// <summary>
    /// The in-battle results table (the match's stats button opens it, with UITable; its close button hides both).
    /// </summary>
    public class UITableBattle : BaseUI
    {
        [SerializeField] private Button close;

        protected override void OnSpawn()
        {
            App.UIManager.Bind(close, UIEnums.UITableBattle_close, App.UI.HideTableBattle);
        }
    }
}
