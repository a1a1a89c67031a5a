/*
 * Groups the award nodes. Each child's registered name becomes both its routing name and, for
 * PeriodicActions, the key of its static reward data under "awards/".
 */
namespace Warship.Models.Actions
{
    public class AwardsActions : ActionNode
    {
        public DailyActions    Daily      { get; private set; }
        public CommercialActions FreeGold     { get; private set; }
        public PeriodicActions Commercial { get; private set; }
        public PeriodicActions Corsair7   { get; private set; }
        public PeriodicActions Corsair21  { get; private set; }
        
        public AwardsActions ()
        {
            Daily      = AddNode<DailyActions>      ("daily");
            Commercial = AddNode<PeriodicActions>   ("commercial");
            // The "freeGold" node is a CommercialActions, so it supports ViewCommercial on top of
            // the inherited TakeReward.
            FreeGold   = AddNode<CommercialActions> ("freeGold");
            Corsair7   = AddNode<PeriodicActions>   ("corsair7");
            Corsair21  = AddNode<PeriodicActions>   ("corsair21");
        }
    }
}
