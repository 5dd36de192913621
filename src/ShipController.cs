using UnityEngine;

/// <summary>
/// The player's controls for the ship it sits on, and its respawn at the player's mothership.
/// </summary>
public class ShipController : MonoBehaviour
{
    private static ShipController _instance;
    public static ShipController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ShipController)) as ShipController;
            }
            return _instance;
        }
    }

    public Ship MyShip;
    public bool isDeath;
    public bool gameOver;
    public float respawnTimer;

    const float respawnTime = 5f;
    const float turnSpeed = 90f;
    // One respawn costs what MotherShip.RespawnCount counts.
    const int respawnOre = 200;
    const int respawnUranium = 10;

    void Awake()
    {
        MyShip = GetComponent<Ship>();
        MyShip.DeathCallback = (ship) =>
        {
            isDeath = true;
            respawnTimer = respawnTime;
            PCCamera.Message("Your ship was destroyed!");
        };
    }

    void Update()
    {
        if (isDeath)
        {
            if (gameOver)
            {
                return;
            }
            respawnTimer -= Time.deltaTime;
            if (respawnTimer < 0)
            {
                Respawn();
            }
            return;
        }

        MyShip.MoveControl = new Vector3(0f, 0f, Input.GetAxis("Vertical"));
        MyShip.RotateControl = new Vector3(0f, Input.GetAxis("Horizontal") * turnSpeed, 0f);
        if (Input.GetButton("Fire1"))
        {
            MyShip.ShootPrimary();
        }
        if (Input.GetButtonDown("Fire2"))
        {
            MyShip.ShootSecondary("HomingMissile");
        }
        if (Input.GetButtonDown("Fire3"))
        {
            MyShip.ShootSecondary("CraterMissile");
        }
    }

    /// <summary>
    /// Pays the mothership for a new ship above it; with no mothership or no resources the game is
    /// over.
    /// </summary>
    void Respawn()
    {
        MotherShip mother = MotherShip.PCShip;
        if (mother == null || mother.isDeath || mother.RespawnCount <= 0)
        {
            gameOver = true;
            return;
        }
        mother.OreCount -= respawnOre;
        mother.UranCount -= respawnUranium;
        MyShip.Respawn(mother.MyTrans.position + Vector3.up * mother.DetectionSize, mother.MyTrans.rotation);
        isDeath = false;
        PCCamera.Message("New ship launched from the mothership");
    }

    /// <summary>
    /// Near the mothership the cargo is unloaded into it.
    /// </summary>
    public void InRangeOfMotherShip(bool inRange)
    {
        MotherShip mother = MotherShip.PCShip;
        if (!inRange || mother == null)
        {
            return;
        }
        foreach (Inventory.Entry item in MyShip.Inventory)
        {
            mother.Inventory.Add(item.ID, item.Count);
        }
        MyShip.Inventory.Clear();
    }

    public void MotherShipDestroyed()
    {
        gameOver = true;
    }
}
