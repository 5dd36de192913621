/*
 * Start copies LifeTime into the countdown and launches the missile along its forward direction at
 * Speed. Update counts the lifetime down and despawns once it drops below zero. FixedUpdate turns
 * toward any Target and pushes forward with Thrust. A collision damages whatever
 * Damager.GetFromHit finds, crediting Shooter, and despawns even when nothing is found.
 */
using UnityEngine;

/// <summary>
/// Pooled projectile: leaves at Speed, turns toward its Target and thrusts, damages what it hits and
/// returns to its pool.
/// </summary>
public class Missile : IPoolable
{
    public SpaceActor Shooter;
    public Transform Target;

    public float HitStrength = 10;
    public float Speed = 100;
    public float Thrust;
    /// <summary>
    /// Degrees per second.
    /// </summary>
    public float TurnRate;
    public float LifeTime = 3;

    protected Transform MyTrans;
    protected Rigidbody MyBody;

    private float lifeTimer;

    public override void Start()
    {
        base.Start();
        MyTrans = transform;
        MyBody = rigidbody;
        lifeTimer = LifeTime;
        MyBody.velocity = MyTrans.forward * Speed;
    }

    protected virtual void Update()
    {
        lifeTimer -= Time.deltaTime;
        if (lifeTimer < 0)
        {
            Despawn();
        }
    }

    protected virtual void FixedUpdate()
    {
        if (Target != null)
        {
            Quaternion to = Quaternion.LookRotation(Target.position - MyTrans.position);
            // The turn is capped per physics step: a TurnRate of 90 with a 0.02-second step turns
            // at most 1.8 degrees.
            MyTrans.rotation = Quaternion.RotateTowards(MyTrans.rotation, to, TurnRate * Time.fixedDeltaTime);
        }
        MyBody.AddRelativeForce(Vector3.forward * Thrust);
    }

    protected virtual void OnCollisionEnter(Collision col)
    {
        Damager damager = Damager.GetFromHit(col.transform);
        if (damager != null)
        {
            damager.OnDamage(HitStrength, Shooter);
        }
        Despawn();
    }
}
