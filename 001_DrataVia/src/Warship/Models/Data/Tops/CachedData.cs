/*
 * Settings for a cached value at Path, with a first end time and a period. GetValue here always
 * returns 0, and subclasses may override it.
 */
using Warship.Models.State;
using Common.Models.Data;
using System;

namespace Warship.Models.Data.Tops
{
    public class CachedData 
    {
        public string Cache { get; set; }
        public string Path { get; set; }
        public DateTime FirstEnd { get; set; }
        public int Period { get; set; }

        public virtual int GetValue(IPlayerData player)
        {
            return 0;
        }
    }
}
