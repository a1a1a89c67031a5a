/*
 * The two sides a SpawnEvent can assign, serialized as one byte.
 */
namespace Warship.PhotonPlugin.Client.Contracts.Enums
{
    public enum Team:byte
    {
        TeamA,
        TeamB
    }
}
