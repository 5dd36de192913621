/*
 * Shared helpers reset the engine's static state and PlayerPrefs, build the example scene and run
 * its first frame, and look up components, the player's ship and the texts of drawn labels.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's scene, or an empty one, and finds its parts.
/// </summary>
static class TestScene
{
    public static void Empty()
    {
        Engine.Reset();
        // PlayerPrefs outlive Engine.Reset, so they are cleared here; a test that must keep them
        // calls Engine.Reset alone.
        PlayerPrefs.DeleteAll();
    }

    public static void Load()
    {
        Empty();
        GameScene.Build();
        // One step lets the freshly built scene run a frame before a test acts on it.
        Engine.Step();
    }

    public static T Find<T>() where T : Component
    {
        return (T)Object.FindObjectOfType(typeof(T));
    }

    public static List<T> FindAll<T>() where T : Component
    {
        List<T> found = new List<T>();
        foreach (Object o in Object.FindObjectsOfType(typeof(T)))
        {
            found.Add((T)o);
        }
        return found;
    }

    public static Ship Player { get { return ShipController.Instance.MyShip; } }

    public static void RunUntil(System.Func<bool> done, int maxFrames)
    {
        // The condition is checked before each step, so the loop stops once it holds, or after
        // maxFrames steps if it never does.
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            Engine.Step();
        }
    }

    public static List<string> Labels()
    {
        List<string> texts = new List<string>();
        foreach (GUI.DrawnLabel label in GUI.labels)
        {
            texts.Add(label.text);
        }
        return texts;
    }
}
