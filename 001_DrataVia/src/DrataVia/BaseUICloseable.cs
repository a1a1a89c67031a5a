/*
 * Makes a UI close on the hardware back button. It listens to the back event only while shown,
 * marks the event handled through its flag, and does nothing if the flag is already set.
 */
namespace DrataVia {
    public class BaseUICloseable : BaseUI {

        protected sealed override void ShowImpl() {
            App.BackEvent.Back += HandleHardwareBackButton;
            base.ShowImpl();
        }

        protected sealed override void HideImpl() {
            App.BackEvent.Back -= HandleHardwareBackButton;
            base.HideImpl();
        }

        protected virtual void HandleHardwareBackButton(object sender, FlagEventArgs e) {
            if (!e.flag) {
                e.flag = true;
                Hide();
            }
        }
    }
}
