using UnityEngine;

/// <summary>
/// Pooled object that goes back to its pool when its lifetime runs out.
/// </summary>
public class TimedPoolable : IPoolable
{
    public float LifeTime = 2f;

    private float lifeTimer;

    public override void Start()
    {
        base.Start();
        lifeTimer = LifeTime;
    }

    // LateUpdate, so that a subclass's own Update does not hide the countdown.
    void LateUpdate()
    {
        lifeTimer -= Time.deltaTime;
        if (lifeTimer < 0)
        {
            Despawn();
        }
    }
}
