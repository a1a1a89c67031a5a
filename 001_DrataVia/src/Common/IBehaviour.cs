namespace Common
{
    /// <summary>
    /// One way a battle ends for the player (victory, defeat, a disconnect, ...): Handle runs its steps.
    /// </summary>
    public interface IBehaviour
    {
        void Handle();
    }
}
