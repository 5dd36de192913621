/*
 * Keeps a single static registry of SpaceActors that is queried for targeting and radar. The last
 * AIManager to Awake becomes the instance; until one exists every static call does nothing and
 * returns false, null or no icons. Targeting scans all registered actors for the nearest living
 * hostile within range and an optional cone. The radar projects each actor into the viewer's local
 * frame and maps it into a 0–1 square.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIManager : MonoBehaviour {

    protected static AIManager instance;

    protected List<SpaceActor> AllActors = new List<SpaceActor>();

    /// <summary>
    /// Returns false when no manager exists or the actor is already registered (logged as an
    /// error), so duplicates are never added.
    /// </summary>
    public static bool Register(SpaceActor ship)
    {
        if(instance == null)
        {
            return false;
        }

        if(instance.AllActors.Contains(ship))
        {
             Debug.LogError("Manager already contains ship", ship);
            return false;
        }

        instance.AllActors.Add(ship);

        return true;
    }

    public static bool UnRegister(SpaceActor ship)
    {
        if (instance == null)
        {
            return false;
        }

        return instance.AllActors.Remove(ship);
    }

    /// <summary>
    /// Appends icons only for living actors that have an icon ID or text. range is the distance
    /// from the radar's centre to its edge.
    /// </summary>
    public static void FillRadarInfo(List<HUDRadar.RadarIcon> list, SpaceActor forActor, float range = 2000)
    {
        if (instance == null)
        {
            return;
        }

        Transform shipTransform = forActor.MyTrans;

        const float s = 0.5f;
        // Local offsets are divided by the full width 2*range, so the range edge maps to ±0.5. For
        // example, with range 2000 an actor 1000 units to the right gets x = 0.25, drawn at 0.75
        // after the +0.5 shift.
        float scaleMod = 1 / (2 * range);

        foreach (SpaceActor actor in instance.AllActors)
        {
            if(actor.isDeath)
            {
                continue;
            }

            HUDRadar.RadarIcon icon = new HUDRadar.RadarIcon();
            icon.IconColor = AITools.GetColor(actor.MySide);
            if(actor.RadarIconID != -1)
            {
                icon.IconID = actor.RadarIconID;
            }
            else if (!string.IsNullOrEmpty(actor.RadarIconText))
            {
                icon.Text = actor.RadarIconText;
            }
            else
            {
                continue;
            }

            if (actor == forActor)
            {
                icon.X = 0.5f;
                icon.Y = 0.5f;
            }
            else
            {

                // Uses the viewer's local x (right) and z (forward), so the radar turns with the
                // ship and ignores height.
                Vector3 p = shipTransform.InverseTransformPoint(actor.MyTrans.position);
                p *= scaleMod;
                // AlwaysOnRadar actors beyond range are pinned to the nearest edge; others outside
                // the square are dropped.
                if (actor.AlwaysOnRadar)
                {
                    icon.X = Mathf.Clamp(p.x, -s, s) + s;
                    icon.Y = Mathf.Clamp(p.z, -s, s) + s;
                }
                else
                {
                    if(p.x < -s || p.x > s || p.z < -s || p.z > s)
                    {
                        continue;
                    }
                    icon.X = p.x + s;
                    icon.Y = p.z + s;
                }
            }
            list.Add(icon);
        }
    }

    /// <summary>
    /// Missile lock accepts only targets within 45 degrees of the attacker's forward direction.
    /// </summary>
    public static SpaceActor GetMissileTarget(SpaceActor attacker)
    {
        return GetTarget(attacker, 45f);
    }

    /// <summary>
    /// An angle of 0 turns off the cone test. Each accepted target lowers the distance limit, so
    /// the loop ends with the nearest hostile within AttackRange, or null.
    /// </summary>
    public static SpaceActor GetTarget(SpaceActor attacker, float angle = 0)
    {
        if(instance == null)
        {
            return null;
        }

        SpaceActor closest = null;

        float dist = attacker.AttackRange;

        for (int i = 0; i < instance.AllActors.Count; ++i )
        {
            SpaceActor target = instance.AllActors[i];
            if(target == attacker)
            {
                continue;
            }
            if(target.isDeath)
            {
                continue;
            }

            if(!AITools.IsHostile(attacker.MySide, target.MySide))
            {
                continue;
            }

            Vector3 toTarget = target.MyTrans.position - attacker.MyTrans.position;

            // Distance is measured to the target's surface, e.g. a target with DetectionSize 50 at
            // 120 units counts as 70; a negative result (inside that size) is clamped to 0.
            float tDist = toTarget.magnitude - target.DetectionSize;
            tDist = Mathf.Clamp(tDist, 0, tDist);

            // Equal distances pass this test, so a later actor at the same distance replaces an
            // earlier one.
            if (tDist > dist)
            {
                continue;
            }

            if(angle != 0)
            {
                float offAngle = Vector3.Angle(toTarget, attacker.MyTrans.forward);
                if(offAngle > angle)
                {
                    continue;
                }
            }
            
            closest = target;
            dist = tDist;
        }

        return closest;
    }



	void Awake()
    {
        instance = this;
	}

	// Use this for initialization
	void Start ()
    {
        
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Pressing Space logs every registered actor with its side to the console.
        if(Input.GetKeyDown(KeyCode.Space))
        {
            foreach(SpaceActor actor in AllActors)
            {
                Debug.Log(string.Format("Actor {0} Side {1}", actor.name, actor.MySide.ToString()), actor);
            }
        }
    }
}
