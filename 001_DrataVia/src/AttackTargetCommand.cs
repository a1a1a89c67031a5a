using Common;

/// <summary>
/// Атака корабля
/// </summary>
public class AttackTargetCommand : Command
{
	/// <summary>
	/// Reports completion at once; no attack logic runs here.
	/// </summary>
	public override void DoCommand()
	{
		OnDoneCommand();
	}
}
