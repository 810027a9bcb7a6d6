// The start: builders of the Resources prefabs the game instantiates (what the editor's prefabs hold):
// the six aircraft and their wrecks, the base, the ground units and their wrecks, and the weapons,
// explosions and smoke they use (kept as prefabs of their own under "weapons/" and "effects/").
// Not part of the game.
using UnityEngine;

static class Prefabs
{
    // Layers the scripts test: 8 is the ground (units ignore it, the aiming rays hit it),
    // 9 the ground units (the aiming rays hit them too).
    public const int GroundLayer = 8;
    public const int UnitLayer = 9;

    public static void Register()
    {
        // Aircraft: name, the id of its wreck, speeds, armour, stealth and the cannon's round
        // (S, M or L: the damage a unit takes from one hit).
        Aircraft("Plane_OV-10", "OV10", 20, 45, 1, 0.0f, "S");
        Aircraft("Plane_A-6", "A6", 25, 60, 1, 0.0f, "M");
        Aircraft("Plane_A-10", "A10", 22, 55, 2, 0.0f, "L");
        Aircraft("Plane_F-16", "F16", 30, 80, 1, 0.2f, "M");
        Aircraft("Plane_F-18", "F18", 30, 75, 1, 0.2f, "M");
        Aircraft("Plane_F-35", "F35", 30, 80, 1, 0.5f, "M");

        StandIn.RegisterPrefab("friendly/TheBase", TheBase);

        // Ground units: the unarmed ones only drive; each armed one's armour, round, range (units),
        // seconds between shots, whether it aims at the aircraft (else at the ground), and whether
        // its rounds are pooled.
        Unarmed("enemies/Enemy_GAZ_openbed", 1);
        Unarmed("enemies/Enemy_GAZ_closedbed", 1);
        Unarmed("enemies/Enemy_GAZ_fuel", 1);
        Unarmed("enemies/Enemy_UAZ3", 1);
        Armed("enemies/Enemy_Pickup", 1, "weapons/weapon Enemy Mortar", 5000, 8, false, false);
        Armed("enemies/Enemy_BDRM", 2, "weapons/weapon Enemy MG Bullet", 100, 0.3f, true, true);
        Armed("enemies/Enemy_ShilkaAA", 2, "weapons/weapon Enemy AA Shell", 120, 1.5f, true, true);
        Armed("enemies/Enemy_PGZ-95", 2, "weapons/weapon Enemy AA Shell", 140, 1.5f, true, true);
        Armed("enemies/Enemy_T-55", 3, "weapons/weapon Enemy Tank Round", 150, 4, false, false);
        Launcher("enemies/Enemy_AARGM", "weapons/weapon Enemy SAM", 300, 8, false);
        Launcher("enemies/Enemy_Scud", "weapons/weapon Scud", 5000, 2, true);
        Armed("friendly/Friendly_Abrams", 3, "weapons/weapon Friendly Tank Round", 150, 3, false, false);
        Armed("friendly/Friendly_Humvee", 1, "weapons/weapon Friendly 50c Bullet", 120, 0.5f, false, true);
        foreach (string wreck in new string[] { "enemies/Enemy_AARGM", "enemies/Enemy_BDRM", "enemies/Enemy_GAZ_closedbed",
            "enemies/Enemy_GAZ_fuel", "enemies/Enemy_GAZ_openbed", "enemies/Enemy_PGZ-95", "enemies/Enemy_Pickup",
            "enemies/Enemy_Scud", "enemies/Enemy_ShilkaAA", "enemies/Enemy_T-55", "enemies/Enemy_UAZ3",
            "friendly/Friendly_Abrams", "friendly/Friendly_Humvee" })
        {
            string path = wreck + "_destroyed";
            StandIn.RegisterPrefab(path, () => Wreck(path));
        }

        // The aircraft's weapons: cannon rounds, bombs, rockets and flares, each with the explosion
        // DestroyAndExplodePO sets off (the bomb's and the rocket's explosions hurt the units they
        // reach: MoveTank reads their names).
        foreach (string size in new string[] { "S", "M", "L" })
        {
            string s = size;
            StandIn.RegisterPrefab("weapons/weapon bulletObject " + s,
                () => Projectile("weapon bulletObject " + s, "bullet", 0.5f, true, 0, "effects/Detonator-Bullet"));
        }
        StandIn.RegisterPrefab("weapons/Weapon_bomb_1000", Bomb);
        StandIn.RegisterPrefab("weapons/weapon Hydra Rocket",
            () => Projectile("weapon Hydra Rocket", "missile", 0.5f, false, 0, "effects/Detonator-Hydra"));
        StandIn.RegisterPrefab("weapons/weapon Flare", () => Projectile("weapon Flare", "Flare", 1, true, 0.5f, null));
        StandIn.RegisterPrefab("effects/Detonator-Bullet", () => Effect("Detonator-Bullet", 0));
        StandIn.RegisterPrefab("effects/Detonator-Bomb-1000", () => Effect("Detonator-Bomb-1000", 12));
        StandIn.RegisterPrefab("effects/Detonator-Hydra", () => Effect("Detonator-Hydra", 6));

        // The units' weapons. Gun rounds fall as they fly, so a miss ends on the ground; the tank
        // rounds fly straight at their target, the mortar its arc.
        StandIn.RegisterPrefab("weapons/weapon Enemy MG Bullet",
            () => Projectile("weapon Enemy MG Bullet", "smallbullet", 0.3f, true, 0, "effects/Detonator-Bullet"));
        StandIn.RegisterPrefab("weapons/weapon Enemy AA Shell",
            () => Projectile("weapon Enemy AA Shell", "bullet", 0.5f, true, 0, "effects/Detonator-Bullet"));
        StandIn.RegisterPrefab("weapons/weapon Enemy Tank Round", () => Round("weapon Enemy Tank Round", "tankround"));
        StandIn.RegisterPrefab("weapons/weapon Friendly Tank Round", () => Round("weapon Friendly Tank Round", "Untagged"));
        StandIn.RegisterPrefab("weapons/weapon Friendly 50c Bullet",
            () => Projectile("weapon Friendly 50c Bullet", "Untagged", 0.3f, true, 0, "effects/Detonator-Bullet"));
        StandIn.RegisterPrefab("weapons/weapon Enemy Mortar", Mortar);
        StandIn.RegisterPrefab("weapons/weapon Enemy SAM", () => Missile("weapon Enemy SAM"));
        StandIn.RegisterPrefab("weapons/weapon Scud", ScudMissile);
        StandIn.RegisterPrefab("effects/Detonator-Vehicle", () => Effect("Detonator-Vehicle", 0));
        StandIn.RegisterPrefab("effects/Detonator-Aircraft", () => Effect("Detonator-Aircraft", 0));
        StandIn.RegisterPrefab("effects/SmokePuff", SmokePuff);
    }

    static GameObject Asset(string path)
    {
        return Resources.Load<GameObject>(path);
    }

    static GameObject Child(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = Build.Go(name, parent);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        return box;
    }

    static Rigidbody Body(GameObject go, float mass, bool gravity)
    {
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.mass = mass;
        rb.useGravity = gravity;
        return rb;
    }

    // --- aircraft ---

    static void Aircraft(string name, string id, float minVelocity, float maxVelocity, int armour, float stealth, string round)
    {
        StandIn.RegisterPrefab("aircraft/" + name, () => Plane(name, minVelocity, maxVelocity, armour, stealth, round));
        string wreck = "aircraft/aircraft_destroyed/" + id + "_destroyed";
        StandIn.RegisterPrefab(wreck, () => PlaneWreck(id + "_destroyed"));
    }

    // The aircraft flies along its local +x. Its model and collider are the "AnimatedComponent"
    // child (units hit by it read that name; FlyJetCollider hands its collisions to FlyJet), which
    // also carries the Animator the FlightModeManager drives. The launch points sit more than 6
    // units from the centre, outside the collider at any heading, so a shot does not hit its own
    // aircraft.
    static GameObject Plane(string name, float minVelocity, float maxVelocity, int armour, float stealth, string round)
    {
        GameObject go = Build.Go(name);
        go.tag = "Player";
        Body(go, 1, false);
        FlyJet jet = go.AddComponent<FlyJet>();
        jet.MinVelocity = minVelocity;
        jet.MaxVelocity = maxVelocity;
        jet.planeArmour = armour;
        jet.StealthFactor = stealth;
        jet.bulletObject = Asset("weapons/weapon bulletObject " + round).GetComponent<Rigidbody>();
        jet.bombObject = Asset("weapons/Weapon_bomb_1000").GetComponent<Rigidbody>();
        jet.rocketObject = Asset("weapons/weapon Hydra Rocket").GetComponent<Rigidbody>();
        jet.flareObject = Asset("weapons/weapon Flare").GetComponent<Rigidbody>();
        jet.detonatorObject = Asset("effects/Detonator-Aircraft");

        GameObject model = Child("AnimatedComponent", go);
        Box(model, Vector3.zero, new Vector3(8, 2, 3));
        // A kinematic body of its own: what the aircraft hits is told it hit "AnimatedComponent".
        Body(model, 1, false).isKinematic = true;
        model.AddComponent<FlyJetCollider>();
        model.AddComponent<Animator>();
        model.AddComponent<FlightModeManager>();
        model.AddComponent<GameScene.AnimationClipEvents>().Clips = GameScene.AircraftClips;
        Child("LOD", model).AddComponent<LODSwitcher>();
        Child("TrailObject1", model, -2, 0, 4).AddComponent<TrailRenderer>();
        Child("TrailObject2", model, -2, 0, -4).AddComponent<TrailRenderer>();
        Child("flame1", model, -5, 0, 1).AddComponent<TrailRenderer>();
        Child("flame2", model, -5, 0, -1).AddComponent<TrailRenderer>();
        Child("SmokePuff", go).AddComponent<ParticleSystem>();
        Child("FluffySmokeTrail", go, -7, 0, 0).AddComponent<ParticleSystem>();
        Child("GroundDust", go).AddComponent<ParticleSystem>();
        Child("AfterBurner", go, -7, 0, 0);
        Child("EngineFire", go, -3, 0, 0);

        Child("CanonLOC", go, 8, 0, 0);
        Child("BombLOC", go, 0, -6, 0);
        Child("RocketLOC1", go, 1, -6, 1);
        Child("RocketLOC2", go, 1, -6, -1);
        Child("FlareLOC", go, -8, -1, 0);
        foreach (string audio in new string[] { "AudioGarbled", "AudioMissile", "AudioStall", "AudioWeaponLock" })
        {
            Child(audio, go).AddComponent<AudioSource>();
        }
        return go;
    }

    // The wreck's pieces are flung off by FlyJet.createWreck; the crash camera ("MainCamera",
    // tagged as the main camera so Camera.main still answers while the game's camera is off)
    // watches the main debris.
    static GameObject PlaneWreck(string name)
    {
        GameObject go = Build.Go(name);
        GameObject debris = Child("main_debris", go);
        Box(debris, Vector3.zero, new Vector3(6, 2, 3));
        // Heavy and damped so the impulse FlyJet gives it slides it a few units, not away.
        Body(debris, 100, false).drag = 2;
        GameObject cam = Child("MainCamera", go);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<CrashCamController>();
        return go;
    }

    // --- the base ---

    // BaseController places the base itself (x -1615). Its flag, the ten fire effects and a body
    // the enemies and their shells hit, wide enough to reach past the world's left edge (x -1600)
    // where MoveTank removes the units that get there.
    static GameObject TheBase()
    {
        GameObject go = Build.Go("TheBase");
        go.tag = "Friendly";
        Box(go, new Vector3(0, 15, 0), new Vector3(80, 30, 40));
        BaseController bc = go.AddComponent<BaseController>();
        bc._FlagShader = new Material(Shader.Find("Standard"));
        Child("TheBaseFlag", go, 0, 35, 0);
        for (int i = 0; i < 10; i++)
        {
            Child("BaseDamage" + i, go, -35 + 8 * i, 10, 0).SetActive(false);
        }
        return go;
    }

    // --- ground units ---

    // A unit stands on the ground at its origin; MoveTank drives it along -x (by the force the
    // mission gives, with no stop line unless the mission sets one) and needs a body. Its
    // explosion on death; its wreck comes from Utils.GetWreckPrefab.
    static MoveTank Unit(string path, int armour)
    {
        string name = path.Substring(path.IndexOf('/') + 1);
        GameObject go = Build.Go(name);
        go.tag = path.StartsWith("friendly/") ? "Friendly" : "Enemy";
        go.layer = UnitLayer;
        Box(go, new Vector3(0, 2.5f, 0), new Vector3(10, 5, 6));
        // Heavy: MoveTank's push at start hardly moves it.
        Body(go, 1000, false);
        MoveTank mt = go.AddComponent<MoveTank>();
        mt.Armour = armour;
        mt.stopAt = 10000;
        mt.autoFire = false;
        mt.Detonator = Asset("effects/Detonator-Vehicle");
        return mt;
    }

    static void Unarmed(string path, int armour)
    {
        StandIn.RegisterPrefab(path, () => Unit(path, armour).gameObject);
    }

    // An armed unit: its round leaves from AmmoLoc (above the body) with the smoke puff MoveTank
    // shows on each shot. AA guns aim at the aircraft; the others at the nearest unit of the other
    // side (or the base).
    static MoveTank Gun(string path, int armour, string bullet, float range, float reloadTime, bool air, bool pooled,
                        Vector3 ammoLoc)
    {
        MoveTank mt = Unit(path, armour);
        mt.bulletObject = Asset(bullet).GetComponent<Rigidbody>();
        mt.smokepuffObject = Asset("effects/SmokePuff");
        mt.range = range;
        mt.reloadTime = reloadTime;
        mt.autoFire = true;
        mt.autoTarget = true;
        mt.targetAircraft = air;
        mt.targetGround = !air;
        mt.targetBase = !air;
        mt.threatLevel = air ? 2 : 1;
        mt.IsPooled = pooled;
        Child("AmmoLoc", mt.gameObject, ammoLoc.x, ammoLoc.y, ammoLoc.z);
        return mt;
    }

    static void Armed(string path, int armour, string bullet, float range, float reloadTime, bool air, bool pooled)
    {
        StandIn.RegisterPrefab(path, () => Gun(path, armour, bullet, range, reloadTime, air, pooled, new Vector3(0, 7, 0)).gameObject);
    }

    // A missile launcher: MoveTank winds up for fuseDelay seconds (the HUD's radar warning), then
    // launches along its barrel (BarrelLoc to AmmoLoc: up and toward -x once the unit faces -x).
    // The Scud fires once, at the base, when its launch clip ends (LaunchScud starts the clip; the
    // clip's event turns autoFire on).
    static void Launcher(string path, string missile, float range, float reloadTime, bool scud)
    {
        StandIn.RegisterPrefab(path, () =>
        {
            MoveTank mt = Gun(path, 2, missile, range, reloadTime, !scud, false, new Vector3(0, 10, 1));
            mt.DoLaunchMissile = true;
            Child("BarrelLoc", mt.gameObject, 0, 5, 0);
            if (scud)
            {
                mt.autoFire = false;
                mt.DoLimitRounds = true;
                mt.maxRounds = 1;
                mt.threatLevel = 3;
                mt.gameObject.AddComponent<Animator>().enabled = false;
                mt.gameObject.AddComponent<LaunchScud>();
                mt.gameObject.AddComponent<GameScene.AnimationClipEvents>().Clips = GameScene.ScudClips;
            }
            return mt.gameObject;
        });
    }

    static GameObject Wreck(string path)
    {
        GameObject go = Build.Go(path.Substring(path.IndexOf('/') + 1));
        go.AddComponent<WreckController>();
        return go;
    }

    // --- weapons and effects ---

    // A projectile with a round body that goes off on its first collision (DestroyAndExplodePO).
    static GameObject Projectile(string name, string tag, float radius, bool gravity, float drag, string detonator)
    {
        GameObject go = Build.Go(name);
        go.tag = tag;
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        sphere.radius = radius;
        Body(go, 1, gravity).drag = drag;
        DestroyAndExplodePO de = go.AddComponent<DestroyAndExplodePO>();
        if (detonator != null)
        {
            de.Detonator = Asset(detonator);
        }
        return go;
    }

    // The bomb: FlyBomb guides it (or gravity drops it); the fin child turns it toward its target.
    static GameObject Bomb()
    {
        GameObject go = Projectile("Weapon_bomb_1000", "Untagged", 0.5f, true, 0.1f, "effects/Detonator-Bomb-1000");
        go.AddComponent<FlyBomb>();
        Child("Fins", go).AddComponent<BombRotation>().speed = 2;
        return go;
    }

    // A tank round: flies nose first.
    static GameObject Round(string name, string tag)
    {
        GameObject go = Projectile(name, tag, 0.5f, false, 0, "effects/Detonator-Bullet");
        go.AddComponent<HugPath>();
        return go;
    }

    // The mortar round climbs off its launcher, then flies a ballistic arc to the base (FlyCanon).
    static GameObject Mortar()
    {
        GameObject go = Projectile("weapon Enemy Mortar", "Untagged", 0.5f, true, 0, "effects/Detonator-Bullet");
        go.AddComponent<FlyCanon>();
        return go;
    }

    // A guided missile (FlyMissile chases its target or a flare near it); it blows up on what it
    // hits.
    static GameObject Missile(string name)
    {
        GameObject go = Build.Go(name);
        go.tag = "missile";
        Box(go, Vector3.zero, new Vector3(1, 1, 3));
        Body(go, 1, false);
        FlyMissile fm = go.AddComponent<FlyMissile>();
        fm.LaunchUp = true;
        // Flares draw the missile from 30 units out, so a flare dropped at the launch warning
        // can save the aircraft.
        fm.FlareSearchRadius = 30;
        fm.detonatorObject = Asset("effects/Detonator-Hydra");
        Child("Smoke Trail", go).AddComponent<ParticleSystem>();
        go.AddComponent<MaybeDestroyAndExplode>().Detonator = fm.detonatorObject;
        return go;
    }

    // The Scud's missile flies its parabola to the base (FlyBallisticMissile) and blows up there.
    static GameObject ScudMissile()
    {
        GameObject go = Build.Go("weapon Scud");
        Box(go, Vector3.zero, new Vector3(2, 6, 2));
        Body(go, 1, false);
        go.AddComponent<FlyBallisticMissile>();
        Child("PointLight", go).AddComponent<Light>();
        go.AddComponent<MaybeDestroyAndExplode>().Detonator = Asset("effects/Detonator-Vehicle");
        return go;
    }

    // An explosion: only the bomb's and the rocket's have a body, which the units around them hit.
    static GameObject Effect(string name, float radius)
    {
        GameObject go = Build.Go(name);
        if (radius > 0)
        {
            go.AddComponent<SphereCollider>().radius = radius;
        }
        return go;
    }

    // The smoke and fireball MoveTank shows at the muzzle on each shot.
    static GameObject SmokePuff()
    {
        GameObject go = Build.Go("SmokePuff");
        Child("S-Detonator-smoke", go).AddComponent<ParticleSystem>();
        Child("S-Detonator-fireball", go).AddComponent<ParticleSystem>();
        Child("S-Detonator-light", go).AddComponent<Light>();
        return go;
    }
}
