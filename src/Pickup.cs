/*
 * Awards a pickup to a ship touching its trigger, and returns the pickup to its pool when the
 * ship's PickUp accepts it. Colliders on a child pickup forward contacts to the parent pickup
 * found in Start, so the parent handles the award.
 */
using UnityEngine;

public class Pickup : IPoolable 
{
    public string PickupID;
    public int Ammount=1;
    public Pickup PickupBoss;

    public override void Start()
    {
        base.Start();
		if(PickupBoss==null && transform.parent!=null)
		{
			PickupBoss=transform.parent.gameObject.GetComponent<Pickup>();
		}
    }

    private void OnTriggerEnter(Collider col)
    {
        // Only root objects tagged Ship count; other colliders are ignored.
        GameObject obj=col.transform.root.gameObject;
        if (!obj.CompareTag("Ship"))
            return;

        if (PickupBoss != null)
        {
            PickupBoss.OnTriggerEnter(col);
            return;
        }

        Ship ship = obj.GetComponent<Ship>();
        if (ship != null)
        {
            TriggerTouch(ship);
        }
    }
    private void OnTriggerStay(Collider col)
    {
        GameObject obj = col.transform.root.gameObject;
        if (!obj.CompareTag("Ship"))
            return;

        if (PickupBoss != null)
        {
            PickupBoss.OnTriggerStay(col);
            return;
        }

        // Checking on stay as well as on enter retries each physics step while the ship remains
        // inside, so a pickup refused once can be taken later.
        Ship ship = obj.GetComponent<Ship>();
        if (ship != null)
        {
            TriggerTouch(ship);
        }
    }

    protected virtual void TriggerTouch(Ship ship)
    {
        if (ship.PickUp(this))
            Despawn();
    }
}
