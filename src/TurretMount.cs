using UnityEngine;

/// <summary>
/// A place for one turret on a base or mothership; builds it from TurretPrefab and reports when a
/// turret comes and goes.
/// </summary>
public class TurretMount : MonoBehaviour
{
    public delegate void TurretReport(TurretMount mount, Turret turret);

    public Turret MyTurret;
    public GameObject TurretPrefab;

    public TurretReport OnTurretCreated;
    public TurretReport OnTurretDestroyed;

    protected AISide mySide;
    public AISide MySide
    {
        get
        {
            return mySide;
        }
        set
        {
            mySide = value;
            if (MyTurret != null)
            {
                MyTurret.MySide = value;
            }
        }
    }

    public bool IsAlive
    {
        get
        {
            return MyTurret != null && !MyTurret.isDeath;
        }
    }

    void Update()
    {
        // A turret that died is taken off its mount.
        if (MyTurret != null && MyTurret.isDeath)
        {
            DespawnTurret();
        }
    }

    public void SpawnTurret()
    {
        if (IsAlive)
        {
            return;
        }
        // A dead turret not yet taken off goes first, so the counts stay right.
        DespawnTurret();
        GameObject obj = Instantiate(TurretPrefab, transform.position, transform.rotation) as GameObject;
        obj.transform.parent = transform;
        MyTurret = obj.GetComponent<Turret>();
        MyTurret.MySide = mySide;
        if (OnTurretCreated != null)
        {
            OnTurretCreated(this, MyTurret);
        }
    }

    public void DespawnTurret()
    {
        if (MyTurret == null)
        {
            return;
        }
        Turret turret = MyTurret;
        MyTurret = null;
        Object.Destroy(turret.gameObject);
        if (OnTurretDestroyed != null)
        {
            OnTurretDestroyed(this, turret);
        }
    }
}
