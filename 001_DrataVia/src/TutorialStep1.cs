/*
 * First tutorial step. Once bots are created it halts the other ships and lifts them out of the
 * way. When the match starts it hides most of the battle UI. After ships start it sets every other
 * ship to BotState.Stopped and completes. Each handler unsubscribes itself, so each runs at most
 * once per Initialize.
 */
using UnityEngine;
using DrataVia;

public class TutorialStep1 : TutorialStep
{
    public override void Initialize(TutorialStepData data)
    {
        App.EventsManager.Subscribe(EventLogic.BotsCreated, BotsWasCreated);
        App.Match.BattleStarted += OnMatchStarted;
        
        base.Initialize(data);
        
        App.PlayersHolder.ShipsStarted += OnShipsStarted;
    }

    private void BotsWasCreated(object sender, EventArgsGeneric<object[]> e)
    {
        App.EventsManager.UnSubscribe(EventLogic.BotsCreated, BotsWasCreated);

        foreach (var ship in App.PlayersHolder.AllShips)
        {
            if (!ship.Player.IsSelf)
            {
                ship.StopShip();
                // Subtracting a vector whose y is -1000 raises these ships by 1000 units.
                ship.transform.position -= new Vector3(0, -1000, 0);
            }
        }
    }
    
    private void OnMatchStarted(object sender, System.EventArgs e)
    {
        App.Match.BattleStarted -= OnMatchStarted;
        App.BattleInput.CurrentInput = TypeControl.Hybrid;
        App.UI.MiniMap.Hide();
            
        App.UI.Match.Hide();
        App.UI.SettingsBattle.Hide();
        App.UI.HullSails.Hide();
            
        App.UI.Battle.ShowBuffs(false);
        App.UI.Battle.ShowZoomButton(false);
        App.UI.Battle.ShowFireButton(false);
        App.UI.Battle.ShowMoveControls(false);
    }

    private void OnShipsStarted(object sender, System.EventArgs e)
    {
        App.PlayersHolder.ShipsStarted -= OnShipsStarted;
        
        foreach (var ship in App.PlayersHolder.AllShips)
        {
            if (ship != App.PlayersHolder.SelfShip)
            {
                ship.Player.SetState(BotState.Stopped);
            }
        }
        
        // Completion waits for ShipsStarted, so the bots are stopped before the step is done.
        Done();
    }

    public override void Release()
    {
        // Only ShipsStarted is detached here. The other two handlers remove themselves when they
        // run.
        if (App.PlayersHolder != null)
        {
            App.PlayersHolder.ShipsStarted -= OnShipsStarted;
        }
    }

    public override void HandleDisconnect()
    {
        base.HandleDisconnect();
    }

}
