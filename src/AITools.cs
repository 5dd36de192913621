/*
 * Stateless side rules: who is hostile to whom, and the radar colour of each side.
 */
using UnityEngine;

public static class AITools 
{
    /// <summary>
    /// Neutral targets are never hostile; any other differing side is, so a Neutral attacker treats
    /// every non-neutral side as hostile.
    /// </summary>
    public static bool IsHostile(AISide ship1, AISide target)
    {
        if(target == AISide.Neutral)
        {
            return false;
        }

        return ship1 != target;
    }

    public static Color GetColor(AISide side)
    {
        switch(side)
        {
            case AISide.Neutral:
                return Color.white;

            case AISide.Red:
                return Color.red;

            case AISide.Blue:
                return Color.blue;

            case AISide.Green:
                return Color.green;

            // Any side not listed falls back to yellow.
            default:
                return Color.yellow;
        }
    }
}
