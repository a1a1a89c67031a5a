/*
 * Marker behaviour with no members of its own beyond BaseBehaviour.
 */
namespace DrataVia
{
    public class SpawnPoint : BaseBehaviour
    {
    }
}
