/*
 * Missile that explodes with strength 200 when it touches anything but its shooter or comes within
 * 5 units of its Target, then returns to its pool. Each physics step it adds drag against its own
 * sideways and vertical motion, so it keeps flying along its nose.
 */
using UnityEngine;

public class HomingMissile : Missile
{
    protected ParticleSystem Particles;

    public AudioSource ThrusterSound;

    /// <summary>
    /// z is 0, so forward speed is never damped.
    /// </summary>
    Vector3 MovementDrag = new Vector3(3f, 3f, 0f);

	// Use this for initialization
    public override void Start()
    {
        base.Start();
        
        if(Particles == null)
        {
            Particles = GetComponentInChildren<ParticleSystem>();
        }

        Particles.Clear();
        Particles.Play();
    }

    protected override void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.transform == Shooter.MyTrans ||
                col.gameObject.transform.root == Shooter.MyTrans)
        {
            return;
        }
        Explode();
    }

    public override void Spawn()
    {
        base.Spawn();

        if (ThrusterSound != null)
        {
            ThrusterSound.Play();
        }
    }

    protected override void Update()
    {
        base.Update();
        if (Target != null)
        {
            float dist = Vector3.Distance(MyTrans.position, Target.position);
            if (dist < 5)
            {
                Explode();
            }
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        Vector3 localVelocity = MyTrans.InverseTransformDirection(MyBody.velocity);

        // Each local velocity component is opposed by its square; e.g. a sideways speed of 4 gives
        // -16, scaled by 3 to -48, then by mass and fixedDeltaTime.
        Vector3 dragForce = new Vector3(
                -localVelocity.x * Mathf.Abs(localVelocity.x),
                -localVelocity.y * Mathf.Abs(localVelocity.y),
                -localVelocity.z * Mathf.Abs(localVelocity.z));

        Vector3 totalForce = Vector3.Scale(MovementDrag, dragForce);

        MyBody.AddRelativeForce(totalForce * MyBody.mass * Time.fixedDeltaTime);
    }

    void Explode()
    {
        Explosion ex = SpawnManager.Spawn("Explosion", MyTrans.position, Quaternion.identity) as Explosion;
        ex.Shooter = Shooter;
        ex.Strength = 200;
        Despawn();
    }
}
