/*
 * Drives a computer-controlled Ship every frame. While alive, it turns away from the first
 * detected obstacle and holds that dodge for a short window. Otherwise it steers toward a hostile
 * picked by AIManager or, failing that, its home base. The ship's DeathCallback starts a respawn
 * countdown; when it ends the ship reappears above its base with new random cargo, or explodes and
 * is removed if the base is gone. Firing is checked in LateUpdate, after Update has set this
 * frame's rotation.
 */
using UnityEngine;

public class AIController : MonoBehaviour
{
    protected AISide mySide;
    /// <summary>
    /// Reads and writes the side stored on the attached ship, not the mySide field; with no ship it
    /// reports Neutral and ignores writes.
    /// </summary>
    public AISide MySide
    {
        get
        {
            return ((MyShip != null) ? MyShip.MySide : AISide.Neutral);
        }
        set
        {
            if(MyShip != null)
            {
                MyShip.MySide = value;
            }
        }
    }
    public Ship MyShip;

    private float RespawnTime = 30;
    private float TimeToDodge = 1f;

    private SpaceActor Target;
    public bool isDeath;

    public SpaceActor MyBase;

    private float respawnTimer;
    private float aiTimer;

    private float dodgeTimer;
    public bool Dodging;

    public Vector3 Raw;
    public Vector3 Control;


    void Awake()
    {
        MyShip = GetComponent<Ship>();
        
        // Set in Awake so it is in place before any damage arrives; it arms the countdown that
        // Update runs down.
        MyShip.DeathCallback = (x) =>
        {
            isDeath = true;
            PCCamera.Message("Poor enemy just died....");
            respawnTimer = RespawnTime;
        };
        
    }

	// Use this for initialization
	void Start ()
	{
        ResetData();	
	}

    /// <summary>
    /// Integer Random.Range excludes its upper bound, so this gives 0–9 ore, 0–2 uranium and 1–2
    /// missiles, plus about a 10% chance each of an upgrade and a health item. Runs on Start and
    /// after every respawn.
    /// </summary>
    void ResetData()
    {
        MyShip.MySide = AISide.Red;

        MyShip.PickItem("Ore", Random.Range(0, 10));
        MyShip.PickItem("Uranium", Random.Range(0, 3));
        MyShip.PickItem("Missile", Random.Range(1, 3));

        if(Random.Range(0f, 1f) > 0.9f)
        {
            MyShip.PickItem("Upgrade", 1);
        }
        if(Random.Range(0f, 1f) > 0.9f)
        {
            MyShip.PickItem("Health", 1);
        }
    }

    /// <summary>
    /// The target is only re-queried when a random 0.5–3 s timer runs out, so the full actor scan
    /// is not done every frame and ships retarget at staggered times.
    /// </summary>
    void CheckForTarget()
    {
        aiTimer -= Time.deltaTime;

        if (aiTimer > 0)
        {
            return;
        }

        Target = AIManager.GetTarget(MyShip);
        aiTimer = Random.Range(0.5f, 3f);
    }

    void Respawn()
    {
        // Reappears 60 units above the base with identity rotation; missiles are set to 5 before
        // ResetData picks up new random items.
        Vector3 basePos = MyBase.MyTrans.position;
        basePos.y += 60;
        MyShip.Respawn(basePos, Quaternion.identity);

        isDeath = false;

        MyShip.MissileCount = 5;

        PCCamera.Message("Radar detects new enemy!");

        ResetData();
    }

	// Update is called once per frame
    void Update()
    {
        // Does nothing while time is frozen, so no timers or steering advance.
        if (Time.timeScale == 0)
        {
            return;
        }

        if(MyShip.isDeath)
        {
            respawnTimer -= Time.deltaTime;
            if(respawnTimer < 0)
            {
                // With no living base there is nowhere to respawn, so the ship explodes and its
                // GameObject is destroyed.
                if (MyBase == null || MyBase.isDeath)
                {
                    SpawnManager.Spawn("Explosion", MyShip.MyTrans.position, Quaternion.identity);
                    Object.Destroy(gameObject);
                }
                else
                {
                    Respawn();
                }
            }
            return;
        }

        // Thrust is full forward whenever alive; it is zeroed only further down, when neither a
        // target nor a base exists.
        MyShip.MoveControl = Vector3.forward;
        if (MyShip.CurrentDetectors.Count > 0)
        {
            
            Vector3 pos = MyShip.MyTrans.position;
            Vector3 obPos = MyShip.CurrentDetectors[0].Position;
            Vector3 to = (obPos - pos).normalized;
            // Heads directly away from the first detector, turning at most 60 degrees per second.
            Vector3 newTo = -to;

            Quaternion rot = Quaternion.RotateTowards(MyShip.MyTrans.rotation, Quaternion.LookRotation(newTo), 60 * Time.deltaTime);
            // A NaN rotation is logged and not applied, leaving the previous heading.
            if (float.IsNaN(rot.x))
            {
                Debug.LogError("Rotation to target damaged", this);
                return;
            }
            MyShip.MyTrans.rotation = rot;
            Dodging = true;
            // Each frame with a detection restarts the 1 s window, so evasion lasts one second
            // past the last detection.
            dodgeTimer = TimeToDodge;
            return;
        }
        else
        {
            if(Dodging)
            {
                dodgeTimer -= Time.deltaTime;
                if(dodgeTimer < 0)
                {
                    Dodging = false;
                }
                if(Dodging)
                {
                    return;
                }
            }
        }

        // Rotation is applied straight to the transform below, so the ship's own rotate input is
        // cleared.
        MyShip.RotateControl = Vector3.zero;
        CheckForTarget();
        // With no hostile in range the ship heads back to its base; with no base either, it stops.
        if(Target == null)
        {
            Target = MyBase;
        }
        if(Target == null)
        {
            MyShip.MoveControl = Vector3.zero;
            return;
        }
        
        Vector3 toTarget = Target.MyTrans.position - MyShip.MyTrans.position;

        if (float.IsNaN(toTarget.x))
        {
            Debug.LogError("To target damaged", this);
            return;
        }
        Quaternion rotToTarget = Quaternion.RotateTowards(MyShip.MyTrans.rotation, Quaternion.LookRotation(toTarget, Vector3.up), 60 * Time.deltaTime);
        if (float.IsNaN(rotToTarget.x))
        {
            return;
        }
        MyShip.MyTrans.rotation = rotToTarget;
    }

    void LateUpdate()
    {
        // Fires only when the frontal probe reports an actor closer than 300 units that is
        // hostile; neutral actors never qualify.
        if (MyShip.frontalValid && MyShip.frontalActor != null && MyShip.frontalDistance < 300 && AITools.IsHostile(MySide, MyShip.frontalActor.MySide))
        {
            MyShip.ShootPrimary();
        }
        
    }
}
