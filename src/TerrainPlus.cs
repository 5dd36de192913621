/*
 * Turns the hit point into heightmap cells, reads only the block the radius covers, lowers the
 * samples inside the circle, and writes the block back.
 */
using UnityEngine;

/// <summary>
/// Lets impacts dig into the terrain it sits on.
/// </summary>
public class TerrainPlus : MonoBehaviour
{
    /// <summary>
    /// Lowers the ground within radius of pos to a bowl whose bottom lies radius below pos.
    /// </summary>
    public void DestroyTerrain(Vector3 pos, float radius)
    {
        TerrainData data = GetComponent<Terrain>().terrainData;
        Vector3 local = pos - transform.position;
        int last = data.heightmapResolution - 1;
        float cellX = data.size.x / last;
        float cellZ = data.size.z / last;

        int x0 = Mathf.Clamp((int)((local.x - radius) / cellX), 0, last);
        // Adding 1 rounds the far edge up: with 31.25-unit cells, local x 1000 and radius 50 give
        // x0 = 30 and x1 = 34.
        int x1 = Mathf.Clamp((int)((local.x + radius) / cellX) + 1, 0, last);
        int z0 = Mathf.Clamp((int)((local.z - radius) / cellZ), 0, last);
        int z1 = Mathf.Clamp((int)((local.z + radius) / cellZ) + 1, 0, last);

        float[,] heights = data.GetHeights(x0, z0, x1 - x0 + 1, z1 - z0 + 1);
        for (int z = 0; z <= z1 - z0; z++)
        {
            for (int x = 0; x <= x1 - x0; x++)
            {
                float dx = (x0 + x) * cellX - local.x;
                float dz = (z0 + z) * cellZ - local.z;
                // This is the squared radius minus the squared distance, so it is zero or negative
                // outside the circle.
                float inside = radius * radius - dx * dx - dz * dz;
                if (inside <= 0)
                {
                    continue;
                }
                // The lower sphere surface, normalised by the terrain height: at the centre, with
                // local y 30 and radius 10, it gives (30 - 10) / 200 = 0.1, and it is clamped at
                // 0.
                float bowl = Mathf.Max(0, (local.y - Mathf.Sqrt(inside)) / data.size.y);
                // Samples only ever get lower, so ground already below the bowl keeps its height.
                if (bowl < heights[z, x])
                {
                    heights[z, x] = bowl;
                }
            }
        }
        data.SetHeights(x0, z0, heights);
    }
}
