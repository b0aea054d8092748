using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using PlayFab;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using Xunit;

/// <summary>
/// Notification, analytics, music, scene props, dancer blending and UI helpers.
/// </summary>
public class HelperTests : Fresh
{
    static Vector2 Size(GameObject go) { return ((RectTransform)go.transform).sizeDelta; }

    [Fact]
    public void RecordButtonToastsAndSendsAnalytics()
    {
        ToMainScene();
        var panel = Find("Notification Panel");
        Assert.False(panel.activeSelf);
        Run("click Record Button");
        Assert.True(panel.activeSelf);
        Assert.Equal("Recording started", Find("Notification Text").GetComponent<Text>().text);
        Assert.Equal(new Vector2(236, 80), Size(panel));
        Run("wait 2");
        var shown = Find("Record Time Text").GetComponent<TMPro.TMP_Text>().text;
        Run("click Record Button", "wait 2");
        Assert.True(panel.activeSelf);
        Assert.Equal("Recording Stopped. Saving..", Find("Notification Text").GetComponent<Text>().text);
        // The panel width follows the text: 236 for the start message, 316 for the longer stop
        // message.
        Assert.Equal(new Vector2(316, 80), Size(panel));
        // The stop toast hides about 3 s after it is shown.
        Run("wait 1.1");
        Assert.False(panel.activeSelf);

        var time = AnalyticsEvent.Events.Single(e => e.Name == "recording_idle").Data["record_time:"];
        Assert.Equal(shown, time);
        Assert.Equal("record_time:=" + shown, FirebaseAnalytics.Events.Single(e => e.Name == "recording_idle").Parameters.Single().ToString());
        var pf = PlayFabTitle.Current.PlayerEvents.Single(e => e.EventName == "recording_idle");
        Assert.Equal(shown, pf.Body["record_time:"].ToString());
    }

    [Fact]
    public void AnalyticsLimitsFirebaseAndHonoursConfig()
    {
        // 11 parameters: Unity and PlayFab get all 11 and Firebase gets none. With 10, Firebase
        // gets all 10.
        var many = Enumerable.Range(0, 11).ToDictionary(i => "p" + i, i => (object)i);
        AnalyticsManager.Custom("Many Params", many);
        // PlayFab = false skips PlayFab only. Unity = false skips Unity only. Firebase gets every
        // event.
        AnalyticsManager.Custom("Ten Params", many.Take(10).ToDictionary(p => p.Key, p => p.Value), new AnalyticsConfig { PlayFab = false });
        AnalyticsManager.Custom("No Params");
        AnalyticsManager.Custom("Quiet", null, new AnalyticsConfig { PlayFab = false });
        AnalyticsManager.Custom("Not Unity", null, new AnalyticsConfig { Unity = false });
        AnalyticsManager.Custom("Not Unity Params", many, new AnalyticsConfig { Unity = false });
        Run("wait 0.1");
        Assert.Equal(11, AnalyticsEvent.Events.Single(e => e.Name == "Many Params").Data.Count);
        Assert.Empty(FirebaseAnalytics.Events.Single(e => e.Name == "Many Params").Parameters);
        Assert.Equal(10, FirebaseAnalytics.Events.Single(e => e.Name == "Ten Params").Parameters.Length);
        Assert.Single(AnalyticsEvent.Events, e => e.Name == "Quiet");
        Assert.Single(FirebaseAnalytics.Events, e => e.Name == "Quiet");
        Assert.DoesNotContain(AnalyticsEvent.Events, e => e.Name.StartsWith("Not Unity"));
        Assert.Equal(2, FirebaseAnalytics.Events.Count(e => e.Name.StartsWith("Not Unity")));
        var names = PlayFabTitle.Current.PlayerEvents.Select(e => e.EventName).ToList();
        Assert.Contains("many_params", names);
        Assert.Contains("no_params", names);
        Assert.DoesNotContain("ten_params", names);
        Assert.DoesNotContain("quiet", names);
        Assert.Equal(11, PlayFabTitle.Current.PlayerEvents.Single(e => e.EventName == "many_params").Body.Count);
        // Slugs are lower-cased, spaces become underscores, other punctuation is dropped, and the
        // result is cut to 45 characters.
        Assert.Equal("reward_videofailed", AnalyticsManager.GenerateSlug("Reward Video-Failed!"));
        Assert.Equal(new string('a', 45), AnalyticsManager.GenerateSlug(new string('A', 50)));
    }

    [Fact]
    public void MusicPlaysOnceAndTheButtonMutesAllMusic()
    {
        ToMainScene();
        var music = Find("Music").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        var radio = new GameObject("Radio");
        radio.tag = "Music";
        // Muting reaches every AudioSource under any object tagged "Music", not only the scene's
        // own.
        var other = new GameObject("Speaker").AddComponent<AudioSource>();
        other.transform.SetParent(radio.transform);
        var image = Find("Music Button").GetComponent<Image>();
        Run("click Music Button");
        Assert.True(music.mute && other.mute);
        Assert.Equal("Mute", image.sprite.name);
        Run("click Music Button");
        Assert.False(music.mute || other.mute);
        Assert.Equal("Sound", image.sprite.name);

        // In scene 2 the music object does not play.
        SceneManager.LoadScene(2);
        Run("wait 0.1");
        Assert.False(Find("Music").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void TreeFacesTheCameraAndOnePresentShows()
    {
        ToMainScene();
        var tree = Find("Christmas Tree").transform;
        var to = Camera.main.transform.position - tree.position;
        to.y = 0;
        Assert.True((tree.forward - to.normalized).magnitude < 1e-4f);
        Assert.True((tree.up - Vector3.up).magnitude < 1e-4f);
        Assert.Equal(1, Find("Presents").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));

        var chosen = new HashSet<int>();
        // Over 12 seeds the randomizer always turns on exactly one child and picks each of the 3
        // at least once.
        for (int seed = 0; seed < 12; seed++)
        {
            Random.InitState(seed);
            var box = new GameObject("Box");
            for (int i = 0; i < 3; i++) new GameObject("Gift").transform.SetParent(box.transform);
            box.AddComponent<PresentRandomizer>();
            Run("wait 0.02");
            var on = box.transform.Cast<Transform>().Select((t, i) => t.gameObject.activeSelf ? i : -1).Where(i => i >= 0).ToList();
            chosen.Add(Assert.Single(on));
        }
        Assert.Equal(3, chosen.Count);
    }

    [Fact]
    public void DancerBlendsSmoothlyEachChangeTime()
    {
        Run("ar ready", "wait 2");
        var animator = Find("Dancer Model").GetComponent<Animator>();
        var v = new List<float>();
        // 225 samples of 0.02 s cover 4.5 s.
        for (int i = 0; i < 225; i++)
        {
            Run("wait 0.02");
            v.Add(animator.GetFloat("Blend"));
        }
        Assert.Equal(0f, v[0]);
        // Blend moves at most about 0.04 per 0.02 s step.
        Assert.All(v.Zip(v.Skip(1)), p => Assert.True(Mathf.Abs(p.Second - p.First) < 0.041f));
        var reached = Enumerable.Range(1, v.Count - 1).Where(i => v[i] != v[i - 1] && (v[i] == 0.5f || v[i] == 1f)).ToList();
        Assert.Equal(new[] { 0.5f, 1f, 0.5f, 1f }, reached.Select(i => v[i]));
        // The targets alternate 0.5 and 1, each reached 50 samples (1 s) after the last.
        Assert.All(reached.Zip(reached.Skip(1)), p => Assert.Equal(50, p.Second - p.First));
    }

    [Fact]
    public void EmptySpriteIsOneCachedWhitePixel()
    {
        var sprite = EmptySprite.Get();
        // The sprite is built once and reused.
        Assert.Same(sprite, EmptySprite.Get());
        Assert.Equal(new Rect(0, 0, 1, 1), sprite.rect);
        Assert.Equal(1, sprite.texture.width);
        Assert.Equal(Color.white, sprite.texture.GetPixel(0, 0));
    }

    [Fact]
    public void OpeningTheShopSetsTheImageRadii()
    {
        ToMainScene();
        Find("Shop Button").GetComponent<Button>().onClick.Invoke();
        Vector4 R(string name) { return Find(name).GetComponent<ProceduralImage>().radius; }
        Assert.Equal(new Vector4(450, 450, 450, 450), R("Shop Background"));
        Assert.Equal(new Vector4(24, 24, 24, 24), R("Shop Header"));
        Assert.Equal(new Vector4(0, 0, 30, 30), R("Shop Footer"));
        Assert.Equal(new Vector4(4, 8, 12, 16), R("Coins Badge"));
    }
}
