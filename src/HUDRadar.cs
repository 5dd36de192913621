/*
 * Draws the player's radar as a square in the top-right corner. Each LateUpdate it rebuilds the
 * icon list from AIManager for the player's ship, and OnGUI plots the icons. Size and range each
 * have three levels kept in PlayerPrefs; the setters clamp input to 1–3 and update the derived
 * screen fraction or distance.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDRadar : MonoBehaviour
{
    public struct RadarIcon
    {
        public string Text;
        public int IconID;
        public float X;
        public float Y;
        public Color IconColor;
    }

    List<RadarIcon> AllIcons = new List<RadarIcon>();

    protected static int _radarSize = 2;

    protected static float _radarSizeMod = 0.2f;
    protected static float _radarRange = 2000f;

    protected static int _radarRangeType = 2;

    public static int RadarRange
    {
        get
        {
            return (int)_radarRange;
        }
    }

    public static int RadarRangeType
    {
        get
        {
            return _radarRangeType;
        }

        set
        {
            // Out-of-range input is clamped, e.g. 5 becomes 3 (3000 units), and the level is saved
            // right away.
            _radarRangeType = Mathf.Clamp(value, 1, 3);
            switch (_radarRangeType)
            {
                case 1:
                    _radarRange = 1000;
                    break;

                case 2:
                    _radarRange = 2000;
                    break;

                case 3:
                    _radarRange = 3000;
                    break;
            }
            PlayerPrefs.SetInt("RADARRANGE", _radarRangeType);
        }
    }


    public static int RadarSize
    {
        get
        {
            return _radarSize;
        }

        set
        {
            // Levels 1–3 give a radar 10%, 20% or 30% of the screen width.
            _radarSize = Mathf.Clamp(value, 1, 3);
            switch(_radarSize)
            {
                case 1:
                    _radarSizeMod = 0.1f;
                    break;

                case 2:
                    _radarSizeMod = 0.2f;
                    break;

                case 3:
                    _radarSizeMod = 0.3f;
                    break;
            }
            PlayerPrefs.SetInt("RADARSIZE", _radarSize);
        }
    }

    void Awake()
    {
        // Saved levels load in Awake, defaulting to 2 (20% width, 2000 units).
        RadarSize = PlayerPrefs.GetInt("RADARSIZE", 2);
        RadarRangeType = PlayerPrefs.GetInt("RADARRANGE", 2);
    }

    void LateUpdate()
    {
        AllIcons.Clear();

        // Needs ShipController.Instance to be set.
        AIManager.FillRadarInfo(AllIcons, ShipController.Instance.MyShip, _radarRange);
    }

    void OnGUI()
    {
        Color col = GUI.color;
        // The box's left edge sits one box-width from the screen's right edge, and its height
        // equals its width, so it is a square in the corner.
        float width = Screen.width * (1 - _radarSizeMod);
        float height = 0;
        float size = Screen.width * _radarSizeMod;
        float sizeHeight = size;
        
        GUI.BeginGroup(new Rect(width, height, size, sizeHeight), GUI.skin.box);
        
        foreach(RadarIcon icon in AllIcons)
        {
            GUI.color = icon.IconColor;
            if(!string.IsNullOrEmpty(icon.Text))
            {
                // Y is flipped because GUI y grows downward while radar Y grows forward. The
                // 10-pixel inset keeps the 20-pixel labels mostly inside; e.g. size 200 with X 0.5
                // places a label at x 95.
                GUI.Label(new Rect(icon.X * (size - 10), (sizeHeight - 10) - icon.Y * (sizeHeight - 10), 20, 20), icon.Text);
            }
            else
            {
                // Icon IDs are not drawn as images; such icons show the literal label "ID".
                GUI.Label(new Rect(icon.X * (size - 10), (sizeHeight - 10) - icon.Y * (sizeHeight - 10), 20, 20), "ID");
            }
        }

        GUI.EndGroup();

        // GUI.color is restored so later GUI drawing is not tinted.
        GUI.color = col;
    }
}
