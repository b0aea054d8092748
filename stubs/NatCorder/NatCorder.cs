// Stand-in for the NatCorder video recorder (NatCorderU.Core): a recording session counts the
// frames its recorders commit; StopRecording writes a placeholder file naming the format and the
// frame count in a temporary folder and hands its path to the callback on a later frame.
using System;
using System.IO;
using UnityEngine;

namespace NatCorderU.Core
{
    public enum Container { MP4, HEVC, WEBM, GIF }

    public struct VideoFormat
    {
        public readonly int width, height, framerate, bitrate, keyframeInterval;

        public VideoFormat(int width, int height, int framerate = 30, int bitrate = 5909760, int keyframeInterval = 3)
        {
            this.width = width;
            this.height = height;
            this.framerate = framerate;
            this.bitrate = bitrate;
            this.keyframeInterval = keyframeInterval;
        }

        public override string ToString() { return width + "x" + height + " @" + framerate + "fps " + bitrate + "bps keyframe " + keyframeInterval; }
    }

    public struct AudioFormat
    {
        public readonly int sampleRate, channelCount;

        public AudioFormat(int sampleRate, int channelCount)
        {
            this.sampleRate = sampleRate;
            this.channelCount = channelCount;
        }

        /// <summary>The engine's audio: 48 kHz stereo.</summary>
        public static AudioFormat Unity { get { return new AudioFormat(48000, 2); } }
        public static AudioFormat None { get { return new AudioFormat(0, 0); } }

        public override string ToString() { return channelCount == 0 ? "no audio" : sampleRate + "Hz " + channelCount + "ch"; }
    }

    public static class NatCorder
    {
        static Container container;
        static VideoFormat videoFormat;
        static AudioFormat audioFormat;
        static Action<string> callback;
        static int frames, saved;

        /// <summary>
        /// Recordings go under the system temporary path here, whereas the real NatCorder saves
        /// them under the app's persistent data path.
        /// </summary>
        internal static string Folder { get { return Path.Combine(Path.GetTempPath(), "natcorder-standin"); } }

        public static bool IsRecording { get; private set; }

        public static void StartRecording(Container container, VideoFormat videoFormat, AudioFormat audioFormat, Action<string> recordingCallback)
        {
            if (IsRecording)
            {
                Debug.LogError("NatCorder: cannot start recording while already recording");
                return;
            }
            NatCorder.container = container;
            NatCorder.videoFormat = videoFormat;
            NatCorder.audioFormat = audioFormat;
            callback = recordingCallback;
            frames = 0;
            IsRecording = true;
            Debug.Log("NatCorder: recording " + container + " " + videoFormat + ", " + audioFormat);
        }

        /// <summary>A recorder hands over a frame of the session.</summary>
        internal static void CommitFrame() { if (IsRecording) frames++; }

        public static void StopRecording()
        {
            if (!IsRecording)
            {
                Debug.LogWarning("NatCorder: cannot stop recording because nothing is recording");
                return;
            }
            IsRecording = false;
            Directory.CreateDirectory(Folder);
            string extension = container == Container.WEBM ? ".webm" : container == Container.GIF ? ".gif" : ".mp4";
            string path = Path.Combine(Folder, "recording_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff") + "_" + (++saved) + extension);
            File.WriteAllText(path, "NatCorder stand-in recording\n" + container + " " + videoFormat + ", " + audioFormat + "\nframes: " + frames + "\n");
            var done = callback;
            callback = null;
            Debug.Log("NatCorder: saved " + frames + " frames to " + path);
            if (done != null) Engine.Later(() => done(path));
        }
    }
}
