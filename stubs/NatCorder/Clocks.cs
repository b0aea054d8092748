// Stand-in for NatCorder's clocks (NatCorderU.Core.Clocks): timestamps, in nanoseconds, from the
// engine's game time since the clock was made.
using UnityEngine;

namespace NatCorderU.Core.Clocks
{
    public interface IClock
    {
        long Timestamp { get; }
    }

    public class RealtimeClock : IClock
    {
        readonly double start = Time.timeAsDouble;

        public long Timestamp { get { return (long)((Time.timeAsDouble - start) * 1e9); } }
    }
}
