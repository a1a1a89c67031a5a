/*
 * Ship parts named by HitEvent and HealthEvent, serialized as one byte.
 */
namespace Warship.PhotonPlugin.Client.Contracts.Enums
{
    public enum PartType : byte
    {
        Hull,
        Sail
    }
}
