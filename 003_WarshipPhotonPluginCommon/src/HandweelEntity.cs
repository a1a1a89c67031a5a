/*
 * Holds a ship's steering turn time. Copy returns a memberwise duplicate, so copied ships don't
 * share it.
 */
using MessagePack;

namespace Warship.PhotonPlugin.Common
{
    [MessagePackObject]
    public class HandweelEntity
    {
        [Key(0)]
        public int TurnTime { get; set; }

        public HandweelEntity Copy()
        {
            return (HandweelEntity)MemberwiseClone();
        }
    }
}
