/*
 * Runs the example game end to end, with one test for each gameplay behaviour, using the shared
 * TestScene helpers imported with using static. Every test first calls Load or Empty. It then
 * drives the game by pressing keys through Input.SetKeys, dealing damage directly or moving
 * transforms. Next it advances the engine with Engine.Step, Engine.Run or RunUntil, and finally
 * asserts on the state that results. Some assertions depend on rules of the stub engine, such as a
 * destroyed object comparing equal to null.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestScene;

/// <summary>
/// One test a job, through the example's scene.
/// </summary>
public class JobTests
{
    [Fact]
    public void AIShipsDodgeTheirBaseThenChaseAndHitThePlayer()
    {
        Load();
        AIController ai = FindAll<AIController>()[0];
        Assert.True(ai.Dodging);
        // The start distance is measured after the player is moved, so the last assertion shows
        // the AI ship closed the gap during the run.
        Player.MyTrans.position = new Vector3(100, 120, 500);
        float start = Vector3.Distance(ai.MyShip.MyTrans.position, Player.MyTrans.position);
        SpaceActor hitBy = null;
        // The callback records whoever hits the player, and the run below stops once that shooter
        // is a Ship.
        Player.MyDamager.HitCallback = (dam, shooter) => hitBy = shooter;
        RunUntil(() => hitBy is Ship, 1500);
        Assert.IsType<Ship>(hitBy);
        Assert.True(Vector3.Distance(ai.MyShip.MyTrans.position, Player.MyTrans.position) < start);
    }

    [Fact]
    public void DeadAIShipRespawnsAtItsBaseAndIsRemovedWithoutOne()
    {
        Load();
        List<AIController> ais = FindAll<AIController>();
        // OnDamage is called directly with no shooter, so the ship can be killed without any
        // combat.
        ais[0].MyShip.MyDamager.OnDamage(1000, null);
        Assert.True(ais[0].isDeath);
        Engine.Run(1502);
        Assert.False(ais[0].MyShip.isDeath);

        // The base is destroyed first, so the second ship dies with no base to respawn at.
        Find<EnemyBase>().MyDamager.OnDamage(10000, null);
        ais[1].MyShip.MyDamager.OnDamage(1000, null);
        Engine.Run(1502);
        // This uses == rather than Assert.Null because the stub's operator treats a destroyed
        // object as null even though the reference is still set.
        Assert.True(ais[1] == null);
    }

    [Fact]
    public void AIManagerPicksTheNearestHostileInRangeConeAndRadar()
    {
        Empty();
        new GameObject("AIManager").AddComponent<AIManager>();
        // The blue actor at the origin faces +z, since the default rotation is identity. Red
        // actors sit 500 ahead, 300 to the side with no icon text, 1500 ahead but always on radar,
        // and 1500 behind. A blue actor sits 100 ahead.
        SpaceActor me = Actor(AISide.Blue, 0, 0, "M", false);
        SpaceActor ahead = Actor(AISide.Red, 0, 500, "A", false);
        SpaceActor aside = Actor(AISide.Red, 300, 0, null, false);
        Actor(AISide.Red, 0, 1500, "F", true);
        Actor(AISide.Blue, 0, 100, "B", false);
        Actor(AISide.Red, 0, -1500, "G", false);
        // One Step lets the newly added components run before the static queries below.
        Engine.Step();

        // GetTarget is expected to pick the nearer hostile at 300, even though it is off to the
        // side, while GetMissileTarget picks the one 500 straight ahead.
        Assert.Same(aside, AIManager.GetTarget(me));
        Assert.Same(ahead, AIManager.GetMissileTarget(me));
        // A 90 degree roll about the forward axis leaves the facing at +z, so the missile target
        // must stay the same.
        me.transform.rotation = Quaternion.AngleAxis(90, Vector3.forward);
        Assert.Same(ahead, AIManager.GetMissileTarget(me));
        List<HUDRadar.RadarIcon> icons = new List<HUDRadar.RadarIcon>();
        AIManager.FillRadarInfo(icons, me, 1000);
        // The expected list leaves out the actor with no icon text and the one 1500 behind, beyond
        // the 1000 range. It keeps the one 1500 ahead because it is always on radar, and it still
        // shows the friendly B.
        Assert.Equal(new string[] { "M", "A", "F", "B" }, icons.ConvertAll(i => i.Text).ToArray());
        Assert.Equal(0.75f, icons[1].Y, 3);
        Assert.Equal(1f, icons[2].Y, 3);
    }

    static SpaceActor Actor(AISide side, float x, float z, string icon, bool always)
    {
        GameObject go = new GameObject(icon);
        go.transform.position = new Vector3(x, 0, z);
        SpaceActor actor = go.AddComponent<SpaceActor>();
        actor.MySide = side;
        actor.RadarIconText = icon;
        actor.AlwaysOnRadar = always;
        return actor;
    }

    [Fact]
    public void CraterMissileDigsACraterWhereItFalls()
    {
        Load();
        TerrainData data = Find<Terrain>().terrainData;
        // GetHeights reads a 129 by 129 block from the corner, so the height map must be at least
        // that large or the read throws.
        float before = Sum(data.GetHeights(0, 0, 129, 129));
        Player.MyTrans.position = new Vector3(-1000, 80, -1000);
        // The key is held for a single Step and then released, so only one step of input reaches
        // the ship.
        Input.SetKeys(KeyCode.LeftShift);
        Engine.Step();
        Input.SetKeys();
        Assert.Equal(4, Player.MissileCount);
        Engine.Run(300);
        // A lower total of normalised heights shows ground was removed, without the test needing
        // to know where the missile landed.
        Assert.True(Sum(data.GetHeights(0, 0, 129, 129)) < before);
    }

    /// <summary>
    /// This adds up every cell of the 2D array. The result is only compared with another total, so
    /// the order of the sum does not matter.
    /// </summary>
    static float Sum(float[,] heights)
    {
        float sum = 0;
        foreach (float h in heights)
        {
            sum += h;
        }
        return sum;
    }

    [Fact]
    public void DestroyedEnemyBaseDropsLootAndItsShipsLoseIt()
    {
        Load();
        EnemyBase enemy = Find<EnemyBase>();
        enemy.MyDamager.OnDamage(10000, Player);
        Assert.True(enemy.isDeath);
        Assert.NotEmpty(FindAll<Pickup>());
        // Every AI controller in the scene must have lost its base reference, not only some of
        // them.
        Assert.All(FindAll<AIController>(), ai => Assert.Null(ai.MyBase));
        Assert.All(enemy.GetComponentsInChildren<TurretMount>(), m => Assert.False(m.IsAlive));
        Engine.Step();
        Assert.Contains(Labels(), t => t != null && t.Contains("EnemyBase destroyed!"));
    }

    [Fact]
    public void EnemyBaseRepairsALostTurretAfterThirtySeconds()
    {
        Load();
        TurretMount mount = Find<EnemyBase>().GetComponentInChildren<TurretMount>();
        mount.MyTurret.MyDamager.OnDamage(1000, null);
        Engine.Step();
        Assert.False(mount.IsAlive);
        // The turret must still be down after 1490 steps and back up after 20 more, so the repair
        // falls inside that window.
        Engine.Run(1490);
        Assert.False(mount.IsAlive);
        Engine.Run(20);
        Assert.True(mount.IsAlive);
    }

    [Fact]
    public void GunshotDamagesWhatItHitsAndSparks()
    {
        Load();
        EnemyBase enemy = Find<EnemyBase>();
        Player.MyTrans.position = enemy.MyTrans.position - new Vector3(0, 0, 100);
        Input.SetKeys(KeyCode.LeftControl);
        Engine.Step();
        Input.SetKeys();
        Engine.Run(50);
        // The precision argument makes xUnit compare HitPoints rounded to one decimal place.
        Assert.Equal(490, enemy.MyDamager.HitPoints, 1);
        Assert.Contains(FindAll<TimedPoolable>(), p => p.name.StartsWith("Sparks"));
    }

    [Fact]
    public void HomingMissileExplodesAtItsTarget()
    {
        Load();
        EnemyBase enemy = Find<EnemyBase>();
        Player.MyTrans.position = enemy.MyTrans.position + new Vector3(100, 0, -300);
        Input.SetKeys(KeyCode.LeftAlt);
        Engine.Step();
        Input.SetKeys();
        // Target is read right after the firing Step, so the missile must already have a target
        // when it is spawned.
        Assert.Same(enemy.MyTrans, Find<HomingMissile>().Target);
        RunUntil(() => enemy.MyDamager.HitPoints < 400, 400);
        Assert.True(enemy.MyDamager.HitPoints <= 300);
    }

    [Fact]
    public void HUDShowsRadarHealthBarAndInfoText()
    {
        Load();
        Assert.Contains("MS", Labels());
        Assert.Contains("B", Labels());
        Assert.All(GUI.labels.FindAll(l => l.text == "B" || l.text == "MS"), l => Assert.True(l.position.x >= 1024 * 0.8f));

        Player.MyDamager.OnDamage(50, null);
        Engine.Step();
        Assert.Equal(150, Find<HealthBar>().gameObject.guiTexture.pixelInset.width);

        Player.MyDamager.OnDamage(100, null);
        Engine.Step();
        Assert.Equal("Respawning in 5", Find<InfoText>().gameObject.guiText.text);
        // Killing the mothership while the player is waiting to respawn must replace the countdown
        // with the game over text.
        MotherShip.PCShip.MyDamager.OnDamage(100000, null);
        Engine.Step();
        Assert.Equal("GAME OVER!", Find<InfoText>().gameObject.guiText.text);
    }

    [Fact]
    public void MotherShipAutopilotReachesItsLocationAtItsHeight()
    {
        Load();
        MotherShip mother = MotherShip.PCShip;
        Vector3 target = mother.MyTrans.position + new Vector3(300, 0, 0);
        mother.targetVector = target;
        mother.ControlType = MotherShip.MSControl.FollowLocation;
        // The autopilot is expected to switch itself back to HoldPosition when it arrives.
        RunUntil(() => mother.ControlType == MotherShip.MSControl.HoldPosition, 6000);
        Assert.Equal(MotherShip.MSControl.HoldPosition, mother.ControlType);
        Vector3 pos = mother.MyTrans.position;
        // Only horizontal distance is checked here, because the height is tested separately
        // against the terrain below.
        Assert.True(new Vector3(pos.x - target.x, 0, pos.z - target.z).magnitude < 100);
        float ground = Find<Terrain>().SampleHeight(pos);
        Assert.InRange(pos.y, ground + 45, ground + 55);
    }

    [Fact]
    public void MotherShipSavesAndLoadsItsState()
    {
        Load();
        MotherShip mother = MotherShip.PCShip;
        mother.MyDamager.HitPoints = 1234.5f;
        mother.OreCount = 777;
        mother.SetUpgrades(new Dictionary<string, int> { { "MotherShip_Armor", 3 } });
        mother.GetComponentInChildren<TurretMount>().DespawnTurret();
        mother.SaveData();
        string saved = PlayerPrefs.GetString("MOTHERSHIP");

        // Reset and Build give a fresh scene. The saved string is written back before the first
        // Step, so it is in PlayerPrefs when the rebuilt mothership runs.
        Engine.Reset();
        GameScene.Build();
        PlayerPrefs.SetString("MOTHERSHIP", saved);
        Engine.Step();
        mother = MotherShip.PCShip;
        // HP is checked by parsing the saved string itself, not by reading the reloaded ship.
        Assert.Equal(1234.5f, new MotherShip.MotherShipSaveData(saved).HP);
        Assert.Equal(777, mother.OreCount);
        Assert.Equal(0.8f, mother.MyDamager.ArmorCoeficient);
        Assert.Equal(0, mother.WorkingTurrets);
    }

    [Fact]
    public void DestroyedMotherShipDropsLootAndEndsRespawns()
    {
        Load();
        MotherShip mother = MotherShip.PCShip;
        mother.MyDamager.OnDamage(100000, null);
        Assert.True(mother.isDeath);
        Assert.True(ShipController.Instance.gameOver);
        Assert.Contains(FindAll<Pickup>(), p => p.PickupID == "Ore");
        Assert.Equal(0, mother.WorkingTurrets);
        Engine.Step();
        Assert.Contains(Labels(), t => t != null && t.Contains("YOUR MOTHERSHIP WAS DESTROYED!!!!"));
    }

    [Fact]
    public void PlayerUnloadsCargoAtTheMotherShip()
    {
        Load();
        MotherShip mother = MotherShip.PCShip;
        Player.PickItem("Ore", 40);
        Player.MyTrans.position = mother.MyTrans.position + new Vector3(0, 0, 100);
        Engine.Step();
        // The expected 540 is the mothership's ore before the Step plus the 40 the player carried.
        // The player's own ore must then fall to 0.
        Assert.Equal(540, mother.OreCount);
        Assert.Equal(0, Player.Inventory["Ore"]);
        Assert.Contains(mother.GetComponentInChildren<MotherShipDetector>(), Player.CurrentDetectors);
    }

    [Fact]
    public void MusicPlaysUntilTurnedOff()
    {
        Load();
        AudioSource source = Find<MusicPlayer>().GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        MusicPlayer.MusicEnabled = false;
        Engine.Step();
        Assert.False(source.isPlaying);
        // The default of 1 would be returned if nothing had been written, so reading 0 proves the
        // setting was stored.
        Assert.Equal(0, PlayerPrefs.GetInt("MusicEnabled", 1));
        // MusicEnabled is static, so it is switched back on to keep later tests from starting with
        // music off.
        MusicPlayer.MusicEnabled = true;
    }

    [Fact]
    public void CameraFollowsThePlayerAndPlaysSounds()
    {
        Load();
        Input.SetKeys(KeyCode.W);
        Engine.Run(20);
        Assert.Equal(Player.MyTrans.position, Find<PCCamera>().transform.position);
        Assert.True(Find<PCCamera>().SpeedEmitor.emit);

        PCCamera.PlaySound("Explosion");
        AudioSource source = Find<PCCamera>().GetComponent<AudioSource>();
        Assert.Equal("Explosion", source.clip.name);
        Engine.Run(80);
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void ShipPicksUpLootItFliesInto()
    {
        Load();
        // Only one Step runs, so the ship must collect the loot at its spawn spot 8 units away
        // along z.
        Pickup loot = (Pickup)SpawnManager.Spawn("Uranium", Player.MyTrans.position + new Vector3(0, 0, 8));
        loot.Ammount = 7;
        Engine.Step();
        Assert.Equal(7, Player.Inventory["Uranium"]);
        Assert.False(loot.gameObject.activeInHierarchy);
    }

    [Fact]
    public void PlayerFliesShootsAndRespawnsForOreAndUranium()
    {
        Load();
        Vector3 start = Player.MyTrans.position;
        Input.SetKeys(KeyCode.W, KeyCode.LeftControl);
        Engine.Run(50);
        Assert.True(Player.MyTrans.position.z > start.z + 10);
        Assert.Contains(FindAll<Gunshot>(), g => g.Shooter == Player);
        Input.SetKeys(KeyCode.D);
        Engine.Run(50);
        Input.SetKeys();
        Assert.InRange(Player.MyTrans.eulerAngles.y, 85, 95);

        Player.MyDamager.OnDamage(1000, null);
        Assert.True(ShipController.Instance.isDeath);
        Engine.Run(251);
        Assert.False(ShipController.Instance.isDeath);
        Assert.Equal(100, Player.MyDamager.HitPoints);
        Assert.Equal(300, MotherShip.PCShip.OreCount);
        Assert.Equal(90, MotherShip.PCShip.UranCount);

        // With ore cut to 100, the next death must end the game instead of respawning the player,
        // so the ship stays dead.
        MotherShip.PCShip.OreCount = 100;
        Player.MyDamager.OnDamage(1000, null);
        Engine.Run(251);
        Assert.True(ShipController.Instance.gameOver);
        Assert.True(ShipController.Instance.isDeath);
    }
}
