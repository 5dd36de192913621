using UnityEngine;

/// <summary>
/// Base of everything that fights: side, hit points, cargo and radar look; registers with the
/// AIManager while it exists.
/// </summary>
public class SpaceActor : MonoBehaviour
{
    public Transform MyTrans;
    public Damager MyDamager;
    public Inventory Inventory = new Inventory();

    protected AISide mySide;
    public virtual AISide MySide
    {
        get
        {
            return mySide;
        }
        set
        {
            mySide = value;
        }
    }

    public bool isDeath;

    public float AttackRange = 1000;
    public float DetectionSize;
    public float AvoidSize;

    public int RadarIconID = -1;
    public string RadarIconText;
    public bool AlwaysOnRadar;

    protected virtual void Awake()
    {
        MyTrans = transform;
        MyDamager = GetComponent<Damager>();
    }

    public virtual void Start()
    {
        AIManager.Register(this);
    }

    void OnDestroy()
    {
        AIManager.UnRegister(this);
    }

    protected virtual void Update()
    {
    }

    /// <summary>
    /// Kills made by the player's side are told on the console.
    /// </summary>
    public virtual void ReportTargetDestroyed(SpaceActor target)
    {
        if (MySide == AISide.Blue)
        {
            PCCamera.Message(target.name + " destroyed!");
        }
    }
}
