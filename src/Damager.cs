/*
 * Tracks an object's hit points, scales incoming damage by an armour coefficient and slowly
 * regenerates after a quiet period. Smoke emission grows linearly with missing health. At zero hit
 * points it calls DeathCallback if one is set, otherwise destroys the GameObject; non-fatal hits
 * go to HitCallback.
 */
using UnityEngine;

public class Damager : MonoBehaviour {

    public delegate void DeathReport(Damager dam, SpaceActor shooter);
    public delegate void HitReport(Damager dam, SpaceActor shooter);

    public AISide MySide;

    public float HitPoints = 100;
    public float MaxHitPoints = 100;

    public bool AutoHeal = true;
    public float healCooldown = 5;
    public float healStrength = 1;

    public float ArmorCoeficient = 1.0f;

    public ParticleSystem DamageSmoke;

    public ParticleSystem[] DamageSmokes;

    public bool Invincible = false;


    public float healTimer;

    public DeathReport DeathCallback;
    public HitReport HitCallback;

	// Use this for initialization
	public void Start ()
	{
        // Health always starts at the maximum, overriding any HitPoints value set in the
        // inspector.
        HitPoints = MaxHitPoints;
        if (DamageSmoke != null)
        {
            DamageSmoke.enableEmission = false;
        }
	}

    void UpdateSmoke(ParticleSystem ps, int emRate)
    {
        if (ps == null)
        {
            return;
        }

        // A rate of 0 stops the particle system; any other rate turns emission on and starts the
        // system if needed.
        if (emRate == 0 )
        {
            ps.Stop();
        }
        else
        {
            ps.enableEmission = true;
            if (!ps.isPlaying)
            {
                ps.Play();
            }
            ps.emissionRate = emRate;
        }
    }


    void Update()
    {
        int emission = 0;
        if(HitPoints < MaxHitPoints)
        {
            float p = Mathf.Clamp(HitPoints, 0, MaxHitPoints);
            // Emission equals the percentage of health missing, e.g. 30 of 100 HP gives a rate of
            // 70; health below 0 clamps, giving 100.
            p = (1 - p / MaxHitPoints) * 100;
            emission = (int)p;
        }


        UpdateSmoke(DamageSmoke, emission);

        // Indexed with no null check, so DamageSmokes must be assigned, even if empty.
        for(int i = 0; i < DamageSmokes.Length; ++i)
        {
            UpdateSmoke(DamageSmokes[i], emission);
        }

        if (HitPoints < MaxHitPoints)
        {
            healTimer -= Time.deltaTime;
            // Healing starts only after healCooldown seconds without damage and never revives an
            // object at 0 HP or below; the rate is healStrength per second.
            if(healTimer < 0 && AutoHeal && HitPoints > 0)
            {
                HitPoints += healStrength * Time.deltaTime;
            }
        }
    }

    public virtual void OnDamage(float strength, SpaceActor attacker)
    {
        healTimer = healCooldown;
        // ArmorCoeficient multiplies damage: 0.5 halves it, and values above 1 increase it.
        HitPoints -= strength * ArmorCoeficient;
        
        // Invincible objects still drop below zero HP but never die; every further hit is reported
        // through HitCallback.
        if(HitPoints <= 0 && !Invincible)
        {
            OnDeath(attacker);
        }
        else if(HitCallback != null)
        {
            HitCallback(this, attacker);
        }
    }


    public virtual void OnDeath(SpaceActor shooter)
    {
        if (DeathCallback != null)
        {
            DeathCallback(this, shooter);
        }
        else
        {
            Object.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Looks for a Damager on the hit transform or its children first, then anywhere under its
    /// root.
    /// </summary>
    public static Damager GetFromHit(Transform hit)
    {
        Damager ret = hit.GetComponentInChildren<Damager>();
        if (ret != null)
        {
            return ret;
        }

        return hit.root.GetComponentInChildren<Damager>();
    }
}
