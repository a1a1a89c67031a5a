/*
 * Event codes that each BattleEvent constructor stamps in; values count up from None at zero in
 * declaration order, so inserting a member shifts every later code.
 */
namespace Warship.PhotonPlugin.Client.Contracts.Enums
{
    public enum GameplayEvent : short
    {
        None,
        Gathering,
        Loading,     
        Spawn,
        Start,
        
        ShootEvent,
        HitEvent,
        HealthEvent,
        DestroyEvent,
        ConsumeEvent,
        OnConsumeEvent,
        FinishEvent,
        StatsEvent,        
        LeaveEvent,
        ChooseShip
    }
}
