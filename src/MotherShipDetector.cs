using UnityEngine;

public class MotherShipDetector : ShipDetector
{
	MotherShip MyMotherShip;
	/// <summary>
	/// Tells detector to call shipcontroller when remote pc ship is near this object
	/// </summary>
	public bool PlayerShip;

	/// <summary>
	/// Checks if mothership belongs to the player
	/// </summary>
	protected override void Start ()
	{
		// Takes the MotherShip on the root object; on any other side the detector stays silent.
		MyMotherShip=transform.root.GetComponent<MotherShip>();
		if (MyMotherShip != null && MyMotherShip.MySide == AISide.Blue) {
			PlayerShip=true;
		}
	}
	/// <summary>
	/// Calls only if playership is mothership
	/// </summary>
	/// <param name="ship">Ship.</param>
	protected override void OnShipEnter (Ship ship)
	{
		base.OnShipEnter (ship);
		// Only the player's own ship being near the player's mothership is reported.
		if (PlayerShip && ShipController.Instance.MyShip == ship) {
			ShipController.Instance.InRangeOfMotherShip(true);
		}
	}

	protected override void OnShipExit (Ship ship)
	{
		base.OnShipExit (ship);
		if (PlayerShip && ShipController.Instance.MyShip == ship) {
			ShipController.Instance.InRangeOfMotherShip(false);
		}
	}

}
