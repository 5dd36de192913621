using UnityEngine;

public static class Tools
{
    /// <summary>
    /// Throws a pickup of count items up from a random point within radius of pos; nothing for no
    /// items or an id the SpawnManager does not know.
    /// </summary>
    public static void SpawnItem(Vector3 pos, string id, int count, float radius)
    {
        if (count <= 0)
        {
            return;
        }
        Vector3 p = pos + Random.insideUnitSphere * radius;
        p.y += 10;
        Pickup pick = SpawnManager.Spawn(id, p) as Pickup;
        if (pick == null)
        {
            return;
        }
        pick.rigidbody.velocity = new Vector3(Random.Range(-5, 5), Random.Range(20, 30), Random.Range(-5, 5));
        pick.rigidbody.angularVelocity = Random.insideUnitSphere;
        pick.Ammount = count;
    }

    /// <summary>
    /// Degrees from the first 2-D vector to the second, counter-clockwise positive.
    /// </summary>
    public static float SignedAngle(float x1, float y1, float x2, float y2)
    {
        return Mathf.Atan2(x1 * y2 - y1 * x2, x1 * x2 + y1 * y2) * Mathf.Rad2Deg;
    }
}
