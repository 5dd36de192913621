/*
 * Sets a GUITexture's width from the player's health, 300 pixels at full HP, and shrinks it to
 * zero while no ShipController exists.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour {

    GUITexture bar;

    ShipController target;

    float lastHP = float.NaN;

    void Start()
    {
        bar = gameObject.guiTexture;
    }

	// Update is called once per frame
	void Update ()
    {
        if(target == null)
        {
            // Searches the scene for a ShipController only while none is held.
            target = FindObjectOfType(typeof(ShipController)) as ShipController;
        }

        if(target == null)
        {
            Rect r = bar.pixelInset;
            r.width = 0;
            bar.pixelInset = r;
            lastHP = float.NaN;
        }
        else if(lastHP != target.MyShip.MyDamager.HitPoints)
        {
            lastHP = target.MyShip.MyDamager.HitPoints;
            Rect r = bar.pixelInset;
            r.width = 300 * target.MyShip.MyDamager.HitPoints / target.MyShip.MyDamager.MaxHitPoints; 
            bar.pixelInset = r;
        }
	}
}
