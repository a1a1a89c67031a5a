/// <summary>
/// Осадное повиение для бота
/// </summary>
public class SiegeBotBehaviour : BotBehaviour
{
}
