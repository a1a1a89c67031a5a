using UnityEngine;

using Common;

/// <summary>
/// Движение бота к цели
/// </summary>
public class MoveToTargetCommand : Command
{
	/// <summary>
	/// Reports completion at once; the bot is not moved.
	/// </summary>
	public override void DoCommand()
	{
		OnDoneCommand();
	}
}
