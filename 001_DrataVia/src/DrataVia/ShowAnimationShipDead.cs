using System;
using Common;

namespace DrataVia
{
    public class ShowAnimationShipDead : Command
    {
        public override void DoCommand()
        {
            // ShowShipSinking can switch the UI into the sinking state. When it does not, the
            // command completes at once. Otherwise it ends on the animation end or on the skip
            // button.
            AnimShipDeath.AnimationEnd += OnAnimEnd;
            App.UI.ShowShipSinking();
            if (App.UI.State == UIRoot.UIState.ShipSinking)
            {
                App.UIManager.BeforeClick += OnClick;
            }else{
                Done();
            }
        }

        private void OnAnimEnd(object sender, EventArgs e)
        {
            Done();
        }

        private void Done()
        {
            AnimShipDeath.AnimationEnd -= OnAnimEnd;
            App.UIManager.BeforeClick -= OnClick;
            OnDoneCommand();
        }

        /// <summary>
        /// Returning true for every key, not only skip, is kept as it stands. BeforeClick is
        /// unsubscribed when the command completes.
        /// </summary>
        private bool OnClick(ComplexKey<UIEnums, int> key)
        {
            if (key.key == UIEnums.UISkipDeath_skip)
            {
                Done();
            }
            return true;
        }
    }
}
