/*
 * Checks screen recording. It covers when the record button shows and how the timer counts. It
 * checks what stopping does: a toast, an event carrying the final time, a disposed audio recorder
 * and a shared saved file. It also checks that mode changes stop a running recording, and covers
 * the replay camera's MP4 and GIF recordings. AssertStoppedAndSaved is the shared check after each
 * stop; it counts share lines in the log to tell how many recordings have been saved so far.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Analytics;
using NatCorderU.Core;
using NatCorderU.Core.Recorders;
using NatCorderU.Examples;
using NatShareU;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RecordingTests : Fresh
{
    bool HolderShown => Find("Record Holder").activeSelf;
    string Timer => Find("Record Time Text").GetComponent<TMP_Text>().text;
    string Toast => Find("Notification Text").GetComponent<Text>().text;
    int Idles => FirebaseAnalytics.Events.Count(e => e.Name == "recording_idle");

    [Fact]
    public void RecordButtonShowsOnlyWhenConfigAllows()
    {
        // Until a sign-in succeeds the holder stays hidden, even across opening and closing the
        // shop. Afterwards the shop hides it and closing the shop shows it again.
        PlayFabTitle.Current.RefuseLogin = true;
        PlayerPrefs.SetInt("first_launch", 0);
        ToMainScene(false);
        Assert.False(HolderShown);
        Run("click Shop Button", "click Close Shop Button");
        Assert.False(HolderShown);
        PlayFabTitle.Current.RefuseLogin = false;
        PlayFabAuthService.Instance.Authenticate();
        Run("wait 0.5");
        Assert.True(HolderShown);
        Run("click Shop Button");
        Assert.False(HolderShown);
        Run("click Close Shop Button");
        Assert.True(HolderShown);
    }

    [Fact]
    public void RecordCountsRealSecondsThenStopSavesAndShares()
    {
        ToMainScene();
        var gm = Object.FindObjectOfType<GameManager>();
        var cam = Camera.main;
        Run("click Record Button");
        Assert.Equal("Recording started", Toast);
        Assert.True(Find("Watermark").activeSelf);
        Assert.True(Find("Record Button").GetComponent<Animator>().GetBool("play"));
        Assert.True(Find("Record Time Text").activeSelf);
        // The running timer is minutes:seconds without padding and counts real seconds.
        Assert.Equal("0:0", Timer);
        Run("wait 1");
        Assert.Equal("0:1", Timer);
        // Setting the private second counter to 59 shows the rollover: one more second gives 1:0,
        // five more give 1:5.
        Put(gm, "_currentTime", 59);
        Run("wait 1");
        Assert.Equal("1:0", Timer);
        Run("wait 5");
        Assert.Equal("1:5", Timer);
        var video = cam.GetComponent<CameraRecorder>();
        Assert.Same(video, Get<CameraRecorder>(gm, "videoRecorder"));
        Assert.True(video.frameCount > 0);
        var audio = Get<AudioRecorder>(gm, "audioRecorder");
        Assert.Same(cam.GetComponent<AudioListener>(), Get<AudioListener>(audio, "listener"));
        Assert.Contains(FirebaseAnalytics.Events, e => e.Name == "recording_start");
        Run("click Record Button");
        Assert.Equal("Recording Stopped. Saving..", Toast);
        // The recording_idle event carries a single parameter, the time shown when recording
        // stopped.
        Assert.Equal("record_time:=1:5", FirebaseAnalytics.Events.Last(e => e.Name == "recording_idle").Parameters.Single().ToString());
        Assert.True(Get<bool>(audio, "disposed"));
        Assert.False(Find("Record Button").GetComponent<Animator>().GetBool("play"));
        AssertStoppedAndSaved(1);
    }

    [Fact]
    public void ModeChangeWhileRecordingStopsAndSaves()
    {
        ToMainScene();
        // Each round starts a recording and ends it with a different click. Mandala mode is
        // entered before the shop round and the shop is closed before the tutorial round, so every
        // click is a real change.
        var changes = new[] { "Draw Button", "Draw Button", "Mandala Button", "Shop Button", "Tutorial Button" };
        for (int i = 0; i < changes.Length; i++)
        {
            if (i == 4) Run("click Close Shop Button");
            if (i == 3) Run("click Mandala Button");
            Run("click Record Button", "wait 1.5", "click " + changes[i]);
            Assert.Equal(i + 1, Idles);
            AssertStoppedAndSaved(i + 1);
        }
    }

    void AssertStoppedAndSaved(int saves)
    {
        Assert.False(NatCorder.IsRecording);
        // After a stop the timer reads 00:00, a different format from the running count.
        Assert.Equal("00:00", Timer);
        Assert.False(Find("Record Time Text").activeSelf);
        Assert.False(Find("Watermark").activeSelf);
        Run("wait 0.1");
        Assert.Null(Camera.main.GetComponent<CameraRecorder>());
        var shared = Log.Split('\n').Where(l => l.StartsWith("NatShare: share ")).ToList();
        Assert.Equal(saves, shared.Count);
        // Each share line starts with the 16-character prefix "NatShare: share ". Only the file
        // name of the path is used, looked up in the camera roll folder.
        var path = shared.Last().Substring(16).Trim();
        Assert.True(File.Exists(Path.Combine(NatShare.CameraRollPath, Path.GetFileName(path))));
    }

    [Fact]
    public void ReplayCamRecordsWithMicrophoneAndPlaysTheSavedVideo()
    {
        ToMainScene();
        var replay = Find("Replay Cam").GetComponent<ReplayCam>();
        var mic = replay.microphoneSource;
        // The microphone has no samples in its first frame: waiting for them must not hang the game.
        Assert.True(Task.Run(() => Run("click Replay Record Button")).Wait(5000));
        Assert.Contains("NatCorder: recording MP4 720x1280 @30fps 5909760bps keyframe 3, 48000Hz 2ch", Log);
        Assert.True(Microphone.IsRecording(null));
        Assert.True(mic.isPlaying && mic.loop && mic.mute && mic.timeSamples > 0);
        // Stopping ends microphone capture, stops and unmutes the mic source, and passes the saved
        // path to the full screen player.
        Run("wait 1", "click Replay Stop Button");
        Assert.False(Microphone.IsRecording(null));
        Assert.False(mic.isPlaying || mic.mute);
        Assert.False(NatCorder.IsRecording);
        Run("wait 0.1");
        Assert.Null(Camera.main.GetComponent<CameraRecorder>());
        var path = Log.Split('\n').Single(l => l.StartsWith("Saved recording to: ")).Substring(20).Trim();
        Assert.True(File.Exists(path));
        Assert.Contains("PlayFullScreenMovie: " + path, Log);

        // GIF recording has no audio, so the microphone stays off, and the camera recorder keeps
        // every 5th frame.
        replay.container = Container.GIF;
        Run("click Replay Record Button");
        Assert.Contains("NatCorder: recording GIF 720x1280 @10fps 5909760bps keyframe 3, no audio", Log);
        Assert.False(Microphone.IsRecording(null));
        Assert.Equal(5, Camera.main.GetComponent<CameraRecorder>().recordEveryNthFrame);
        Run("wait 1", "click Replay Stop Button");
        Assert.False(NatCorder.IsRecording);
        Assert.DoesNotContain("Exception", Log);
    }
}
