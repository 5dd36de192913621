/*
 * Stationary enemy base that owns the turret mounts and AI ships found among its children, and
 * passes any change of side on to them. In Start the ships are unparented and linked back to the
 * base. The base counts working turrets through mount callbacks, and while alive it rebuilds
 * destroyed turrets one at a time every 30 s. Its death callback runs once: it cuts its ships
 * loose so they cannot respawn, removes turrets and detachable parts, greys out marked meshes,
 * scatters loot and reports the kill to the shooter.
 */
using UnityEngine;

public class EnemyBase : SpaceActor
{
    const float timeToRepairTurret = 30f;
    const float lootRadius = 30f;
    /// <summary>
    /// Overrides only the setter; the getter is inherited. The arrays are null-checked because they
    /// are filled only in Awake.
    /// </summary>
    public override AISide MySide
    {
        set
        {
            base.MySide = value;
            if (TurretMounts != null)
            {
                foreach (TurretMount mount in TurretMounts)
                {
                    mount.MySide = value;
                }
            }
            if (MyShips != null)
            {
                foreach (AIController ship in MyShips)
                {
                    ship.MySide = value;
                }
            }
        }
    }

    private TurretMount[] TurretMounts;

    public GameObject[] ToDetach;
    public GameObject[] ToColor;

    private AIController[] MyShips;

    protected int _workingTurretCount;
    private float turretRepairTimer;

    protected ShipDetector myDetector;
    protected override void Awake()
    {
        base.Awake();
        // DetectionSize 50 is subtracted from distances in AIManager.GetTarget, so the base is
        // treated as a large body.
        AvoidSize = 100f;
        DetectionSize = 50;
        TurretMounts = GetComponentsInChildren<TurretMount>();
        myDetector = GetComponentInChildren<ShipDetector>();

        MyDamager.DeathCallback = (dam, shooter) =>
        {
            // isDeath keeps the teardown from running again if more hits arrive.
            if (!isDeath)
            {
                isDeath = true;
                foreach (AIController s in MyShips)
                {
                    // Clearing MyBase makes each ship explode rather than respawn after its next
                    // death.
                    s.MyBase = null;
                }
                foreach (TurretMount mount in TurretMounts)
                {
                    mount.DespawnTurret();
                }
                foreach (GameObject o in ToDetach)
                {
                    Object.Destroy(o);
                }
                foreach (GameObject o in ToColor)
                {
                    MeshRenderer rend = o.GetComponent<MeshRenderer>();
                    rend.material.color = new Color(0.2f, 0.2f, 0.2f);
                }

                SpawnPickups();
                if (myDetector != null)
                {
                    myDetector.gameObject.SetActiveRecursively(false);
                }
                if (shooter != null)
                {
                    shooter.ReportTargetDestroyed(this);
                }
            }
        };

        RadarIconText = "B";

        // Ships must be collected before Start unparents them; after that, GetComponentsInChildren
        // would no longer find them.
        MyShips = GetComponentsInChildren<AIController>();
    }

    public override void Start()
    {
        base.Start();
        foreach (AIController s in MyShips)
        {
            s.MyBase = this;
            s.transform.parent = null;
            s.MyShip.MySide = MySide;
        }

        foreach (TurretMount mount in TurretMounts)
        {
            mount.MySide = MySide;
            // These callbacks keep _workingTurretCount in step. A loss starts the repair timer
            // only when it is not already running, so repeated losses do not push the next repair
            // back.
            mount.OnTurretCreated = (m, t) =>
            {
                ++_workingTurretCount;
            };
            mount.OnTurretDestroyed = (m, t) =>
            {
                --_workingTurretCount;
                if (turretRepairTimer <= 0)
                {
                    turretRepairTimer = timeToRepairTurret;
                }
            };

            if(mount.IsAlive)
            {
                ++_workingTurretCount;
            }
        }
    }

    /// <summary>
    /// Skips zero or negative amounts. Pickups are thrown upward at 20–29 units/s with a small
    /// sideways spread.
    /// </summary>
    void SpawnItem(Vector3 pos, string id, int ammount)
    {
        if(ammount <= 0)
        {
            return;
        }
        // Scatters loot within a sphere of radius 30 and 10 units up.
        Vector3 p = pos + Random.insideUnitSphere * lootRadius;
        p.y += 10;
        Pickup pick = SpawnManager.Spawn(id, p) as Pickup;
        pick.rigidbody.velocity = new Vector3(Random.Range(-5, 5), Random.Range(20, 30), Random.Range(-5, 5));
        pick.rigidbody.angularVelocity = Random.insideUnitSphere;
        pick.Ammount = ammount;
    }

    void SpawnPickups()
    {
        Vector3 pos = transform.position;
        // Ten loot rolls of 0–9 each: 10% upgrade, 10% health, 30% uranium (5–19) and 50% ore
        // (5–49).
        for (int i = 0; i < 10; ++i )
        {
            switch(Random.Range(0, 10))
            {
                case 0:
                    Tools.SpawnItem(pos, "Upgrade", 1, lootRadius);
                    break;
                case 1:
                    Tools.SpawnItem(pos, "Health", 1, lootRadius);
                    break;
                case 2:
                case 3:
                case 4:
                    Tools.SpawnItem(pos, "Uranium", Random.Range(5, 20), lootRadius); 
                    break;
                default:
                    Tools.SpawnItem(pos, "Ore", Random.Range(5, 50), lootRadius);
                    break;
            }
        }
    }

    void RepairTurret()
    {
        // Revives only the first dead mount found on each call.
        foreach (TurretMount mount in TurretMounts)
        {
            if (!mount.IsAlive)
            {
                mount.SpawnTurret();
                return;
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        if(isDeath)
        {
            return;
        }

        turretRepairTimer -= Time.deltaTime;

        // When the timer runs out with turrets missing, one is rebuilt. The timer restarts only if
        // others are still down, so two lost turrets are repaired 30 s apart.
        if(turretRepairTimer < 0 && _workingTurretCount != TurretMounts.Length)
        {
            RepairTurret();
            if (_workingTurretCount < TurretMounts.Length)
            {
                turretRepairTimer = timeToRepairTurret;
            }
        }
    }
}
