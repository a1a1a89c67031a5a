/*
 * Wraps a part's level list. The getter returns default(TData), which is null for class types, for
 * any index at or past Count instead of throwing. The setter writes straight to the list.
 */
using System;
using System.Linq;

namespace Warship.Models.Data.Ship
{
    public abstract class LevelsData<TData>
    {
        public PartLevels<TData> Levels { get; set; }

        public TData this[int i]
        {
            get
            {
                if (i < Levels.Count)
                    return Levels[i];
                else return default(TData);
            }
            set {
                Levels[i] = value;
            }
        }
    }
}
