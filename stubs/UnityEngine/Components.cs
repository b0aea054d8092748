// Stand-in for Unity's engine (UnityEngine): the built-in components. No rendering and no physics
// simulation: the camera projects by a plain perspective, colliders are boxes with world bounds,
// rigidbodies keep their fields, particle systems play for their duration, the animator keeps its
// parameters, audio only logs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var o in Engine.Live(typeof(Camera)))
                    if (o is Camera c && c.enabled && c.tag == "MainCamera") return c;
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        Vector3 Local(float vx, float vy)
        {
            float tan = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Vector3((2f * vx - 1f) * tan * aspect, (2f * vy - 1f) * tan, 1f);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            return new Ray(transform.position, transform.rotation * Local(position.x, position.y));
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0f));
        }
        /// <summary>z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + transform.rotation * (Local(position.x / Screen.width, position.y / Screen.height) * position.z);
        }
    }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // lengthSamples, channels, frequency and stream are ignored, so the clip has only its
            // name; Unity's clip keeps samples, channels and frequency.
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool loop;
        public int timeSamples;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop, even when the clip is short and does not loop; in
            // Unity it turns false once such a clip ends.
            isPlaying = true;
            Debug.Log("AudioSource.Play: " + name);
        }
        public void Stop() { isPlaying = false; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            Debug.Log("PlayClipAtPoint: " + (clip == null ? "none" : clip.name) + " at " + position);
        }
    }

    public struct AnimatorClipInfo { }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        /// <summary>How many clips the current state plays (stand-in setting).</summary>
        public int clipCount = 1;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// A trigger stays true until ResetTrigger; Unity also clears it when a transition consumes
        /// it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        /// <summary>
        /// Returns clipCount empty entries; Unity returns the clips, with their weights, that the
        /// current state plays.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[clipCount]; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        /// <summary>
        /// Coordinates outside the texture index straight into the array, giving another row's
        /// pixel or an exception; Unity clamps or repeats them by the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>The size of the mesh in its own space (stand-in setting).</summary>
        public Vector3 meshSize = Vector3.one;
        Material instance;

        public Material material
        {
            get { return instance ?? (instance = new Material()); }
            set { instance = value; }
        }
        /// <summary>
        /// An axis-aligned box at the position that ignores rotation and any mesh offset; Unity's
        /// bounds enclose the rotated mesh.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Abs(Vector3.Scale(transform.lossyScale, meshSize))); } }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> positions = new List<Vector3>();
        public Gradient colorGradient;
        public float startWidth = 0.1f;

        public int positionCount
        {
            get { return positions.Count; }
            set
            {
                while (positions.Count > value) positions.RemoveAt(positions.Count - 1);
                while (positions.Count < value) positions.Add(Vector3.zero);
            }
        }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }

        /// <summary>Drops points that lie within tolerance of the line (Ramer–Douglas–Peucker).</summary>
        public void Simplify(float tolerance)
        {
            if (positions.Count < 3) return;
            var keep = new bool[positions.Count];
            keep[0] = keep[positions.Count - 1] = true;
            Mark(0, positions.Count - 1, tolerance, keep);
            var kept = new List<Vector3>();
            for (int i = 0; i < positions.Count; i++) if (keep[i]) kept.Add(positions[i]);
            positions = kept;
        }

        void Mark(int first, int last, float tolerance, bool[] keep)
        {
            float farthest = 0f;
            int index = -1;
            for (int i = first + 1; i < last; i++)
            {
                float d = DistanceToSegment(positions[i], positions[first], positions[last]);
                if (d > farthest) { farthest = d; index = i; }
            }
            if (index < 0 || farthest <= tolerance) return;
            keep[index] = true;
            Mark(first, index, tolerance, keep);
            Mark(index, last, tolerance, keep);
        }

        static float DistanceToSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float t = ab.sqrMagnitude == 0f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
            return Vector3.Distance(p, a + ab * t);
        }
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection;
    }

    public class ParticleSystem : Component
    {
        /// <summary>Stand-in settings in place of the main module.</summary>
        public float duration = 1f;
        public bool loop;
        public bool playOnAwake = true;
        bool playing;
        double startTime;
        readonly Dictionary<GameObject, int> collisions = new Dictionary<GameObject, int>();

        /// <summary>Plays while active, until Stop, or until its duration has run when it does not loop.</summary>
        public bool isPlaying { get { return playing && gameObject.activeInHierarchy && (loop || Time.timeAsDouble - startTime < duration); } }

        /// <summary>
        /// A non-looping system stops counting as playing once duration has run; in Unity it keeps
        /// playing until the particles it emitted have died.
        /// </summary>
        public void Play()
        {
            playing = true;
            startTime = Time.timeAsDouble;
        }
        public void Stop() { playing = false; }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { playing = false; }

        /// <summary>
        /// The host's part of the physics: count particles of this system meet other, and
        /// OnParticleCollision is sent to this object.
        /// </summary>
        public void Collide(GameObject other, int count)
        {
            collisions[other] = count;
            gameObject.SendMessage("OnParticleCollision", other);
            collisions.Remove(other);
        }

        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            collisions.TryGetValue(go, out int count);
            // Every event's intersection is the other object's position; Unity gives the point
            // where each particle met the collider.
            for (int i = 0; i < count; i++) collisionEvents.Add(new ParticleCollisionEvent { intersection = go.transform.position });
            return count;
        }
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool isKinematic;
        public bool useGravity = true;
        public bool detectCollisions = true;
        public float maxAngularVelocity = 7f;

        public Vector3 position { get { return transform.position; } }

        /// <summary>Adds velocity away from the point, less with distance, none beyond the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 offset = position - (explosionPosition - Vector3.up * upwardsModifier);
            float distance = offset.magnitude;
            if (explosionRadius > 0f && Vector3.Distance(position, explosionPosition) > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - Mathf.Clamp01(Vector3.Distance(position, explosionPosition) / explosionRadius) : 1f;
            Vector3 push = (distance > 0f ? offset / distance : Vector3.up) * explosionForce * falloff;
            if (mode == ForceMode.Impulse || mode == ForceMode.Force) push /= mass;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) push *= Time.fixedDeltaTime;
            // Velocity changes at once, even when isKinematic is set; Unity applies the force in
            // the next physics step and moves no kinematic body.
            velocity += push;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            // Rotation is ignored, so a turned box keeps its unrotated extent; Unity's bounds
            // enclose the rotated box.
            get { return new Bounds(transform.TransformPoint(center), Renderer.Abs(Vector3.Scale(transform.lossyScale, size))); }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = -1;

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (var o in Engine.Live(typeof(Collider)))
                if (o is Collider c && c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
        }

        /// <summary>Hits the nearest active collider along the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            bool hit = false;
            foreach (var c in Colliders(layerMask))
            {
                if (!c.bounds.IntersectRay(ray, out float distance) || distance > maxDistance) continue;
                if (hit && distance >= hitInfo.distance) continue;
                hit = true;
                // The normal is the reversed ray direction; Unity gives the normal of the surface
                // that was hit.
                hitInfo = new RaycastHit { collider = c, distance = distance, point = ray.GetPoint(distance), normal = -ray.direction };
            }
            return hit;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var found = new List<Collider>();
            foreach (var c in Colliders(layerMask))
                if (c.bounds.SqrDistance(position) <= radius * radius) found.Add(c);
            return found.ToArray();
        }
    }
}
