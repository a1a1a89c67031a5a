
/*
 * Binds the skip button through the UI manager when the panel spawns.
 */
namespace DrataVia
{
    using UnityEngine;
    using UnityEngine.UI;

    public class UISkipDeath : BaseUI
    {
        [SerializeField]
        private Button skip;

        protected override void OnSpawn()
        {
            App.UIManager.Bind(skip, UIEnums.UISkipDeath_skip, () =>
            {

            });
        }
    }
}
