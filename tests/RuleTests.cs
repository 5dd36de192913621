/*
 * Checks the game rules with xunit facts that drive a static engine frame by frame. Each test
 * resets or builds the scene through TestScene, acts on components, then advances with Engine.Step
 * or Engine.Run so that deferred destruction, healing and timers take effect before the asserts.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestScene;

/// <summary>
/// The rules and branches that the jobs rest on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void NeutralIsNobodysEnemyAndEachSideHasItsColour()
    {
        // Hostility is not symmetric: a Neutral target is never hostile, yet a Neutral attacker
        // counts Red as hostile.
        Assert.False(AITools.IsHostile(AISide.Red, AISide.Neutral));
        Assert.True(AITools.IsHostile(AISide.Neutral, AISide.Red));
        Assert.False(AITools.IsHostile(AISide.Blue, AISide.Blue));
        Assert.True(AITools.IsHostile(AISide.Blue, AISide.Green));
        Assert.Equal(Color.red, AITools.GetColor(AISide.Red));
        // A side value outside the named ones still gets a colour, yellow.
        Assert.Equal(Color.yellow, AITools.GetColor((AISide)7));
    }

    [Fact]
    public void DamagerArmourHealingInvincibilityAndDeath()
    {
        Empty();
        Damager damager = new GameObject("Target").AddComponent<Damager>();
        Engine.Step();
        damager.ArmorCoeficient = 0.5f;
        // Armour scales damage: 20 × 0.5 takes 10 off the starting 100 hit points, leaving 90.
        damager.OnDamage(20, null);
        Assert.Equal(90, damager.HitPoints);
        // Healing waits: after 240 frames the hit points are still 90, and by 300 frames they have
        // begun to rise.
        Engine.Run(240);
        Assert.Equal(90, damager.HitPoints);
        Engine.Run(60);
        Assert.True(damager.HitPoints > 90);

        bool hit = false;
        damager.HitCallback = (d, shooter) => hit = true;
        damager.Invincible = true;
        // While invincible, the hit callback still fires and the object survives 1000 damage.
        damager.OnDamage(1000, null);
        Engine.Step();
        Assert.True(hit);
        Assert.False(damager == null);
        damager.Invincible = false;
        // Once vulnerable, a single point destroys it; Unity's overloaded == reports the destroyed
        // object as null after the next step.
        damager.OnDamage(1, null);
        Engine.Step();
        Assert.True(damager == null);
    }

    [Fact]
    public void ExplosionHitsEachDamagerOnceFullInsideLessOutside()
    {
        Empty();
        Damager inner = Target(new Vector3(10, 0, 0));
        // This target has a second collider on a child 30 units out, yet it loses only 20, so each
        // Damager is hit once however many of its colliders are reached.
        Damager twoColliders = Target(new Vector3(0, 0, 5));
        GameObject part = new GameObject("Part");
        part.transform.parent = twoColliders.transform;
        part.transform.position = new Vector3(0, 0, 30);
        part.AddComponent<SphereCollider>();
        Damager outer = Target(new Vector3(0, 30, 0));
        Damager far = Target(new Vector3(50, 0, 0));
        // The explosion sits at the origin and deals 20: targets at 5 and 10 take the full amount,
        // the one at 30 takes 20 × 20/30 ≈ 13.33 and keeps 86.67, and the one at 50 is out of
        // reach.
        new GameObject("Explosion").AddComponent<Explosion>().Spawn();
        Engine.Step();
        // The last argument is the number of decimal places compared.
        Assert.Equal(80, inner.HitPoints, 3);
        Assert.Equal(80, twoColliders.HitPoints, 3);
        Assert.Equal(100 - 20 * 20 / 30f, outer.HitPoints, 3);
        Assert.Equal(100, far.HitPoints);
    }

    static Damager Target(Vector3 position)
    {
        GameObject go = new GameObject("Target");
        go.transform.position = position;
        go.AddComponent<SphereCollider>();
        return go.AddComponent<Damager>();
    }

    [Fact]
    public void PoolReusesDespawnedObjectsAndRefusesUnknownIds()
    {
        Load();
        IPoolable first = SpawnManager.Spawn("Ore", new Vector3(0, 500, 0));
        // Despawning only deactivates a pooled object, so the next spawn of the same id hands back
        // that instance, moved to the new position.
        first.Despawn();
        Assert.False(first.gameObject.activeInHierarchy);
        IPoolable again = SpawnManager.Spawn("Ore", new Vector3(5, 500, 0));
        Assert.Same(first, again);
        Assert.Equal(new Vector3(5, 500, 0), again.transform.position);
        // With that instance active again, a further spawn creates a new one, and an unknown id
        // gives null.
        Assert.NotSame(again, SpawnManager.Spawn("Ore", Vector3.zero));
        Assert.Null(SpawnManager.Spawn("Nothing", Vector3.zero));

        // An IPoolable added by hand belongs to no pool, so despawning destroys it one step later.
        IPoolable loose = new GameObject("Loose").AddComponent<IPoolable>();
        loose.Despawn();
        Engine.Step();
        Assert.True(loose == null);
    }

    [Fact]
    public void MotherShipBuildsTurretsForOreAndCountsRespawns()
    {
        Load();
        MotherShip mother = MotherShip.PCShip;
        TurretMount mount = mother.GetComponentInChildren<TurretMount>();
        // With the turret still standing, building spends nothing and the ore stays at 500.
        mother.BuildTurret();
        Assert.Equal(500, mother.OreCount);

        mount.MyTurret.MyDamager.OnDamage(1000, null);
        Engine.Step();
        Assert.Equal(0, mother.WorkingTurrets);
        mother.OreCount = 40;
        // 40 ore is too little to rebuild, so the mount stays dead.
        mother.BuildTurret();
        Assert.False(mount.IsAlive);
        mother.OreCount = 650;
        mother.UranCount = 25;
        // RespawnCount depends on both ore and uranium: 650 and 25 give 2.
        Assert.Equal(2, mother.RespawnCount);
        mother.BuildTurret();
        Assert.True(mount.IsAlive);
        // The rebuild costs 50 ore, taking 650 to 600, and brings the working count back to 1.
        Assert.Equal(600, mother.OreCount);
        Assert.Equal(1, mother.WorkingTurrets);

        // The turret's kills are reported as the mothership's, on the player's console.
        Find<EnemyBase>().GetComponentInChildren<Turret>().MyDamager.OnDamage(1000, mount.MyTurret);
        Engine.Step();
        Assert.Contains(Labels(), t => t != null && t.Contains("Turret destroyed!"));
    }

    [Fact]
    public void MotherShipUpgradeLevelsAndSaveString()
    {
        Load();
        MotherShip mother = MotherShip.PCShip;
        // Armour level 3 gives a coefficient of 0.8, and engine level 2 gives a maximum speed of
        // 14.
        mother.SetUpgrades(new Dictionary<string, int> { { "MotherShip_Armor", 3 }, { "MotherShip_Engine", 2 } });
        Assert.Equal(0.8f, mother.MyDamager.ArmorCoeficient);
        Assert.Equal(14, mother.MaxSpeed);
        // Passing true replaces the earlier set, so armour and speed fall back to 1 and 12.
        mother.SetUpgrades(new Dictionary<string, int> { { "MotherShip_Maneuver", 4 } }, true);
        Assert.Equal(1f, mother.MyDamager.ArmorCoeficient);
        Assert.Equal(12, mother.MaxSpeed);
        Assert.Equal(4, mother.Upgrades.GetAllUpgrades()["MotherShip_Maneuver"]);

        MotherShip.MotherShipSaveData data = new MotherShip.MotherShipSaveData("HP:12.5;TURR:2:OK;INV:Ore:5;UPG:MotherShip_Armor:2;");
        Assert.Equal(12.5f, data.HP);
        // Turret entries are indexed, and the list is padded with false up to index 2.
        Assert.Equal(new List<bool> { false, false, true }, data.Turrets);
        // Saving writes HP, inventory and upgrades first, then one TURR entry per index, with NONE
        // for each missing turret.
        Assert.Equal("HP:12.5;INV:Ore:5;UPG:MotherShip_Armor:2;TURR:0:NONE;TURR:1:NONE;TURR:2:OK;", data.SaveData());
    }

    [Fact]
    public void ConsoleKeepsTenMessagesAndThrottlesMotherShipHits()
    {
        Load();
        // Eleven messages overflow the ten-line console, so m0 is dropped.
        for (int i = 0; i < 11; i++)
        {
            PCCamera.Message("m" + i);
        }
        Engine.Step();
        Assert.Equal("m1", ConsoleLines()[0]);
        Assert.Equal(10, ConsoleLines().Length);
        // Messages age out: 251 frames later m1 is gone and m2 leads.
        Engine.Run(251);
        Assert.Equal("m2", ConsoleLines()[0]);

        PCCamera.ReportMotherShipHit("hit A");
        // A second mothership hit within the throttle window is dropped; after 250 frames a new
        // one gets through.
        PCCamera.ReportMotherShipHit("hit B");
        Engine.Step();
        Assert.Contains("hit A", ConsoleLines());
        Assert.DoesNotContain("hit B", ConsoleLines());
        Engine.Run(250);
        PCCamera.ReportMotherShipHit("hit C");
        Engine.Step();
        Assert.Contains("hit C", ConsoleLines());
    }

    static string[] ConsoleLines()
    {
        // The console is the first label starting with "m" or "hit"; && binds tighter than ||, so
        // each side checks for null before StartsWith.
        string console = Labels().Find(t => t != null && t.StartsWith("m") || t != null && t.StartsWith("hit"));
        // Trimming the trailing newline keeps an empty last entry out of the split.
        return console.TrimEnd().Split(System.Environment.NewLine);
    }

    [Fact]
    public void RadarSettingsAreClampedAndKept()
    {
        Load();
        HUDRadar.RadarSize = 7;
        HUDRadar.RadarRangeType = 0;
        // A size of 7 is clamped to 3 before it is stored.
        Assert.Equal(3, PlayerPrefs.GetInt("RADARSIZE"));
        Assert.Equal(1000, HUDRadar.RadarRange);

        // Resetting without clearing PlayerPrefs shows that the stored settings survive a rebuild:
        // the range type set to 0 reads back as 1.
        Engine.Reset();
        GameScene.Build();
        Engine.Step();
        Assert.Equal(1, HUDRadar.RadarRangeType);
        // The mothership lies 100 left and 200 behind: on a 30% panel at range 1000.
        GUI.DrawnLabel label = GUI.labels.Find(l => l.text == "MS");
        // On a 1024-wide screen the panel is 307.2 - 10 = 297.2; the mark sits 0.45 across, so x ≈
        // 716.8 + 133.7 = 850.5, and 0.6 down, so y ≈ 178.3.
        Assert.Equal(1024 * 0.7f + 0.45f * (1024 * 0.3f - 10), label.position.x, 0);
        Assert.Equal(0.6f * (1024 * 0.3f - 10), label.position.y, 0);
    }

    [Fact]
    public void PickupGroupGoesAsOneAndADeadShipTakesNothing()
    {
        Load();
        GameObject crate = new GameObject("Crate");
        // The crate's own Pickup holds the id and amount and lies 100 ahead; only its child part,
        // which has a trigger collider, touches the player.
        crate.transform.position = Player.MyTrans.position + new Vector3(0, 0, 100);
        Pickup boss = crate.AddComponent<Pickup>();
        boss.PickupID = "Uranium";
        boss.Ammount = 7;
        GameObject part = new GameObject("Part");
        part.transform.parent = crate.transform;
        part.transform.position = Player.MyTrans.position;
        part.AddComponent<SphereCollider>().isTrigger = true;
        part.AddComponent<Pickup>();
        Engine.Step();
        // Touching the part collects the whole group's 7 uranium and removes the crate's Pickup.
        Assert.Equal(7, Player.Inventory["Uranium"]);
        Assert.True(boss == null);

        // A dead ship collects nothing: ore spawned on it stays active and the count stays 0.
        Player.MyDamager.OnDamage(1000, null);
        Pickup loot = (Pickup)SpawnManager.Spawn("Ore", Player.MyTrans.position);
        Engine.Run(5);
        Assert.True(loot.gameObject.activeInHierarchy);
        Assert.Equal(0, Player.Inventory["Ore"]);
    }
}
