/*
 * Deserializes incoming gameplay event payloads through a decoder looked up by event code. The
 * static table is built once, taking each code from a throwaway instance of its event class, and
 * Resolve picks the decoder for a code and casts its result to the requested type.
 */
using System;
using System.Collections.Generic;

using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Client.Contracts.Events;
using Warship.PhotonPlugin.Client.Contracts.Events.Start;

namespace Warship.Runtime.Controllers
{
   public class EventFactory
    {
        /// <summary>
        /// Each event type needs an entry here to be resolvable; two entries with the same
        /// EventCode make the initializer throw when the class is first initialized.
        /// </summary>
        static readonly Dictionary<GameplayEvent, Func<byte[], object>> Events = new Dictionary<GameplayEvent, Func<byte[], object>>
        {
            { new ChosenEvent().EventCode,                  BattleEvent.Deserialize<ChosenEvent>                },
            { new ConsumeEvent().EventCode,                 BattleEvent.Deserialize<ConsumeEvent>               },
            { new DestroyEvent().EventCode,                 BattleEvent.Deserialize<DestroyEvent>               },
            { new FinishEvent().EventCode,                  BattleEvent.Deserialize<FinishEvent>                },
            { new HealthEvent().EventCode,                  BattleEvent.Deserialize<HealthEvent>                },
            { new HitEvent().EventCode,                     BattleEvent.Deserialize<HitEvent>                   },
            { new LeaveEvent().EventCode,                   BattleEvent.Deserialize<LeaveEvent>                 },
            { new OnConsumeEvent().EventCode,               BattleEvent.Deserialize<OnConsumeEvent>             },
            { new ShootEvent().EventCode,                   BattleEvent.Deserialize<ShootEvent>                 },
            { new StatsEvent().EventCode,                   BattleEvent.Deserialize<StatsEvent>                 },
            { new GatheringEvent().EventCode,               BattleEvent.Deserialize<GatheringEvent>             },
            { new LoadingEvent().EventCode,                 BattleEvent.Deserialize<LoadingEvent>               },
            { new SpawnEvent().EventCode,                   BattleEvent.Deserialize<SpawnEvent>                 },
            { new StartEvent().EventCode,                   BattleEvent.Deserialize<StartEvent>                 },
        };

        public T Resolve<T>(GameplayEvent eventId, byte[] bytes) where T : BattleEvent, new()
        {
            // An unregistered code throws KeyNotFoundException, and asking for a T that the
            // decoded object is not an instance of throws InvalidCastException.
            var result = (T) Events[eventId].Invoke(bytes);
            return result;
        }
    }
}
