/// <summary>
/// Bot behaviour that adds nothing to BotBehaviour, so Handle is still a no-op.
/// </summary>
public class FindAndDestroyBotBehaviour : BotBehaviour
{

}
