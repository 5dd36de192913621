/*
 * Builds the whole example scene in code. It creates a terrain with a gently waving heightmap, the
 * manager, camera and HUD objects, the player's ship, a Blue mothership, and a Red enemy base
 * guarded by two AI ships. Small helpers each create one kind of object and add its components.
 * Effect, Projectile and Loot then turn their object into a prefab through Engine.Prefab for the
 * SpawnManager, which pools prefabs by name. The names given here must match the ids that Ship,
 * Turret and Tools pass to SpawnManager.Spawn. The Damager always goes on before the SpaceActor
 * subclass, because that subclass's Awake looks the Damager up and hooks its death callback.
 */
using UnityEngine;

/// <summary>
/// The scene as the Unity editor would hold it: the objects, their components and the values set on
/// them. No game logic: that all stays in src/.
/// </summary>
public static class GameScene
{
    public static void Build()
    {
        GameObject ground = new GameObject("Terrain");
        ground.tag = "Terrain";
        // Offsetting by half the 4000-unit size centres the terrain on the origin, so it spans
        // -2000 to 2000 in x and z.
        ground.transform.position = new Vector3(-2000, 0, -2000);
        Terrain terrain = ground.AddComponent<Terrain>();
        terrain.terrainData = new TerrainData();
        // A resolution of 129 gives 128 cells per side, each 4000 / 128 = 31.25 units wide;
        // TerrainPlus derives the same cell size.
        terrain.terrainData.heightmapResolution = 129;
        terrain.terrainData.size = new Vector3(4000, 200, 4000);
        float[,] heights = new float[129, 129];
        for (int y = 0; y < 129; y++)
            for (int x = 0; x < 129; x++)
                heights[y, x] = 0.1f + 0.05f * (float)(System.Math.Sin(x * 0.2) * System.Math.Cos(y * 0.2));
        terrain.terrainData.SetHeights(0, 0, heights);
        ground.AddComponent<TerrainCollider>();
        // TerrainPlus reads the Terrain on its own object through GetComponent, so it must sit
        // here.
        ground.AddComponent<TerrainPlus>();

        new GameObject("AIManager").AddComponent<AIManager>();
        SpawnManager spawner = new GameObject("SpawnManager").AddComponent<SpawnManager>();
        // Each prefab name is a spawn id. "Gunshot" and "FakeExplosion" are spawned by Ship and
        // Turret, and "Missile" is what a dying Ship drops. Each loot name is also its PickupID,
        // and Ship.PickItem handles "Missile" and "Health" specially. The Projectile arguments are
        // speed, thrust, turn rate, lifetime and gravity: a Gunshot flies straight at 150 for 3
        // seconds, while a HomingMissile leaves at 40 and thrusts with 200 while turning 90
        // degrees per second.
        spawner.Prefabs = new GameObject[]
        {
            Effect<Explosion>("Explosion"), Effect<TimedPoolable>("FakeExplosion"), Effect<TimedPoolable>("Sparks"),
            Projectile<Gunshot>("Gunshot", 150, 0, 0, 3, false), Projectile<HomingMissile>("HomingMissile", 40, 200, 90, 8, false),
            Projectile<CraterMissile>("CraterMissile", 60, 0, 0, 10, true),
            Loot("Ore"), Loot("Uranium"), Loot("Missile"), Loot("Upgrade"), Loot("Health")
        };
        // This single prefab becomes the TurretPrefab of both mounts, which SpawnTurret
        // instantiates when it builds a replacement. The first turret on each mount is built
        // separately by Mount.
        GameObject turretPrefab = Engine.Prefab(MakeTurret());

        GameObject camera = new GameObject("Camera");
        PCCamera pcCamera = camera.AddComponent<PCCamera>();
        camera.AddComponent<AudioSource>();
        pcCamera.SpeedEmitor = camera.AddComponent<ParticleEmitter>();
        pcCamera.SoundEffects = new AudioClip[] { new AudioClip("Laser", 0.3f), new AudioClip("Explosion", 1.5f) };

        new GameObject("HUDRadar").AddComponent<HUDRadar>();
        GameObject bar = new GameObject("HealthBar");
        // Program prints this inset's width as the health bar width.
        bar.AddComponent<GUITexture>().pixelInset = new Rect(10, 738, 300, 20);
        bar.AddComponent<HealthBar>();
        GameObject info = new GameObject("InfoText");
        info.AddComponent<GUIText>();
        info.AddComponent<InfoText>();
        new GameObject("MusicPlayer").AddComponent<MusicPlayer>().MusicClips = new AudioClip[] { new AudioClip("Theme", 120), new AudioClip("Battle", 90) };

        Ship player = MakeShip("PlayerShip", null, new Vector3(100, 120, 200));
        // ShipController finds the Ship on its own object in Awake, so it is added after MakeShip.
        player.gameObject.AddComponent<ShipController>();
        player.MySide = AISide.Blue;
        // These five missiles are what Fire2 and Fire3 spend through Ship.ShootSecondary.
        player.MissileCount = 5;

        GameObject mother = new GameObject("MotherShip");
        mother.transform.position = new Vector3(0, 100, 0);
        Body(mother, 40, false).isKinematic = true;
        mother.AddComponent<Damager>().MaxHitPoints = 2000;
        MotherShip motherShip = mother.AddComponent<MotherShip>();
        motherShip.MainBodyRenderer = mother.AddComponent<MeshRenderer>();
        motherShip.HeightControlCasters = new Transform[] { Child(mother, "CasterFront", 0, -35, 40).transform, Child(mother, "CasterBack", 0, -35, -40).transform };
        GameObject antenna = Child(mother, "Antenna", 0, 45, 0);
        antenna.AddComponent<MeshRenderer>();
        motherShip.DetachableObjects = new Transform[] { antenna.transform };
        motherShip.MainThrusters = new ParticleSystem[] { Child(mother, "Thruster", 0, 0, 40).AddComponent<ParticleSystem>() };
        Mount(mother, 42, turretPrefab);
        Detector<MotherShipDetector>(mother, 150);
        motherShip.IsPCShip = true;
        motherShip.MySide = AISide.Blue;

        GameObject enemy = new GameObject("EnemyBase");
        enemy.transform.position = new Vector3(0, 120, 1000);
        SphereCollider hull = enemy.AddComponent<SphereCollider>();
        hull.radius = 30;
        enemy.AddComponent<Damager>().MaxHitPoints = 500;
        EnemyBase enemyBase = enemy.AddComponent<EnemyBase>();
        GameObject paint = Child(enemy, "Hull", 0, 0, 0);
        paint.AddComponent<MeshRenderer>();
        enemyBase.ToColor = new GameObject[] { paint };
        enemyBase.ToDetach = new GameObject[] { Child(enemy, "Antenna", 0, 35, 0) };
        Mount(enemy, 32, turretPrefab);
        Detector<ShipDetector>(enemy, 120);
        // MakeShip sets the world position before parenting, so the two ships sit 40 units to
        // either side of the base and 40 units above it.
        MakeShip("Enemy1", enemy, new Vector3(-40, 160, 1000)).gameObject.AddComponent<AIController>();
        MakeShip("Enemy2", enemy, new Vector3(40, 160, 1000)).gameObject.AddComponent<AIController>();
        enemyBase.MySide = AISide.Red;
    }

    /// <summary>
    /// The position is local, so (0, -35, 40) means 35 below and 40 ahead of the parent's origin.
    /// </summary>
    static GameObject Child(GameObject parent, string name, float x, float y, float z)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = new Vector3(x, y, z);
        return child;
    }

    /// <summary>
    /// The rigidbody starts without gravity; callers change useGravity or drag afterwards where
    /// they need to.
    /// </summary>
    static Rigidbody Body(GameObject go, float radius, bool trigger)
    {
        SphereCollider col = go.AddComponent<SphereCollider>();
        col.radius = radius;
        col.isTrigger = trigger;
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        return body;
    }

    /// <summary>
    /// Drag 1 makes a ship's speed level off under the constant thrust that Ship.FixedUpdate
    /// applies.
    /// </summary>
    static Ship MakeShip(string name, GameObject parent, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.tag = "Ship";
        go.transform.position = position;
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        Body(go, 4, false).drag = 1;
        go.AddComponent<Damager>();
        return go.AddComponent<Ship>();
    }

    static GameObject MakeTurret()
    {
        GameObject go = new GameObject("Turret");
        go.AddComponent<SphereCollider>().radius = 3;
        // The Damager must be added before Turret, because Turret's Awake sets a death callback on
        // it.
        go.AddComponent<Damager>().MaxHitPoints = 50;
        go.AddComponent<Turret>();
        return go;
    }

    static void Mount(GameObject parent, float height, GameObject turretPrefab)
    {
        GameObject go = Child(parent, "TurretMount", 0, height, 0);
        TurretMount mount = go.AddComponent<TurretMount>();
        mount.TurretPrefab = turretPrefab;
        GameObject turret = MakeTurret();
        turret.transform.parent = go.transform;
        turret.transform.localPosition = Vector3.zero;
        // With MyTurret already set and alive, TurretMount.SpawnTurret does nothing until this
        // turret dies.
        mount.MyTurret = turret.GetComponent<Turret>();
    }

    /// <summary>
    /// The detector sits at the parent's centre as a trigger sphere, so ships register with it as
    /// they fly within the given radius.
    /// </summary>
    static void Detector<T>(GameObject parent, float radius) where T : ShipDetector
    {
        GameObject go = Child(parent, "Detector", 0, 0, 0);
        SphereCollider col = go.AddComponent<SphereCollider>();
        col.radius = radius;
        col.isTrigger = true;
        go.AddComponent<T>();
    }

    static GameObject Effect<T>(string name) where T : TimedPoolable
    {
        GameObject go = new GameObject(name);
        go.AddComponent<T>();
        return Engine.Prefab(go);
    }

    static GameObject Projectile<T>(string name, float speed, float thrust, float turnRate, float lifeTime, bool gravity) where T : Missile
    {
        GameObject go = new GameObject(name);
        Rigidbody body = Body(go, 1, false);
        body.useGravity = gravity;
        // With drag 2 a thrusting missile's speed levels off, while a zero-thrust shot keeps its
        // launch speed undamped.
        body.drag = thrust > 0 ? 2 : 0;
        go.AddComponent<ParticleSystem>();
        T missile = go.AddComponent<T>();
        missile.Speed = speed;
        missile.Thrust = thrust;
        missile.TurnRate = turnRate;
        missile.LifeTime = lifeTime;
        return Engine.Prefab(go);
    }

    static GameObject Loot(string id)
    {
        GameObject go = new GameObject(id);
        Body(go, 15, true).drag = 3;
        // The object's name and its PickupID are the same string, so a spawned pickup is always
        // found under the id it carries.
        go.AddComponent<Pickup>().PickupID = id;
        return Engine.Prefab(go);
    }
}
