// Stand-in for NatCorder's recorders (NatCorderU.Core.Recorders): the camera recorder is a
// component on the camera that counts the frames it records while NatCorder is recording; the
// audio recorder holds its source (muting it when asked) or its listener until disposed.
using System;
using UnityEngine;
using NatCorderU.Core.Clocks;

namespace NatCorderU.Core.Recorders
{
    public sealed class CameraRecorder : MonoBehaviour, IDisposable
    {
        public int recordEveryNthFrame = 1;
        IClock clock;
        int seen;
        bool disposed;

        /// <summary>The frames recorded so far.</summary>
        public int frameCount { get; private set; }

        public static CameraRecorder Create(Camera camera, IClock clock = null)
        {
            var go = camera != null ? camera.gameObject : new GameObject("CameraRecorder");
            var recorder = go.AddComponent<CameraRecorder>();
            recorder.clock = clock ?? new RealtimeClock();
            return recorder;
        }

        void Update()
        {
            if (disposed || !NatCorder.IsRecording) return;
            // Frames are counted once per Update here, whether or not the camera renders; the real
            // CameraRecorder captures the images the camera renders.
            if (seen++ % Math.Max(1, recordEveryNthFrame) != 0) return;
            frameCount++;
            NatCorder.CommitFrame();
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Destroy(this);
        }
    }

    public sealed class AudioRecorder : IDisposable
    {
        readonly AudioSource source;
        readonly bool wasMuted;
        bool disposed;

        readonly IClock clock;
        AudioListener listener;

        AudioRecorder(AudioSource source, bool mute, IClock clock)
        {
            this.source = source;
            this.clock = clock ?? new RealtimeClock();
            if (source != null)
            {
                wasMuted = source.mute;
                if (mute) source.mute = true;
            }
        }

        public static AudioRecorder Create(AudioListener audioListener, IClock clock = null) { return new AudioRecorder(null, false, clock) { listener = audioListener }; }
        public static AudioRecorder Create(AudioSource audioSource, bool mute = false, IClock clock = null) { return new AudioRecorder(audioSource, mute, clock); }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (source != null) source.mute = wasMuted;
        }
    }
}
