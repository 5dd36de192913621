/*
 * Recycles instances of one prototype. Despawned objects are deactivated, parked at the origin
 * under the pool and queued. Spawn reuses the oldest parked object or instantiates a new one when
 * the queue is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
	public GameObject Prototype;
	private Transform myTrans;

	public Queue<IPoolable> Sleepers = new Queue<IPoolable>();

	private void Awake()
	{
		myTrans=transform;
	}

	public void InitPrototype(GameObject prototype)
	{
		Prototype=prototype;

		// Creates one instance up front and parks it at once, so the first Spawn reuses it.
		GameObject newObj=Instantiate(Prototype) as GameObject;
		IPoolable comp=newObj.GetComponent<IPoolable>();
		comp.Owner=this;
		Despawn(comp);
	}

	public void Despawn(IPoolable ip)
	{
		GameObject obj=ip.gameObject;
		obj.SetActiveRecursively(false);
		obj.transform.position=Vector3.zero;
		obj.transform.parent=myTrans;
        Sleepers.Enqueue(ip);
	}

	public IPoolable Spawn(Vector3 position, Quaternion rotation)
	{
		GameObject obj;
		IPoolable ip;

		if (Sleepers.Count > 0) {
			ip=Sleepers.Dequeue();
			obj=ip.gameObject;
			obj.transform.parent=null;
			obj.transform.position=position;
			obj.transform.rotation=rotation;
			obj.SetActiveRecursively(true);
			Rigidbody body=obj.rigidbody;
			// Clears leftover motion before reuse; kinematic bodies are left as they are.
			if(body!=null && !body.isKinematic)
			{
				body.velocity=Vector3.zero;
				body.angularVelocity=Vector3.zero;
				body.WakeUp();
			}
			ip.Spawn();
		} else {
			obj=Instantiate(Prototype,position,rotation) as GameObject;
			ip=obj.GetComponent<IPoolable>();
			ip.Owner=this;
			ip.Spawn();
		}
		return ip;
	}
}
