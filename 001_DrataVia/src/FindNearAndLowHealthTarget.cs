/*
 * Command that completes immediately by calling OnDoneCommand, without doing any work.
 */
using Common;

public class FindNearAndLowHealthTarget : Command
{
    public override void DoCommand()
    {
        OnDoneCommand();
    }
}
