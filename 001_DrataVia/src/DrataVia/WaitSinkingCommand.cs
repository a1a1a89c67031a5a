/*
 * Declares a command whose DoCommand body is empty.
 */
using Common;

namespace DrataVia
{
    public class WaitSinkingCommand : Command
    {
        public override void DoCommand()
        {
        }
    }
}
