/*
 * Small projectile with hit strength 10. It quietly despawns on touching its shooter; on other
 * hits it spawns sparks aligned to the surface normal before the base Missile collision handling.
 */
using UnityEngine;

public class Gunshot : Missile
{
    // Use this for initialization
    public override void Start()
    {
        base.Start();
        HitStrength = 10;
    }

    protected override void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.transform == Shooter.MyTrans ||
                col.gameObject.transform.root == Shooter.MyTrans)
        {
            Despawn();
            return;
        }
        
        SpawnManager.Spawn("Sparks", 
                col.contacts[0].point, 
                Quaternion.FromToRotation(Vector3.up, col.contacts[0].normal));

        base.OnCollisionEnter(col);
    }
}
