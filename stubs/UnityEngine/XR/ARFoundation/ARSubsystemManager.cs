// Stand-in for the AR device's state (AR Foundation): the host reports the device's state with
// SetSystemState, and the game hears it through systemStateChanged.
using System;

namespace UnityEngine.XR.ARFoundation
{
    public enum ARSystemState
    {
        None,
        Unsupported,
        CheckingAvailability,
        NeedsInstall,
        Installing,
        Ready,
        SessionInitializing,
        SessionTracking
    }

    public struct ARSystemStateChangedEventArgs
    {
        public ARSystemState state { get; private set; }

        public ARSystemStateChangedEventArgs(ARSystemState state) { this.state = state; }
    }

    public static class ARSubsystemManager
    {
        public static event Action<ARSystemStateChangedEventArgs> systemStateChanged;

        public static ARSystemState systemState { get; private set; }

        /// <summary>Stand-in only: the host's device reports its state.</summary>
        public static void SetSystemState(ARSystemState state)
        {
            systemState = state;
            systemStateChanged?.Invoke(new ARSystemStateChangedEventArgs(state));
        }
    }
}
