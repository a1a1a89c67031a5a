/*
 * Loads the shared static data through CommonData.UpdateAll and reports the start and each failure
 * to analytics.
 */
using Common;
using Common.Client.Data;

namespace DrataVia
{
    public class LoadStaticDataCommand : Command
    {
        private readonly CommonData _commondata;

        public LoadStaticDataCommand(CommonData commondata)
        {
            _commondata = commondata;

        }

        public override void DoCommand()
        {
            
            UnityEngine.Debug.LogFormat("Backend: Requesting Data...");
            
            string eventName = "starting_LoadStaticData";
            App.Analytics?.DebugEvent(eventName);
            App.Analytics?.ForceSend();
            
            LoadData();
        }

        /// <summary>
        /// Retries until success: each error schedules another LoadData after one second, so the
        /// command finishes only once UpdateAll succeeds. The splash bar is set to 0.3 on every
        /// attempt.
        /// </summary>
        private void LoadData()
        {
            _commondata.UpdateAll(() =>
            {
                OnDoneCommand();
            }, error =>
            {
                Boot.WaitTime(1f,LoadData);
                string eventName = "starting_LoadStaticData_Failure";
                App.Analytics?.DebugEvent(eventName,"error",error);
                App.Analytics?.ForceSend();
            });
            App.UI.Splash.SetLoadingProgress(0.3f);
            
            
        }
    }
}
