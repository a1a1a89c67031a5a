namespace Common.Models.Data
{
    /// <summary>
    /// The game's static data, read by slash paths such as "awards/commercial"; null when absent.
    /// </summary>
    public interface ICommonData
    {
        T Read<T>(string path);
    }
}
