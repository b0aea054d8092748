// Stand-in for the AR device's planes (AR Foundation): the host adds and removes floor planes
// through ARPlaneManager, which raises planeAdded and the plane's removed.
using System;
using System.Collections.Generic;
using UnityEngine.Experimental.XR;

namespace UnityEngine.XR.ARFoundation
{
    public class ARPlane : MonoBehaviour
    {
        public event Action<ARPlane> removed;

        public TrackableId trackableId { get; internal set; }
        public Vector3 normal { get { return transform.up; } }
        public Vector3 center { get { return transform.position; } }

        internal void RaiseRemoved() { removed?.Invoke(this); }
    }

    public struct ARPlaneAddedEventArgs
    {
        public ARPlane plane { get; private set; }

        public ARPlaneAddedEventArgs(ARPlane plane) { this.plane = plane; }
    }

    public class ARPlaneManager : MonoBehaviour
    {
        readonly List<ARPlane> known = new List<ARPlane>();

        public event Action<ARPlaneAddedEventArgs> planeAdded;

        /// <summary>Stand-in only: the planes found and not lost.</summary>
        public IReadOnlyList<ARPlane> planes { get { return known.FindAll(p => p != null); } }

        public ARPlane TryGetPlane(TrackableId trackableId)
        {
            foreach (var plane in known)
                if (plane != null && plane.trackableId == trackableId) return plane;
            return null;
        }

        /// <summary>Stand-in only: the device finds a plane at position, facing up along normal.</summary>
        public ARPlane AddPlane(Vector3 position, Vector3 normal)
        {
            var id = TrackableId.NewId();
            var go = new GameObject("ARPlane " + id);
            var origin = FindObjectOfType<ARSessionOrigin>();
            if (origin != null) go.transform.SetParent(origin.trackablesParent, false);
            go.transform.position = position;
            go.transform.up = normal;
            var plane = go.AddComponent<ARPlane>();
            plane.trackableId = id;
            known.Add(plane);
            planeAdded?.Invoke(new ARPlaneAddedEventArgs(plane));
            return plane;
        }

        /// <summary>Stand-in only: the device loses a plane; its removed event is raised and its object destroyed.</summary>
        public void RemovePlane(ARPlane plane)
        {
            if (plane == null || !known.Contains(plane)) return;
            plane.RaiseRemoved();
            known.Remove(plane);
            Destroy(plane.gameObject);
        }
    }
}
