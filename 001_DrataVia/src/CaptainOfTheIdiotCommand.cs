using Common;

/// <summary>
/// Специальная команда для капитана Идиота.
/// </summary>
public class CaptainOfTheIdiotCommand : Command
{
	/// <summary>
	/// Reports completion at once without doing anything else.
	/// </summary>
	public override void DoCommand()
	{
		OnDoneCommand();
	}
}
