/*
 * Command that completes immediately by calling OnDoneCommand, without doing any work.
 */
using Common;

public class ManeuverCommand : Command
{
	public override void DoCommand()
	{
		OnDoneCommand();
	}
}
