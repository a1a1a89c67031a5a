using UnityEngine;

using Common;

/// <summary>
/// Битва бота с баффами
/// </summary>
public class UseBaffCommand : Command
{
	/// <summary>
	/// Reports completion at once; no buff is used.
	/// </summary>
	public override void DoCommand()
	{
		OnDoneCommand();
	}
}
