/*
 * Returns to the menu. It calls App.GotoMenu, raises EventLogic.InMenu, clears mapLoaded when a
 * match exists, and then completes synchronously.
 */
using Common;

namespace DrataVia
{
	public class GotoMenuCommand : Command
	{
        public override void DoCommand()
        {
            UnityEngine.Debug.LogFormat("<b>GotoMenuCommand:</b> raising EventLogic.InMenu event");
            App.GotoMenu();
            App.EventsManager.Raise(EventLogic.InMenu);
            if (App.Match != null)
            {
                App.Match.mapLoaded = false;
            }            
            OnDoneCommand();
        }
    }
}
