using UnityEngine;
using NatCorderU.Core;
using NatCorderU.Core.Recorders;
using NatCorderU.Core.Clocks;
using System.IO;
using System.Collections;

namespace NatCorderU.Examples {
    public class ReplayCam : MonoBehaviour {

        [Header("Recording")]
        public Container container = Container.MP4;
        
        [Header("Microphone")]
        public bool recordMicrophone;
        public AudioSource microphoneSource;
        
        private CameraRecorder videoRecorder;
        private AudioRecorder audioRecorder;
        private IClock recordingClock;

        public void StartRecording () {
            // Start recording
            recordMicrophone &= container == Container.MP4; // mic not supported in WebM
            // Width is fixed and height keeps the screen's aspect, truncated by integer division;
            // a 1080x1920 portrait screen gives 720x1280.
            var width = 720; var height = width * Screen.height / Screen.width;
            var frameRate = container == Container.GIF ? 10 : 30;
            var videoBitrate = 5909760;
            var videoFormat = new VideoFormat(width, height, frameRate, videoBitrate, keyframeInterval: 3);
            var audioFormat = recordMicrophone ? AudioFormat.Unity : AudioFormat.None;
            recordingClock = new RealtimeClock();
            NatCorder.StartRecording(container, videoFormat, audioFormat, OnReplay);
            // Create recorders
            this.videoRecorder = CameraRecorder.Create(Camera.main, recordingClock);
            if (container == Container.GIF) videoRecorder.recordEveryNthFrame = 5; // 30FPS -> 6FPS
            if (recordMicrophone) {
                StartCoroutine(StartMicrophone());
                this.audioRecorder = AudioRecorder.Create(microphoneSource, true, recordingClock);
            }
        }

        /// <summary>
        /// Loops a 60 s, 48 kHz clip from the default device and waits frame by frame until it has
        /// samples, then starts playback at the write position so the source follows the live input.
        /// </summary>
        private IEnumerator StartMicrophone () {
            // Rewind audio and play
            microphoneSource.clip = Microphone.Start(null, true, 60, 48000);
            while (Microphone.GetPosition(null) <= 0) yield return null;
            microphoneSource.timeSamples = Microphone.GetPosition(null);
            microphoneSource.loop = true;
            microphoneSource.Play();
        }

        public void StopRecording () {
            // Stop mic
            if (recordMicrophone) {
                Microphone.End(null);
                microphoneSource.Stop();
                audioRecorder.Dispose();
            }
            // Stop capture and cleanup
            videoRecorder.Dispose();
            NatCorder.StopRecording();
        }

        private void OnReplay (string path) {
            // Playback recording
            Debug.Log("Saved recording to: " + path);
            Handheld.PlayFullScreenMovie(path);
        }
    }
}
