/*
 * An effect that carries the index of the fire place it occupies, set through SetFirePlace.
 */
namespace DrataVia
{
    public class ShipFireEffect : BaseEffect
    {
        public int FirePlace { get; private set; }
        public void SetFirePlace(int index) { FirePlace = index; }
    }
}
