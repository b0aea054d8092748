// Stand-in for Unity's engine (UnityEngine): AnimationCurve, Keyframe and Gradient.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        Keyframe[] _keys;

        public AnimationCurve() : this(new Keyframe[0]) { }

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys == null ? new Keyframe[0] : keys.OrderBy(k => k.time).ToArray();
        }

        public Keyframe[] keys => (Keyframe[])_keys.Clone();

        // Linear between the keys, held at the first and last values outside them.
        public float Evaluate(float time)
        {
            int n = _keys.Length;
            if (n == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            if (time >= _keys[n - 1].time) return _keys[n - 1].value;
            for (int i = 1; i < n; i++)
            {
                Keyframe a = _keys[i - 1], b = _keys[i];
                if (time > b.time) continue;
                float span = b.time - a.time;
                if (span <= 0f) return b.value;
                // Unity interpolates with each key's tangents as a cubic Hermite curve, so this
                // straight line between keys matches it only when tangents lie along it.
                return a.value + (b.value - a.value) * ((time - a.time) / span);
            }
            return _keys[n - 1].value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }

    public class Gradient
    {
        public Gradient() { }
    }
}
