/*
 * Pooled area-damage effect. Spawn arms it, and on the next Update it damages every Damager within
 * two radii once, crediting Shooter. Inside Distance the full Strength applies; between Distance
 * and twice Distance, damage falls off with range. A shared ignore list stops a Damager with
 * several colliders from being hit more than once.
 */
using UnityEngine;
using System.Collections.Generic;

public class Explosion : TimedPoolable
{
    public SpaceActor Shooter;

    protected bool doExplosion;
    public float Strength = 20;
    public float Distance = 20;

    /// <summary>
    /// Damage waits for Update, so callers can still set Shooter and Strength after Spawn returns,
    /// as the missiles do.
    /// </summary>
    void Update()
    {
        if (doExplosion)
        {
            Explode();
        }
    }

    protected void Explode()
    {
        Debug.Log("Exploding");
        doExplosion = false;

        List<Damager> ignoreList = new List<Damager>();

        Vector3 pos = transform.position;

        Collider[] cols = Physics.OverlapSphere(pos, Distance);
        foreach (Collider col in cols)
        {
            Damager damager = col.gameObject.GetComponent<Damager>();
            if (damager == null)
            {
                // A collider on a child object is credited to a Damager on its root.
                damager = col.gameObject.transform.root.GetComponent<Damager>();
            }
            if (damager != null)
            {
                if(ignoreList.Contains(damager))
                {
                    continue;
                }
                damager.OnDamage(Strength, Shooter);
                ignoreList.Add(damager);
            }
        }
        // The outer ring damages those not already hit; damage is Strength*Distance/d, so with
        // 20 and 20 a target 30 away takes about 13.3.
        cols = Physics.OverlapSphere(pos, Distance * 2);
        foreach (Collider col in cols)
        {
            Damager damager = col.gameObject.GetComponent<Damager>();
            if (damager == null)
            {
                damager = col.gameObject.transform.root.GetComponent<Damager>();
            }
            if (damager != null)
            {
                if (ignoreList.Contains(damager))
                {
                    continue;
                }
                // Range is measured to the collider's GameObject position, not its nearest point.
                float str = Strength * Distance / Vector3.Distance(pos, col.gameObject.transform.position);
                damager.OnDamage(str, Shooter);
                ignoreList.Add(damager);
            }
        }
    }

    public override void Spawn()
    {
        base.Spawn();
        doExplosion = true;

        if(Strength == 0)
        {
            return;
        }
    }
}
