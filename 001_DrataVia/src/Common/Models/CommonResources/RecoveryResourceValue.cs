/*
 * A Resource holding a time and a path; GetValue returns zero and Change leaves the player data as
 * it was.
 */
using System;
using Common.Models.Data;

namespace Common.Models.CommonResources
{
    public class RecoveryResourceValue : Resource
    {
        public DateTime Time { get; set; }
        public string Path { get; set; }

        private RecoveryResource resource;
            
        public override int GetValue(IPlayerData player)
        {
            return 0;
        }

        public override void Change(IPlayerData player, int count)
        {
            
        }
    }
}
