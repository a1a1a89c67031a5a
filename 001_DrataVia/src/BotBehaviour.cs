/*
 * Abstract bot behaviour whose Handle does nothing; it holds an empty command sequence.
 */
using Common;

public abstract class BotBehaviour : IBehaviour
{
    public void Handle()
    {

    }

	protected ProcSequenceCommands _Commands = new ProcSequenceCommands();
}
