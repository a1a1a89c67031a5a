/*
 * Plain data holder for battle availability and maintenance state, with its time.
 */
using System;

namespace Warship.Models.Data
{
  public class Settings
  {
    public Settings()
    {
    }

    public int Current { get; set; }

    public bool CanBattle { get; set; }

    public bool Maintenance { get; set; }

    public DateTime MaintenanceTime { get; set; }
  }
}
