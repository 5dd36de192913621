/*
 * Runs a large hovering carrier. Each physics step it holds a set height above ground found by
 * downward raycasts, and it turns and drives toward targetVector. Update refreshes the follow
 * target, thruster effects, engine charge and timed free turret rebuilds. Turret mounts report
 * creation and loss through callbacks that keep a live count, and upgrade levels rewrite armor,
 * turning and engine values. The player's ship is found lazily through IsPCShip and restores its
 * state in Awake from a semicolon-separated PlayerPrefs string. On death the ship falls, sheds
 * parts and scatters its inventory as pickups.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MotherShip : SpaceActor
{
	/// <summary>
	/// A distance in which a basestation will stop moving towards during an Autopilot ride
	/// </summary>
	private float moveDistance = 100f;

	public Transform[] HeightControlCasters;
	public Transform[] DetachableObjects;

	public MeshRenderer MainBodyRenderer;
	public ParticleSystem[] MainThrusters;

	/// <summary>
	/// How fast the MainEngine bar goes up if not working.
	/// on full speed, 2f means ~50 second for base station to reach full power
	/// </summary>
	private float engineChargingSpeed = 0.5f;
	
	public Color ModelColor {
		get {
			return MainBodyRenderer.material.color;
		}
		set {
			MainBodyRenderer.material.color = value;
		}
	}

	public enum MSControl {
		HoldPosition = 0,
		FollowPlayer,
		FollowLocation
	}
	public MSControl ControlType;

	/// <summary>
	/// Determines whether this mothership is pc active. 
	/// The pc ship object might be destroyed and recreated several times, 
	/// keeping track which object was really the current active ship.
	/// </summary>
	public bool IsPCShip;
	protected static MotherShip _pc;
	public static Vector3 PCShipPos
	{
		get
		{
			return PCShip.MyTrans.position;
		}
	}
	public static MotherShip PCShip
	{
		get
		{
			// The scene is scanned only while the cache is empty. Unity's overloaded null check
			// treats a destroyed cached ship as null, so a recreated player ship is found again.
			// The first ship with IsPCShip set wins.
			if (_pc == null)
			{
				UnityEngine.Object[] list = GameObject.FindObjectsOfType(typeof(MotherShip));
				foreach (var item in list)
				{
					var ship = item as MotherShip;
					if (ship.IsPCShip)
					{
						_pc = ship;
						break;
					}
				}
			}
			return _pc;
		}
	}

	public float Credits {
		get {
			// Credits are stored in the inventory as whole hundredths. Setting 12.5 stores 1250,
			// and the cast truncates, so 1.999 stores 199 and reads back as 1.99.
			return Inventory["Credits"] * 0.01f;
		}
		set {
			Inventory["Credits"] = (int)(value * 100);
		}
	}
	public int OreCount {
		get {
			return Inventory["Ore"];
		}
		set {
			// Negative values are raised to zero, so spending more than is held leaves 0.
			if(value < 0)
				value=0;
			Inventory["Ore"] = value;
		}
	}
	public int UranCount {
		get {
			return Inventory["Uranium"];
		}
		set {
			if(value < 0)
				value=0;
			Inventory["Uranium"] = value;
		}
	}

	public int RespawnCount {
		get {
			// Whichever resource runs out first limits respawns, at 200 ore and 10 uranium each.
			// For example, 500 ore and 100 uranium give min(2, 10) = 2.
			return Mathf.Min(OreCount / 200, UranCount / 10);
		}
	}

	private Rigidbody myBody;
	
	private TurretMount[] allTurrets;
    private float turretRepairTimer;
    /// <summary>
    /// motherhip no resources to repair it's turrets,
    /// We want it to repair them anyways
    /// </summary>
    public bool FakeAutoRepairTurret;
    private const float timeToRepairTurret = 30f;
    
	public override AISide MySide {
		set {
			base.MySide = value;
			// Turret mounts only receive the side once Awake has collected them. A side with no
			// case below leaves the hull color unchanged.
			if(allTurrets!=null)
				foreach(var item in allTurrets)
					item.MySide=value;
			switch (value)
			{
				case AISide.Red:
					ModelColor = new Color(1, 0.5f, 0.5f); break;
				case AISide.Neutral:
					ModelColor = new Color(0.8f, 0.8f, 0.8f); break;
				case AISide.Blue:
					ModelColor = new Color(0.5f,0.5f,1f); break;
				case AISide.Green:
					ModelColor = new Color(0.5f,1f,0.5f); break;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		DetectionSize=100;
		AvoidSize = 150;
		// Integer Random.Range excludes its upper bound, so non-Blue ships start with 500 to 1999
		// ore and 200 to 999 uranium.
		if (MySide == AISide.Blue) {
			Inventory.Add("Ore",500);
			Inventory.Add("Uranium",100);
		} else {
			Inventory.Add("Ore", UnityEngine.Random.Range(500,2000));
			Inventory.Add("Uranium", UnityEngine.Random.Range(200, 1000));
		}
			
		myBody = rigidbody;
		MyDamager.DeathCallback = (Damager x, SpaceActor shooter) => {
			DestroyShip(shooter);
		};
		MyDamager.HitCallback = (Damager x, SpaceActor shooter) =>
		{
			if (MySide == AISide.Blue) {
				string message="Mothership is under attack!";
				// The warning grows below 50% and again below 10% of max hit points. PCCamera
				// throttles these reports.
				float perc=x.HitPoints/x.MaxHitPoints;
				if(perc<0.1f)
					message+=" WARNING! Mothership almost destroyed!";
				else if(perc<0.5f)
					message+=" Warning, damage is becoming critical!";
				PCCamera.ReportMotherShipHit(message);
			}
		};

		allTurrets = gameObject.GetComponentsInChildren<TurretMount>();
		// The count starts at zero and adds mounts that are alive now. The callbacks then keep it
		// current, and Update compares it with the mount total.
		workingTurrets = 0;
		foreach (var item in allTurrets) {
			item.MySide = MySide;
			item.OnTurretDestroyed=(TurretMount mount, Turret turr)=>{
				workingTurrets--;
                // A loss starts the 30 second timer only if it is not already running, so a burst
                // of losses does not delay the first rebuild.
                if( turretRepairTimer<=0f )
                {
                    turretRepairTimer = timeToRepairTurret;
                }
			};
			item.OnTurretCreated=(TurretMount mount, Turret turr)=>{
				turr.TargetDestroyed=TurretDestroyedTarget;
				workingTurrets++;
			};
			if(item.IsAlive)
			{
				item.MyTurret.TargetDestroyed=TurretDestroyedTarget;
				workingTurrets++;
			}
		}
		AlwaysOnRadar = true;
		RadarIconText="MS";
		InitUpgrades();
		// Ships other than the player's get free turret rebuilds. Only the player's ship loads
		// saved state, and this has to come after the turret loop and InitUpgrades, because
		// LoadData uses both.
		if (this != PCShip)
		{
			FakeAutoRepairTurret = true;// not having resources to repair turret, but want PC to
		}
		else
			LoadData();
		
		if(Application.loadedLevel==2)
			ParkedInOrbit=true;
	}
	/// <summary>
	/// Redirect event to itself in order to hide the turret
	/// </summary>
	/// <param name="actor">Actor.</param>
	void TurretDestroyedTarget(SpaceActor actor)
	{
		ReportTargetDestroyed(actor);
	}
	public override void Start ()
	{
		base.Start();
		// The ship starts twice its hover height above the nearest ground. FixedUpdate then lowers
		// it to ground plus FixedHeight.
		float height=GetHeight();
		Vector3 pos=MyTrans.position;
		pos.y=height+2*FixedHeight;
		MyTrans.position=pos;
	}
	private void DestroyShip(SpaceActor shooter)
	{
		// This guard makes the death sequence run once. The flag also halts Update and
		// FixedUpdate.
		if(isDeath)
			return;
		isDeath = true;
		myBody.isKinematic=false;
		myBody.useGravity = true;
		myBody.angularVelocity = UnityEngine.Random.insideUnitSphere * 0.1f;
		myBody.velocity = MyTrans.forward * UnityEngine.Random.Range(0f,2f);
		Vector3 pos = MyTrans.position;
		// Each part is unparented and given its own heavy rigidbody, pushed away from the hull
		// center at 1 to 5 units per second. Its particles are stopped and its mesh is darkened.
		foreach (var item in DetachableObjects) {
			item.parent=null;
			Rigidbody body=item.gameObject.AddComponent<Rigidbody>();
			body.mass=1000;
			body.velocity=(item.position-pos).normalized*UnityEngine.Random.Range(1f,5f);
			ParticleSystem comp=item.gameObject.GetComponentInChildren<ParticleSystem>();
			if(comp!=null)
				comp.Stop();
			MeshRenderer mr=item.gameObject.GetComponent<MeshRenderer>();
			if(mr!=null)
				mr.material.color= new Color(0.1f,0.1f,0.1f);
		}
		ModelColor = new Color(0.2f, 0.2f, 0.2f);

		foreach (var item in allTurrets) {
			item.DespawnTurret();
		}

		if (MySide == AISide.Blue) {
			PCCamera.Message("YOUR MOTHERSHIP WAS DESTROYED!!!!");
			ShipController.Instance.MotherShipDestroyed();
		} else {
			PCCamera.Message("ENEMY MOTHERSHIP WAS DESTROYED!!!");
		}
		Debug.Log("Destroyed!");
		foreach (var item in Inventory) {
			int count=item.Count;
			// Stacks are split into pickups of 80 to 99 while more than 100 remain. For example,
			// 250 might become 90, then 85, then a final 75. The remainder is spawned even when it
			// is zero.
			while (count>100) {
				int spawn=UnityEngine.Random.Range(80,100);
				Tools.SpawnItem(MyTrans.position,item.ID,spawn,50);
				count-=spawn;
			}
			Tools.SpawnItem(MyTrans.position,item.ID,count,50);
		}
		for(int i=UnityEngine.Random.Range(2,5);i>0;i--)
			Tools.SpawnItem(MyTrans.position,"Upgrade",1,50);
		for(int i=UnityEngine.Random.Range(2,10);i>0;i--)
			Tools.SpawnItem(MyTrans.position,"Missile",UnityEngine.Random.Range(1,5),50);
		for(int i=UnityEngine.Random.Range(1,5);i>0;i--)
			Tools.SpawnItem(MyTrans.position,"Health",1,50);

		if (shooter != null) {
			shooter.ReportTargetDestroyed (this);
		}
	}

	protected override void Update ()
	{
		base.Update ();

		if(isDeath)
			return;
		switch(ControlType)
		{
			case MSControl.FollowPlayer:
				// FollowPlayer retargets the player's ship every frame, so it never switches to
				// HoldPosition. Within the stop radius it simply waits for the player to move
				// away.
				targetVector=ShipController.Instance.MyShip.MyTrans.position;
			break;
		}

		int count=MainThrusters.Length;
		for(int i=0; i<count;i++)
		{
			var fx=MainThrusters[i];
			if (Acceleration > 0) {
					if(!fx.isPlaying)
						fx.Play();
			}
			else
			{
				// This line sits inside the thruster loop, so the charge rises once per thruster
				// each idle frame. With two thrusters at 0.5, it gains 1 per second until the cap
				// of 100.
				MainEngineCharge+=Time.deltaTime*engineChargingSpeed;
				if(MainEngineCharge> 100)
					MainEngineCharge=100;
				if(fx.isPlaying)
					fx.Stop();
			}
		}

        if( FakeAutoRepairTurret )
        {
            turretRepairTimer-=Time.deltaTime;
            // The timer keeps falling below zero between losses. Once it is negative and a mount
            // is empty, one turret is rebuilt, and the timer restarts if more are still missing,
            // giving one rebuild every 30 seconds.
            if( (turretRepairTimer < 0f) && (workingTurrets!=allTurrets.Length) )
			{
				BuildTurretForFree();
				if(workingTurrets<allTurrets.Length)
					turretRepairTimer=timeToRepairTurret;
            }
		}
	}

	private float GetHeight()
	{
		// Casts straight down up to 1000 units from each caster and keeps the height of the
		// closest hit. If no ray hits, 0 is returned, so the ship aims for FixedHeight above world
		// zero.
		float min_distance=float.MaxValue;
		float ground_height=0;
		for (int i=0;i<HeightControlCasters.Length;i++) {
			RaycastHit hit;

			if(Physics.Raycast(HeightControlCasters[i].position,Vector3.down,out hit, 1000f))
			{
				float dist=(hit.point-HeightControlCasters[i].position).sqrMagnitude;
				if(dist<min_distance)
				{
					min_distance=dist;
					ground_height=hit.point.y;
				}
			}
		}
		return ground_height;
	}
    private void FixedUpdate()
    {
		if(ParkedInOrbit)
			return;
		if (isDeath)
			return;
		float height = GetHeight();
		Vector3 pos = MyTrans.position;
		float heightDif = height + FixedHeight - pos.y;
		// The error is clamped to MaxClimbingSpeed per second and ignored within 1 unit. For
		// example, ground 10, FixedHeight 50 and y 70 give -10, clamped to -5, so the ship sinks 5
		// units per second.
		heightDif = Mathf.Clamp(heightDif, -MaxClimbingSpeed, MaxClimbingSpeed);
        if( Mathf.Abs(heightDif) > 1f )
        {
            heightDif *= Time.deltaTime;
            pos.y += heightDif;
            MyTrans.position = pos;
        }

		Acceleration = 0f;
		if (ControlType != MSControl.HoldPosition) {
			Vector3 direction = targetVector - MyTrans.position;
			float distance = direction.sqrMagnitude;
			// Squared distances are compared, so the 100 unit stop radius appears here as 10000.
			if( distance < moveDistance*moveDistance )
			{
				if(ControlType == MSControl.FollowLocation)
					ControlType = MSControl.HoldPosition;
			}
			else
			{
                targetAngle = Tools.SignedAngle(MyTrans.forward.x, MyTrans.forward.z, direction.x, direction.z);
				float curAngle = Mathf.Clamp(targetAngle, -MaxRotation, MaxRotation);
				curAngle *= Time.fixedDeltaTime;
				Vector3 curFace = MyTrans.eulerAngles;
				curFace.y += curAngle;

                // The ship moves along its negative forward axis, so this rewrites targetAngle as
                // the gap between the heading and exactly opposite the target; a signed angle of
                // 170 gives 10. Beyond 15 degrees the ship only turns, at most MaxRotation degrees
                // per second. Within 15 it thrusts, and within 2 it stops turning.
                targetAngle = Mathf.Abs(Mathf.Abs(targetAngle) - 180);
				
				if ( targetAngle > 15f) {
					MyTrans.eulerAngles = curFace;

				}
				else
				{
					Acceleration=1;
					if ( targetAngle > 2f) {
						MyTrans.eulerAngles = curFace;
					}
				}
			}
		}

		// Speed falls four times as fast as it builds. At MainEngineSpeed 0.1 it gains 0.1 per
		// second and loses 0.4, and it is held between 0 and MaxSpeed.
		if (Acceleration == 0)
			Velocity -= 4 * MainEngineSpeed * Time.fixedDeltaTime;
		else
			Velocity += MainEngineSpeed * Acceleration * Time.fixedDeltaTime;
		Velocity=Mathf.Clamp(Velocity, 0, MaxSpeed);
		if (Velocity > 0) {
			Vector3 moveVector = MyTrans.TransformDirection(0, 0, Velocity) * Time.fixedDeltaTime;
			MyTrans.position -= moveVector;
		}
    }

	/// <summary>
	/// A target to which mothership tries to point its face
	/// </summary>
	public Vector3 targetVector;
	public float Acceleration;//main engine only produces thraction with 0/full power.
	public float targetAngle;
	public float Velocity; //a speed of mothership in its in general direction
	public float MainEngineCharge;
	public float MainEngineSpeed=0.1f;
	public float MaxSpeed=10;
	/// <summary>
	/// Moves up or down the mothership to match target height
	/// </summary>
	public float FixedHeight=50;
	public float MaxClimbingSpeed=5;
	/// <summary>
	/// Rotate speed
	/// </summary>
	private float MaxRotation = 5;

	protected bool ParkedInOrbit;
	#region TURRET
	public int TotalTurrets {
		get {
			return allTurrets.Length;
		}
	}
	/// <summary>
	/// Returns how many turrets are not destroyed
	/// </summary>
	protected int workingTurrets;
	public int WorkingTurrets {
		get {
			return workingTurrets;
		}
	}
	/// <summary>
	/// builds a turret a new one if ship has resources for that
	/// </summary>
	public void BuildTurret()
	{
		// Costs 50 ore and fills the first empty mount in array order. With too little ore or no
		// empty mount, it logs an error and changes nothing.
		if (OreCount<50) {
			Debug.LogError("not enough money for turret!");
			return;
		}
		foreach (var item in allTurrets) {
			if (!item.IsAlive) {
				item.SpawnTurret();
				OreCount-=50;
				return;
			}
		}
		Debug.LogError("No turret to repair!");
		return;
	}
	/// <summary>
	/// Spawns an new turret even if player has not enough resources
	/// </summary>
	protected void BuildTurretForFree()
	{
		foreach (var item in allTurrets) {
			if (!item.IsAlive) {
				item.SpawnTurret();
				return;
			}
		}
		return;
	}
	#endregion
	#region UPGRADES
	public UpgradeIndexer Upgrades;
	
	protected int _armorLevel=1;
	[Upgrade("MotherShip_Armor")]
	protected int ArmorLevel {
		get {
			return _armorLevel;
		}
		set {
			_armorLevel=value;
			// Levels 1 to 9 lower the damage coefficient by 0.1 per level, from 1.0 down to 0.2.
			// Any other level is stored but logged, and the previous coefficient stays.
			switch(value)
			{
				case 1:
					MyDamager.ArmorCoeficient=1f;break;
				case 2:
					MyDamager.ArmorCoeficient=0.9f;break;
				case 3:
					MyDamager.ArmorCoeficient=0.8f;break;
				case 4:
					MyDamager.ArmorCoeficient=0.7f;break;
				case 5:
					MyDamager.ArmorCoeficient=0.6f;break;
				case 6:
					MyDamager.ArmorCoeficient=0.5f;break;
				case 7:
					MyDamager.ArmorCoeficient=0.4f;break;
				case 8:
					MyDamager.ArmorCoeficient=0.3f;break;
				case 9:
					MyDamager.ArmorCoeficient=0.2f;break;
				default:
					Debug.Log("Unknown armor level value");
					break;
			}
		}
	}
	protected int _rotationLevel=1;
	[Upgrade("MotherShip_Maneuver")]
	protected int RotationLevel {
		get {
			return _rotationLevel;
		}
		set {
			_rotationLevel=value;
			MaxRotation=4+value;
		}
	}
	protected int _engineLevel=1;
	[Upgrade("MotherShip_Engine")]
	protected int EngineLevel {
		get {
			return _engineLevel;
		}
		set {
			_engineLevel=value;
			// Level 1 gives an engine speed of 0.15 and a top speed of 12; level 3 gives 0.25 and
			// 16.
			MainEngineSpeed=0.1f+0.05f*value;
			MaxSpeed=10+value*2;
		}
	}
	public void SetUpgrades(Dictionary<string, int> allValues, bool reset=false)
	{
		if(reset)
			Upgrades.ResetAll();
		Upgrades.SetAllUpgrades(allValues);
	}
	private void InitUpgrades()
	{
		Upgrades=new UpgradeIndexer(this);
	}
	#endregion
	#region SAVING
	public void SaveData()
	{
		MotherShipSaveData savedata = new MotherShipSaveData(this);
		PlayerPrefs.SetString("MOTHERSHIP", savedata.SaveData());
	}
	protected void LoadData()
	{
		string saveData = PlayerPrefs.GetString("MOTHERSHIP");
		if (string.IsNullOrEmpty(saveData))
			return;
		MotherShipSaveData data = new MotherShipSaveData(saveData);
		MyDamager.HitPoints = data.HP;

		Inventory = data.Inventory;

		SetUpgrades(data.Upgrades);

		// Mounts are matched by index. Mounts saved as alive are respawned if empty, while mounts
		// saved as dead or past the end of the saved list are despawned.
		for (int i=0;i<allTurrets.Length;i++) {
			if(i<data.Turrets.Count && data.Turrets[i])
			{
				if(!allTurrets[i].IsAlive)
					allTurrets[i].SpawnTurret();
			}
			else
				allTurrets[i].DespawnTurret();
		}
	}
	public static void ResetSaveData()
	{
		PlayerPrefs.DeleteKey("MOTHERSHIP");
	}
	/// <summary>
	/// Holds one ship's saved state and converts it to and from entries such as
	/// "HP:250;INV:Ore:500;UPG:MotherShip_Armor:2;TURR:0:OK;". Each entry ends in a semicolon, and
	/// its fields are split by colons.
	/// </summary>
	public class MotherShipSaveData
	{
		public float HP;
		public Inventory Inventory;
		public Dictionary<string, int> Upgrades;
		public List<bool> Turrets;
		public MotherShipSaveData(string sourceData)
		{
			LoadData (sourceData);
		}
		public MotherShipSaveData(MotherShip source)
		{
			this.HP = source.MyDamager.HitPoints;
			this.Inventory = source.Inventory;
			this.Turrets = new List<bool> (source.allTurrets.Length);
			for (int i=0;i<source.allTurrets.Length;i++)
				Turrets.Add (source.allTurrets [i].IsAlive);
			this.Upgrades = source.Upgrades.GetAllUpgrades ();
		}
		public void LoadData(string save)
		{
			// Parsing starts from empty collections, so any kind of entry missing from the string
			// stays empty, and HP stays 0 if it is absent.
			Inventory = new Inventory ();
			Upgrades = new Dictionary<string, int> ();
			Turrets = new List<bool> ();


			var sources = save.Split (';');

			foreach (var item in sources)
			{
				string source = item.Trim ();
				if (string.IsNullOrEmpty (source))
					continue;
				string[] pair = source.Split (':');
				switch (pair [0]) {
				case "HP":
					// The invariant culture matches SaveData, so the decimal point reads the same
					// under any system locale.
					HP=float.Parse(pair[1],System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "INV":
					Inventory[pair[1]]=int.Parse(pair[2]);
					break;
				case "UPG":
					Upgrades[pair[1]]=int.Parse(pair[2]);
					break;
				case "TURR":
					int pos=int.Parse(pair[1]);
					// Pads the list with false up to the given index, so "TURR:3:OK" on an empty
					// list gives false, false, false, true. Any value other than NONE counts as
					// alive.
					while (Turrets.Count<=pos) {
						Turrets.Add(false);
					}
					if(pair[2]=="NONE")
						Turrets[pos]=false;
					else
						Turrets[pos]=true;
					break;
				default:
					Debug.LogError("Unknown key in mothership save data: "+source);
					break;
				}
			}
		}
		public string SaveData()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder ();
			builder.Append (string.Format ("HP:{0};", HP.ToString(System.Globalization.CultureInfo.InvariantCulture)));

			foreach (var item in Inventory) {
				builder.Append (string.Format ("INV:{0}:{1};", item.ID, item.Count));
			}
			foreach (var upg in Upgrades) {
				builder.Append (string.Format ("UPG:{0}:{1};", upg.Key, upg.Value));
			}
			for (int i=0;i<Turrets.Count;i++) {
				builder.Append (string.Format ("TURR:{0}:{1};", i, Turrets[i]?"OK":"NONE"));
			}
			return builder.ToString ();
		}
	}
	#endregion
}
