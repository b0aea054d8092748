// The game's assets, made once and shared by both scenes as the editor's asset files would be: a
// FireworkConfig with its prefabs for each kind, the fireworks list and the player config.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class Assets
{
    /// <summary>Each kind: its class, id, name and whether it starts locked.</summary>
    public static readonly (Type kind, string id, string name, bool locked)[] Kinds =
    {
        (typeof(Candle), "candle", "Candle", false),
        (typeof(Chakra), "chakra", "Chakra", false),
        (typeof(CrackerGarland), "cracker_garland", "Cracker Garland", false),
        (typeof(Flowerpot), "flowerpot", "Flowerpot", false),
        (typeof(Lantern), "lantern", "Lantern", true),
        (typeof(Rocket), "rocket", "Rocket", false),
        (typeof(SetRocket), "set_rocket", "Set Rocket", true),
        (typeof(SparklingCracker), "sparkling_cracker", "Sparkling Cracker", false),
    };

    const int FireworksLayer = 8;

    static FireworksListConfig fireworks;
    static PlayerConfig player;

    public static PlayerConfig Player
    {
        get
        {
            if (player == null)
            {
                player = ScriptableObject.CreateInstance<PlayerConfig>();
                player.initialCoins = 500;
            }
            return player;
        }
    }

    public static FireworksListConfig Fireworks
    {
        get
        {
            if (fireworks == null)
            {
                fireworks = ScriptableObject.CreateInstance<FireworksListConfig>();
                fireworks.fireworksList = new List<FireworkConfig>();
                foreach (var kind in Kinds) fireworks.fireworksList.Add(Firework(kind.kind, kind.id, kind.name, kind.locked));
                var lockedSlot = Prefab("Inventory Lock", typeof(RectTransform));
                lockedSlot.tag = "LockUI";
                fireworks.lockedInventoryUIPrefab = lockedSlot;
                var lockedEntry = Prefab("Shop Lock", typeof(RectTransform), typeof(UIShopLock));
                lockedEntry.tag = "ShopLockUI";
                Button("Unlock Button", lockedEntry.transform, null);
                fireworks.lockedShopUIPrefab = lockedEntry;
            }
            return fireworks;
        }
    }

    public static FireworkConfig Config(string id) { return Fireworks.fireworksList.Find(c => c.fireworkID == id); }

    static FireworkConfig Firework(Type kind, string id, string name, bool locked)
    {
        var config = ScriptableObject.CreateInstance<FireworkConfig>();
        config.name = name;
        config.fireworkName = name;
        config.fireworkID = id;
        config.BundleID = id + "_bundle";
        config.maxQuantity = 50;
        config.initialQuantity = 5;
        config.buyingQuantityMultiples = 5;
        config.buyingCost = 100;
        config.lightTime = 1f;
        config.particleActiveTime = 4f;
        config.destroyDelayTime = 2f;
        config.numberOfCollisionToLight = 3;
        config.isLocked = locked;
        config.particleAudio = new[] { Sound(name + " Burst") };
        config.particleSystem = Effect(name, kind == typeof(SetRocket));
        config.modelDestroyedPrefab = Prefab(name + " Broken", typeof(MeshRenderer));
        config.modelPrefab = Model(kind, name, config);
        config.uiShopPrefab = ShopEntry(name, config);
        return config;
    }

    /// <summary>The firework's effect; the set rocket's also pushes and lights the fireworks around it.</summary>
    static GameObject Effect(string name, bool explodes)
    {
        var effect = Prefab(name + " Effect", typeof(ParticleSystem));
        effect.GetComponent<ParticleSystem>().loop = true;
        Particles("Sparks", effect.transform, true);
        if (explodes)
        {
            effect.AddComponent<ParticleSystemMultiplier>().multiplier = 2f;
            effect.AddComponent<ExplosionForce>();
        }
        return effect;
    }

    /// <summary>The firework on the floor: the kind's component, a body, its model and its flare.</summary>
    static GameObject Model(Type kind, string name, FireworkConfig config)
    {
        var root = Prefab(name, typeof(Rigidbody), typeof(ObjectDestroyer));
        root.layer = FireworksLayer;
        Set(root.GetComponent<ObjectDestroyer>(), ("_fireworkConfig", config), ("_destoryAfter", kind == typeof(CrackerGarland)));
        var model = Make("Model", root.transform, typeof(MeshRenderer), typeof(BoxCollider));
        model.layer = FireworksLayer;
        model.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        var flare = Make("Light Flare", root.transform, typeof(Animator), typeof(LightFlare));
        Set(flare.GetComponent<LightFlare>(), ("_fireworkConfig", config));
        var firework = (Fireworks)root.AddComponent(kind);
        firework.fireworksConfig = config;
        firework.normalObject = model;
        firework.lightFlare = flare;
        if (kind == typeof(Chakra))
            Set(firework, ("_velocityIncreaseCurve", AnimationCurve.Linear(0, 0, 1, 1)), ("_velocityDecreaseCurve", AnimationCurve.Linear(0, 1, 1, 0)));
        else if (kind == typeof(Flowerpot))
            Set(firework, ("_particleDecreaseCurve", AnimationCurve.Linear(0, 1, 1, 0)));
        else if (kind == typeof(Rocket))
        {
            var rocket = Make("Rocket Body", root.transform, typeof(Rigidbody));
            Set(firework, ("_rocket", rocket), ("_moveToPosition", new Vector3(0, 10, 0)), ("_timeToMove", 2f));
        }
        else if (kind == typeof(CrackerGarland))
        {
            Set(firework, ("_firecrackerSound", Sound("Cracker")));
            for (int i = 1; i <= 4; i++)
            {
                var cracker = Make("Cracker " + i, root.transform, typeof(Rigidbody), typeof(BoxCollider));
                cracker.tag = "Cracker";
                cracker.transform.localPosition = new Vector3(0, 0.1f * i, 0);
                var burst = Inactive(Make("Burst " + i, root.transform));
                Particles("Burst Sparks", burst.transform, false);
                burst.tag = "Cracker Garland Particle";
            }
        }
        return root;
    }

    /// <summary>The firework's entry in the shop: held quantity, pack size, cost and the max-limit banner.</summary>
    static GameObject ShopEntry(string name, FireworkConfig config)
    {
        var entry = Prefab(name + " Shop Entry", typeof(RectTransform), typeof(Image), typeof(UIShop));
        var banner = Make("Max Limit Banner", entry.transform, typeof(RectTransform), typeof(Animator));
        Set(entry.GetComponent<UIShop>(),
            ("_fireworkConfig", config),
            ("_currentQuantityField", Label("Held", entry.transform)),
            ("_shopQuantityField", Label("Pack", entry.transform)),
            ("_shopCostField", Label("Cost", entry.transform)),
            ("_maxLimitBanner", banner));
        return entry;
    }
}
