using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Placing, lighting, bursting and pooling each firework kind.
/// </summary>
public class FireworkTests : Fresh
{
    static FireworkConfig Cfg(string id) { return Assets.Config(id); }
    /// <summary>
    /// Occurrences of text in the log: n matches split it into n + 1 pieces.
    /// </summary>
    int Count(string text) { return Log.Split(text).Length - 1; }
    string Toast() { return Find("Notification Text").GetComponent<Text>().text; }
    static void Near(float want, float got, float tol = 0.03f) { Assert.InRange(got, want - tol, want + tol); }

    void Play() { ToMainScene(); Run("plane 0 0 1"); }

    /// <summary>Places NAME from its slot and lights it; returns 0.02 s after StartFirework ran.</summary>
    Fireworks Burst(string name)
    {
        Run($"tap {name} Slot", $"hit {name}(Clone) 3", "wait 1");
        return Find(name + "(Clone)").GetComponent<Fireworks>();
    }

    [Fact]
    public void TapPlacesOnTheFloorUnlessLockedEmptyOrMissed()
    {
        Cfg("chakra").Quantity = 0;
        ToMainScene();
        Run("tap Candle Slot", "plane 0 0 1");
        Assert.Equal(5, ObjectPooler.current.GetCurrentActiveFireworksQuantity()["candle"]);
        var counts = Assets.Kinds.Select(k => Find(k.name + " Slot").GetComponentInChildren<TMP_Text>()).ToArray();
        // Blanking the texts shows which slots get rewritten. A slot with a null _countText must
        // not throw.
        foreach (var c in counts) c.text = "";
        Put(Find("Cracker Garland Slot").GetComponent<UIInventory>(), "_countText", null);
        Run("tap Candle Slot");
        var candle = Find("Candle(Clone)");
        var holder = Find("Object Holder").transform;
        Assert.True(candle.activeInHierarchy);
        Assert.Same(holder, candle.transform.parent);
        Assert.True(Vector3.Distance(new Vector3(0, 0.05f, 1.5f), candle.transform.position) < 1e-4f);
        // Candle drops from 5 to 4 after one placement. Chakra shows its 0, and the null-text
        // garland stays blank.
        Assert.Equal(new[] { "4", "0", "", "5", "5", "5", "5", "5" }, counts.Select(c => c.text));

        Run("tap Set Rocket Slot");
        Assert.Equal("Unlock this item from Shop.", Toast());
        Assert.Equal(5, ObjectPooler.current.GetCurrentActiveFireworksQuantity()["set_rocket"]);
        Run("tap Chakra Slot");
        Assert.Equal("Your collection is empty. Buy more from Shop.", Toast());
        // The locked and empty taps place nothing, so only the candle is in the holder.
        Assert.Equal(1, holder.childCount);
        Assert.Null(Object.FindObjectOfType<SetRocket>());
        Assert.Null(Object.FindObjectOfType<Chakra>());
    }

    [Fact]
    public void LitAtTheThresholdBurstsOnceThenReturnsToThePoolIntact()
    {
        var names = new[] { "Candle", "Set Rocket", "Sparkling Cracker" };
        foreach (var n in names) Assets.Fireworks.fireworksList.Find(c => c.fireworkName == n).lightTime = 2f;
        Cfg("set_rocket").IsLocked = false;
        Random.InitState(1);
        Play();
        foreach (var n in names)
        {
            Run($"tap {n} Slot");
            var go = Find(n + "(Clone)");
            var fw = go.GetComponent<Fireworks>();
            var cfg = fw.fireworksConfig;
            // At lightTime 2 the flare animator runs at 0.5.
            Assert.Equal(0.5f, fw.lightFlare.GetComponent<Animator>().speed);
            int vibes = Count("Handheld.Vibrate");
            // A hit on an object tagged "Plane", or a hit 2, does not light it. Only hit 1
            // followed by hit 3 lights it, with one vibration.
            go.tag = "Plane";
            Run($"hit {n}(Clone) 3");
            go.tag = "Untagged";
            Run($"hit {n}(Clone) 2");
            Assert.False(fw.IsLit || fw.lightFlare.activeSelf);
            Run($"hit {n}(Clone) 1", $"hit {n}(Clone) 3");
            Assert.True(fw.IsLit && fw.lightFlare.activeSelf);
            Assert.Equal(vibes + 1, Count("Handheld.Vibrate"));

            // The burst lands at lightTime: the quantity is unchanged at 1.9 s and is 4, with one
            // burst counted, at 2.0 s.
            Run("wait 1.9");
            Assert.Equal(5, (int)cfg.Quantity);
            Run("wait 0.1");
            Assert.Equal((4, 1), ((int)cfg.Quantity, (int)cfg.TotalBurstQuantity));
            Assert.Equal(1, Count($"PlayClipAtPoint: {n} Burst"));
            var fx = Get<GameObject>(fw, "particleSystemObject");
            var broken = Get<GameObject>(fw, "_destoryedObject");
            Assert.True(fx.GetComponent<ParticleSystem>().isPlaying && broken.activeInHierarchy);
            Assert.False(fw.normalObject.activeSelf || fw.lightFlare.activeSelf);

            // 4 s after the burst the particle object is gone but the firework is still active. 2
            // s later it is inactive and unparented, back in the pool.
            Run("wait 4");
            Assert.True(fx == null && go.GetComponent<ObjectDestroyer>().enabled && go.activeSelf);
            Run("wait 2");
            Assert.False(go.activeSelf);
            Assert.Null(go.transform.parent);
            Run($"tap {n} Slot");
            // The same pooled object comes back unlit and whole, and the broken piece has been
            // destroyed.
            Assert.True(go.activeInHierarchy && !fw.IsLit && fw.normalObject.activeSelf && broken == null);
        }
        // Fallen out of bounds, it goes back at once, and its timer keeps off the reused firework.
        Run("hit Sparkling Cracker(Clone) 3", "wait 6.1");
        var fallen = Find("Sparkling Cracker(Clone)");
        // y -11 is out of bounds.
        fallen.transform.position = new Vector3(0, -11, 0);
        Run("wait 1");
        Assert.False(fallen.activeSelf);
        Run("tap Sparkling Cracker Slot", "wait 1");
        Assert.True(fallen.activeSelf);
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void ChakraSpinsUpAboutMinusYThenSlowsAlongItsDecreaseCurve()
    {
        Play();
        var fw = Burst("Chakra");
        var rb = fw.GetComponent<Rigidbody>();
        var fx = Get<GameObject>(fw, "particleSystemObject").transform;
        Run("wait 0.48");
        Assert.Equal(0f, rb.angularVelocity.x);
        // About 0.5 s after lighting it spins near -50 about y, and near -100 by 2.5 s.
        Near(-50f, rb.angularVelocity.y, 3f);
        Run("wait 2");
        Near(-100f, rb.angularVelocity.y, 0.01f);
        Near(1f, fx.localScale.x, 0.001f);
        Run("wait 1");
        Near(0.5f, fx.localScale.x, 0.03f);
        // Slowing follows the effect's scale: at scale 0.5 the spin is -100 × 0.5 = -50.
        Near(-100f * fx.localScale.x, rb.angularVelocity.y, 0.01f);
        Run("wait 0.6");
        Assert.Equal(Vector3.zero, rb.angularVelocity);
        Assert.Equal(Vector3.zero, fx.localScale);

        Run("wait 6");
        // The pooled chakra is reused and spins up again from rest.
        Assert.Same(fw, Burst("Chakra"));
        Run("wait 0.48");
        Near(-50f, rb.angularVelocity.y, 3f);
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void CrackerGarlandHangsFrozenThenBurstsOneByOneAndLeavesThePool()
    {
        Play();
        Run("tap Cracker Garland Slot");
        var go = Find("Cracker Garland(Clone)");
        var crackers = Enumerable.Range(1, 4).Select(i => go.transform.Find("Cracker " + i).GetComponent<Rigidbody>()).ToArray();
        var bursts = Enumerable.Range(1, 4).Select(i => go.transform.Find("Burst " + i).gameObject).ToArray();
        // The crackers hang kinematic with no gravity until the garland is lit.
        Assert.All(crackers, r => Assert.True(r.isKinematic && !r.useGravity));
        Burst("Cracker Garland");
        Assert.All(crackers, r => Assert.True(!r.isKinematic && r.useGravity));
        Assert.Equal(new[] { true, false, false, false }, bursts.Select(b => b.activeSelf));
        Run("wait 0.1");
        // One cracker bursts every 0.1 s, and each is destroyed 0.1 s after its burst.
        Assert.Equal(new[] { true, true, false, false }, bursts.Select(b => b.activeSelf));
        Assert.Equal(1, Count("PlayClipAtPoint: Cracker at"));
        Run("wait 0.1");
        Assert.True(crackers[0] == null && crackers[1] != null);
        Run("wait 0.4");
        Assert.All(bursts, b => Assert.True(b.activeSelf));
        Assert.Equal(4, Count("PlayClipAtPoint: Cracker at"));
        Assert.All(crackers, r => Assert.True(r == null));
        Run("wait 5.4");
        // The garland is destroyed rather than pooled, so the next tap creates a new one.
        Assert.True(go == null);
        Run("tap Cracker Garland Slot");
        Assert.True(Find("Cracker Garland(Clone)").activeInHierarchy);
    }

    [Fact]
    public void FlowerpotShrinksLanternRisesRocketFliesAndHides()
    {
        Random.InitState(7);
        Play();
        var fx = Get<GameObject>(Burst("Flowerpot"), "particleSystemObject");
        Run("wait 1.98");
        // The flowerpot effect is at half height about 2 s in. It ends at zero scale, stopped but
        // not destroyed.
        Near(0.5f, fx.transform.localScale.y, 0.015f);
        Run("wait 1.1");
        Assert.Equal(Vector3.zero, fx.transform.localScale);
        Assert.False(fx.GetComponent<ParticleSystem>().isPlaying);
        Assert.True(fx != null);

        var lantern = Burst("Lantern");
        float speed = Get<float>(lantern, "_actualSpeed"), y = lantern.transform.position.y;
        // The lantern speed is random within 0.05 to 1, and it rises by that much each second.
        Assert.InRange(speed, 0.05f, 1f);
        Assert.NotEqual(0.05f, speed);
        Run("wait 1");
        Near(y + speed, lantern.transform.position.y, 0.001f);

        var rocket = Get<GameObject>(Burst("Rocket"), "_rocket");
        Run("wait 0.98");
        // The rocket is about 5 up after 1 s with collisions off. By about 2 s it is hidden and
        // reset to its origin.
        Near(5f, rocket.transform.localPosition.y, 0.11f);
        Assert.False(rocket.GetComponent<Rigidbody>().detectCollisions);
        Run("wait 1.1");
        Assert.False(rocket.activeSelf);
        Assert.Equal(Vector3.zero, rocket.transform.localPosition);
    }

    [Fact]
    public void SetRocketPushesAndLightsLayer8BodiesInItsMultipliedRadiusOnce()
    {
        Random.InitState(3);
        Cfg("set_rocket").IsLocked = false;
        // lightProbability 1 lights every body the blast reaches.
        Put(Cfg("set_rocket").particleSystem.GetComponent<ExplosionForce>(), "lightProbability", 1f);
        Play();
        // x offsets 1 and -1 should be pushed equally in opposite directions. 15 is inside the
        // multiplied radius and 25 is outside it.
        var near = new[] { ("Candle", 1f), ("Cracker Garland", -1f), ("Chakra", 15f), ("Flowerpot", 25f) };
        var fws = near.Select(p =>
        {
            Run($"tap {p.Item1} Slot");
            var g = Find(p.Item1 + "(Clone)");
            g.transform.position = new Vector3(p.Item2, 0.05f, 1.5f);
            return g.GetComponent<Fireworks>();
        }).ToArray();
        // A second layer-8 collider on the candle checks that a body is pushed once, not once per
        // collider.
        var extra = new GameObject("Second Collider", typeof(BoxCollider)) { layer = 8 };
        extra.transform.SetParent(fws[0].transform, false);
        var rbs = fws.Select(f => f.GetComponent<Rigidbody>()).ToArray();
        var cracker = fws[1].transform.Find("Cracker 1").GetComponent<Rigidbody>();

        Run("tap Set Rocket Slot", "hit Set Rocket(Clone) 3", "wait 0.98");
        Assert.NotNull(Find("Set Rocket Effect(Clone)"));
        // The effect appears at 0.98 s, but velocities only change one step later.
        Run("wait 0.02");
        Assert.All(rbs, r => Assert.Equal(Vector3.zero, r.velocity));
        Run("wait 0.02");
        Assert.True(rbs[0].velocity.x > 0 && rbs[1].velocity.x < 0 && rbs[2].velocity.x > 0);
        Near(rbs[1].velocity.magnitude, rbs[0].velocity.magnitude, 1e-4f);
        Assert.Equal(Vector3.zero, rbs[3].velocity);
        Assert.Equal(Vector3.zero, cracker.velocity);
        Assert.Equal(new[] { true, true, true, false }, fws.Select(f => f.IsLit));
        var v = rbs[0].velocity;
        Run("wait 0.2");
        // The push is a single impulse, so the velocity holds afterwards.
        Assert.Equal(v, rbs[0].velocity);
    }
}
