namespace Common.Models.Data
{
    /// <summary>
    /// Strings kept on the device by key.
    /// </summary>
    public interface ICache
    {
        string Get(string key);
        void Set(string key, string data);
    }
}
