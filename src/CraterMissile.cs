/*
 * Missile that, on hitting anything but its own shooter, carves a 40-unit hole in TerrainPlus
 * terrain. It then spawns one damaging explosion and four cosmetic ones scattered around the
 * impact before the base Missile collision handling runs. Its particle trail is cleared and
 * restarted on every Start.
 */
using UnityEngine;

public class CraterMissile : Missile
{
    protected ParticleSystem Particles;

    public AudioSource ThrusterSound;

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
        // Contact with the shooter, or anything under the shooter's transform, is ignored so the
        // missile does not go off at launch.
        if(col.gameObject.transform == Shooter.MyTrans || 
                col.gameObject.transform.root == Shooter.MyTrans)
        {
            return;
        }
        
		if (col.gameObject.CompareTag ("Terrain")) {
			TerrainPlus ter = col.gameObject.GetComponent<TerrainPlus> ();
			if (ter != null) {
				ter.DestroyTerrain (MyTrans.position, 40f);
			}
		}

        // Each cosmetic explosion is offset by up to ±10 units on x and y only; z stays at the
        // impact point.
        float size = 10.0f;

        Explode(MyTrans.position);
        Vector3 pos = MyTrans.position;

        pos.x += Random.Range(-size, size);
        pos.y += Random.Range(-size, size);

        SpawnManager.Spawn("FakeExplosion", pos);

        pos = MyTrans.position;

        pos.x += Random.Range(-size, size);
        pos.y += Random.Range(-size, size);

        SpawnManager.Spawn("FakeExplosion", pos);

        pos = MyTrans.position;

        pos.x += Random.Range(-size, size);
        pos.y += Random.Range(-size, size);

        SpawnManager.Spawn("FakeExplosion", pos);

        pos = MyTrans.position;

        pos.x += Random.Range(-size, size);
        pos.y += Random.Range(-size, size);

        SpawnManager.Spawn("FakeExplosion", pos);

        
        base.OnCollisionEnter(col);
	}

    protected void Explode(Vector3 pos)
    {
        Explosion ex = SpawnManager.Spawn("Explosion", pos, Quaternion.identity) as Explosion;
        ex.Shooter = Shooter;

        // 400 is the full damage Explosion deals inside its inner radius.
        ex.Strength = 400;
    }

    public override void Spawn()
    {
        base.Spawn();

        if (ThrusterSound != null)
        {
            ThrusterSound.Play();
        }
    }
}
