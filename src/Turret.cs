using UnityEngine;

/// <summary>
/// A gun on a mount: turns toward the nearest hostile in range and fires when it is on target.
/// </summary>
public class Turret : SpaceActor
{
    public delegate void TargetReport(SpaceActor target);

    /// <summary>
    /// When set, the turret's kills are handed to it instead of being reported by the turret.
    /// </summary>
    public TargetReport TargetDestroyed;

    const float turnSpeed = 90f;
    const float fireCooldown = 0.5f;
    const float aimAngle = 5f;
    const float muzzleDistance = 6f;

    private float fireTimer;

    protected override void Awake()
    {
        base.Awake();
        MyDamager.DeathCallback = (dam, shooter) =>
        {
            if (isDeath)
            {
                return;
            }
            isDeath = true;
            SpawnManager.Spawn("FakeExplosion", MyTrans.position);
            if (shooter != null)
            {
                shooter.ReportTargetDestroyed(this);
            }
        };
    }

    protected override void Update()
    {
        base.Update();
        if (isDeath)
        {
            return;
        }
        fireTimer -= Time.deltaTime;

        SpaceActor target = AIManager.GetTarget(this);
        if (target == null)
        {
            return;
        }
        Quaternion aim = Quaternion.LookRotation(target.MyTrans.position - MyTrans.position);
        MyTrans.rotation = Quaternion.RotateTowards(MyTrans.rotation, aim, turnSpeed * Time.deltaTime);
        if (fireTimer < 0 && Vector3.Angle(MyTrans.forward, aim * Vector3.forward) < aimAngle)
        {
            fireTimer = fireCooldown;
            Missile shot = SpawnManager.Spawn("Gunshot", MyTrans.position + MyTrans.forward * muzzleDistance, MyTrans.rotation) as Missile;
            if (shot != null)
            {
                shot.Shooter = this;
            }
        }
    }

    public override void ReportTargetDestroyed(SpaceActor target)
    {
        if (TargetDestroyed != null)
        {
            TargetDestroyed(target);
        }
        else
        {
            base.ReportTargetDestroyed(target);
        }
    }
}
