using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A fighting ship: thrusts and turns as its controller says, shoots, carries cargo and missiles,
/// and drops them when it dies.
/// </summary>
public class Ship : SpaceActor
{
    public delegate void ShipDeathReport(Ship ship);

    /// <summary>
    /// Called once when the ship dies; without it the ship's object is destroyed.
    /// </summary>
    public ShipDeathReport DeathCallback;

    /// <summary>
    /// Local thrust, 1 being full power.
    /// </summary>
    public Vector3 MoveControl;
    /// <summary>
    /// Local turn in degrees per second.
    /// </summary>
    public Vector3 RotateControl;

    public int MissileCount;

    public List<ShipDetector> CurrentDetectors = new List<ShipDetector>();

    public bool frontalValid;
    public SpaceActor frontalActor;
    public float frontalDistance;

    const float thrustPower = 60f;
    const float shootCooldown = 0.2f;
    // Shots start this far ahead, clear of the ship itself.
    const float muzzleDistance = 8f;

    private float shootTimer;
    private Rigidbody myBody;

    public Vector3 CurrentSpeed
    {
        get
        {
            return myBody.velocity;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        myBody = rigidbody;
        MyDamager.DeathCallback = (dam, shooter) =>
        {
            if (isDeath)
            {
                return;
            }
            isDeath = true;
            foreach (Inventory.Entry item in Inventory)
            {
                Tools.SpawnItem(MyTrans.position, item.ID, item.Count, 10);
            }
            Inventory.Clear();
            Tools.SpawnItem(MyTrans.position, "Missile", MissileCount, 10);
            MissileCount = 0;

            if (DeathCallback != null)
            {
                DeathCallback(this);
            }
            else
            {
                Object.Destroy(gameObject);
            }
        };
    }

    void FixedUpdate()
    {
        shootTimer -= Time.fixedDeltaTime;
        if (!isDeath)
        {
            myBody.AddRelativeForce(MoveControl * thrustPower * myBody.mass);
            MyTrans.rotation = MyTrans.rotation * Quaternion.Euler(RotateControl * Time.fixedDeltaTime);
        }

        // What lies straight ahead, for the AI's decision to fire.
        RaycastHit hit;
        frontalValid = Physics.Raycast(MyTrans.position, MyTrans.forward, out hit, AttackRange);
        frontalActor = null;
        if (frontalValid)
        {
            frontalDistance = hit.distance;
            frontalActor = hit.transform.GetComponent<SpaceActor>();
            if (frontalActor == null)
            {
                frontalActor = hit.transform.root.GetComponent<SpaceActor>();
            }
        }
    }

    public void ShootPrimary()
    {
        if (isDeath || shootTimer > 0)
        {
            return;
        }
        shootTimer = shootCooldown;
        Missile shot = SpawnManager.Spawn("Gunshot", MyTrans.position + MyTrans.forward * muzzleDistance, MyTrans.rotation) as Missile;
        if (shot != null)
        {
            shot.Shooter = this;
        }
    }

    /// <summary>
    /// Fires missile prefab id at the nearest hostile in front, one missile a shot.
    /// </summary>
    public void ShootSecondary(string id)
    {
        if (isDeath || MissileCount <= 0)
        {
            return;
        }
        Missile missile = SpawnManager.Spawn(id, MyTrans.position + MyTrans.forward * muzzleDistance, MyTrans.rotation) as Missile;
        if (missile == null)
        {
            return;
        }
        MissileCount--;
        missile.Shooter = this;
        SpaceActor target = AIManager.GetMissileTarget(this);
        missile.Target = (target != null) ? target.MyTrans : null;
    }

    public void PickItem(string id, int count)
    {
        if (id == "Missile")
        {
            MissileCount += count;
        }
        else if (id == "Health")
        {
            MyDamager.HitPoints = MyDamager.MaxHitPoints;
        }
        else
        {
            Inventory.Add(id, count);
        }
    }

    /// <summary>
    /// A dead ship takes nothing.
    /// </summary>
    public bool PickUp(Pickup pickup)
    {
        if (isDeath)
        {
            return false;
        }
        PickItem(pickup.PickupID, pickup.Ammount);
        return true;
    }

    public void Respawn(Vector3 pos, Quaternion rot)
    {
        MyTrans.position = pos;
        MyTrans.rotation = rot;
        myBody.velocity = Vector3.zero;
        myBody.angularVelocity = Vector3.zero;
        MyDamager.HitPoints = MyDamager.MaxHitPoints;
        isDeath = false;
    }
}
