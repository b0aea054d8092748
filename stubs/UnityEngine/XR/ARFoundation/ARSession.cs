// Stand-in for the AR session (AR Foundation): ARSession and ARPointCloudManager are plain
// components; ARSessionOrigin holds the found trackables and meets rays with the known planes.
using System.Collections.Generic;
using UnityEngine.Experimental.XR;

namespace UnityEngine.XR.ARFoundation
{
    public class ARSession : MonoBehaviour { }

    public class ARPointCloudManager : MonoBehaviour { }

    public struct ARRaycastHit
    {
        public TrackableId trackableId { get; private set; }
        public float distance { get; private set; }

        public ARRaycastHit(TrackableId trackableId, float distance)
        {
            this.trackableId = trackableId;
            this.distance = distance;
        }
    }

    public class ARSessionOrigin : MonoBehaviour
    {
        [SerializeField] Transform trackables;

        /// <summary>The parent of the trackables found: a child "Trackables", made on first use.</summary>
        public Transform trackablesParent
        {
            get
            {
                if (trackables == null) trackables = transform.Find("Trackables");
                if (trackables == null)
                {
                    trackables = new GameObject("Trackables").transform;
                    trackables.SetParent(transform, false);
                }
                return trackables;
            }
        }

        /// <summary>
        /// Meets the ray with the known planes (the infinite plane through each plane's position,
        /// across its normal) no farther than maxDistance; fills hitResults nearest first.
        /// </summary>
        public bool Raycast(Ray ray, List<ARRaycastHit> hitResults, TrackableType trackableTypeMask = TrackableType.All, float maxDistance = float.PositiveInfinity)
        {
            hitResults.Clear();
            var manager = GetComponent<ARPlaneManager>();
            if (manager == null) manager = FindObjectOfType<ARPlaneManager>();
            if (manager == null || (trackableTypeMask & TrackableType.Planes) == 0) return false;
            foreach (var plane in manager.planes)
            {
                if (plane == null) continue;
                Vector3 normal = plane.normal;
                float facing = Vector3.Dot(ray.direction, normal);
                if (Mathf.Abs(facing) < 1e-6f) continue;
                float distance = Vector3.Dot(plane.transform.position - ray.origin, normal) / facing;
                if (distance >= 0f && distance <= maxDistance) hitResults.Add(new ARRaycastHit(plane.trackableId, distance));
            }
            hitResults.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hitResults.Count > 0;
        }
    }
}
