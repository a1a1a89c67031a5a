using Common;

/// <summary>
/// Команда на нахождении цели.
/// </summary>
public class FindNearTargetCommand : Command
{
	/// <summary>
	/// Finishes at once; no target is searched for.
	/// </summary>
	public override void DoCommand()
	{
		OnDoneCommand();
	}
}
