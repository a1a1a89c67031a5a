/*
 * Declares an internal class with no members.
 */
namespace DrataVia
{
    class Award 
    {
    }
}
