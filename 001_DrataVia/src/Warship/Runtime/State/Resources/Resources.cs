/*
 * Per-player resource counts; ActorEntity decrements bombs, planks, sailcloth and speed buffs as
 * they are used.
 */
namespace Warship.Runtime.State.Resources
{
    public class Ammo
    {
        public int Bomb { get; set; }
    }

    public class Buffs
    {
        public int BlackMark { get; set; }
    }

    public class Consumables
    {
        public int Plank { get; set; }
        public int Sailcloth { get; set; }
        public int SpeedBuff { get; set; }
    }
}
