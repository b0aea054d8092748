// Stand-in for Unity's events (UnityEngine.Events): UnityAction and UnityEvent with runtime
// listeners. Like the engine, a clone (Instantiate) starts without the listeners added at runtime.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) listeners.Add(call); }

        /// <summary>Calls every listener in the order added; one that throws is logged and the others still run.</summary>
        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
            {
                try { call(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
