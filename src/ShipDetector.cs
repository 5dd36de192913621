/*
 * Trigger callbacks resolve the colliding object to the Ship on its root and add this detector to,
 * or remove it from, that ship's CurrentDetectors. Subclasses extend OnShipEnter and OnShipExit.
 */
using UnityEngine;

/// <summary>
/// A trigger around an obstacle: ships inside it know of it through Ship.CurrentDetectors.
/// </summary>
public class ShipDetector : MonoBehaviour
{
    public Vector3 Position
    {
        get
        {
            return transform.position;
        }
    }

    protected virtual void Start()
    {
    }

    void OnTriggerEnter(Collider col)
    {
        // Using the root lets a collider on a child of the ship still find the Ship.
        Ship ship = col.transform.root.GetComponent<Ship>();
        if (ship != null)
        {
            OnShipEnter(ship);
        }
    }

    void OnTriggerExit(Collider col)
    {
        Ship ship = col.transform.root.GetComponent<Ship>();
        if (ship != null)
        {
            OnShipExit(ship);
        }
    }

    protected virtual void OnShipEnter(Ship ship)
    {
        // The Contains check keeps one entry per detector even when several colliders of one ship
        // enter.
        if (!ship.CurrentDetectors.Contains(this))
        {
            ship.CurrentDetectors.Add(this);
        }
    }

    protected virtual void OnShipExit(Ship ship)
    {
        ship.CurrentDetectors.Remove(this);
    }
}
