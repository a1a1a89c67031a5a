/*
 * Ammunition kinds carried by ShootEvent and HitEvent, serialized as one byte.
 */
namespace Warship.PhotonPlugin.Client.Contracts.Enums
{
    public enum CannonballType : byte
    {
        Support,
        Normal,
        Chain,
        Bomb
    }
}
