using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one ObjectPool for each prefab and spawns from it by the prefab's name.
/// </summary>
public class SpawnManager : MonoBehaviour
{
    public GameObject[] Prefabs;

    private static SpawnManager instance;
    private Dictionary<string, ObjectPool> pools = new Dictionary<string, ObjectPool>();

    void Awake()
    {
        instance = this;
        foreach (GameObject prefab in Prefabs)
        {
            GameObject obj = new GameObject(prefab.name + "Pool");
            obj.transform.parent = transform;
            ObjectPool pool = obj.AddComponent<ObjectPool>();
            pool.InitPrototype(prefab);
            pools[prefab.name] = pool;
        }
    }

    public static IPoolable Spawn(string id, Vector3 pos)
    {
        return Spawn(id, pos, Quaternion.identity);
    }

    /// <summary>
    /// Returns null, with an error, for an id that has no prefab.
    /// </summary>
    public static IPoolable Spawn(string id, Vector3 pos, Quaternion rot)
    {
        ObjectPool pool;
        if (instance == null || !instance.pools.TryGetValue(id, out pool))
        {
            Debug.LogError("Nothing to spawn for " + id);
            return null;
        }
        return pool.Spawn(pos, rot);
    }
}
