using System.Collections.Generic;

namespace Warship.Rest.Contracts.Responses.Settings
{
    /// <summary>
    /// The server's settings: the Photon hosts for each client revision.
    /// </summary>
    public class SettingsResponse
    {
        public Dictionary<int, List<string>> Servers { get; set; }
    }
}
