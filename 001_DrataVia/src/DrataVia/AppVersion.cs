namespace DrataVia
{
    /// <summary>
    /// The application's version; revnum, its last number, is the revision that the server compares.
    /// </summary>
    public class AppVersion
    {
        public int revnum { get; private set; }

        /// <summary>
        /// "1.4.215" gives revnum 215.
        /// </summary>
        public static AppVersion FromString(string version)
        {
            var parts = version.Split('.');
            return new AppVersion { revnum = int.Parse(parts[parts.Length - 1]) };
        }
    }
}
