// Stand-in for the AR device's trackable types (UnityEngine.Experimental.XR, AR Foundation): the
// id of a trackable and the kinds a raycast may meet.
using System;

namespace UnityEngine.Experimental.XR
{
    public struct TrackableId : IEquatable<TrackableId>
    {
        static ulong next;

        public ulong subId1 { get; private set; }
        public ulong subId2 { get; private set; }

        public TrackableId(ulong subId1, ulong subId2) { this.subId1 = subId1; this.subId2 = subId2; }


        /// <summary>A fresh id, as the device gives each trackable it finds.</summary>
        internal static TrackableId NewId() { return new TrackableId(0x5354414E44494E00UL, ++next); }

        public bool Equals(TrackableId other) { return subId1 == other.subId1 && subId2 == other.subId2; }
        public override bool Equals(object obj) { return obj is TrackableId id && Equals(id); }
        public override int GetHashCode() { return HashCode.Combine(subId1, subId2); }
        public static bool operator ==(TrackableId a, TrackableId b) { return a.Equals(b); }
        public static bool operator !=(TrackableId a, TrackableId b) { return !a.Equals(b); }
        public override string ToString() { return subId1.ToString("X16") + "-" + subId2.ToString("X16"); }
    }

    [Flags]
    public enum TrackableType
    {
        None = 0,
        PlaneWithinPolygon = 1,
        PlaneWithinBounds = 2,
        PlaneWithinInfinity = 4,
        PlaneEstimated = 8,
        Planes = PlaneWithinPolygon | PlaneWithinBounds | PlaneWithinInfinity | PlaneEstimated,
        FeaturePoint = 16,
        All = Planes | FeaturePoint
    }
}
