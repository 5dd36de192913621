/*
 * Gives string-keyed access to an object's int properties marked with UpgradeAttribute. The
 * constructor scans the owner's instance properties once, public and non-public, into an
 * id-to-property map. The other methods read or write the owner through that map, passing boxed
 * ints, so each marked property must be of type int for SetValue and the cast in GetAllUpgrades to
 * succeed.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Reads and writes an owner's upgrade levels, the properties marked with UpgradeAttribute, private
/// ones too.
/// </summary>
public class UpgradeIndexer
{
    object owner;
    Dictionary<string, PropertyInfo> upgrades = new Dictionary<string, PropertyInfo>();

    public UpgradeIndexer(object owner)
    {
        this.owner = owner;
        foreach (PropertyInfo prop in owner.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            foreach (UpgradeAttribute attr in prop.GetCustomAttributes(typeof(UpgradeAttribute), true))
            {
                // When two properties carry the same id, the one scanned last replaces the earlier
                // one in the map.
                upgrades[attr.ID] = prop;
            }
        }
    }

    /// <summary>
    /// Puts every upgrade back to level 1.
    /// </summary>
    public void ResetAll()
    {
        foreach (PropertyInfo prop in upgrades.Values)
        {
            prop.SetValue(owner, 1, null);
        }
    }

    public void SetAllUpgrades(Dictionary<string, int> values)
    {
        foreach (KeyValuePair<string, int> pair in values)
        {
            PropertyInfo prop;
            if (upgrades.TryGetValue(pair.Key, out prop))
            {
                prop.SetValue(owner, pair.Value, null);
            }
            else
            {
                // An unknown id is logged and skipped, so the remaining pairs are still applied.
                Debug.LogError("Unknown upgrade: " + pair.Key);
            }
        }
    }

    public Dictionary<string, int> GetAllUpgrades()
    {
        Dictionary<string, int> values = new Dictionary<string, int>();
        foreach (KeyValuePair<string, PropertyInfo> pair in upgrades)
        {
            values[pair.Key] = (int)pair.Value.GetValue(owner, null);
        }
        return values;
    }
}
