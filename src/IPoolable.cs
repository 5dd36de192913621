/*
 * Base for pooled objects: Spawn re-runs Start, and Despawn hands the object back to its pool or
 * destroys it if it has none.
 */
using UnityEngine;

public class IPoolable : MonoBehaviour 
{
    public ObjectPool Owner;

    public virtual void Start()
    {
        
    }

    public virtual void Spawn()
    {
        Start();
    }

	public virtual void Despawn () 
    {
        if(Owner == null)
        {
            Object.Destroy(gameObject);
        }
        else
        {
	        Owner.Despawn(this);
        }
    }
}
