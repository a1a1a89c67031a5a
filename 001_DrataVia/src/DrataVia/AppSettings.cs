/*
 * Serializable settings data: for each server type, a list of backend and Photon address pairs,
 * plus the battle map, start-window and battle-entry switches, battle logging, and optional room
 * properties with the flag that enables them.
 */
using System.Collections.Generic;

namespace DrataVia
{
    [System.Serializable]
    public class ServerConfig
    {
        public ServerType serverType;
        public List<ServerParams> serversParams;
    }

    [System.Serializable]
    public class ServerParams
    {
        public string backend;
        public string photon;  
    }

    [System.Serializable]
    public class AppSettings
    {
        public MapsBattle mapBattle; 
        
        public List<ServerConfig> servers;

        public bool skipStartWnd = true;
        public bool goBattle = false;
        
        public bool battleLog;

        public bool useRoomProps = false;
        public RoomProps roomProps;
        
    }
}
