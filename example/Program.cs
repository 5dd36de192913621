/*
 * Runs the example as a console loop. The scene is built once; then each input line is parsed into
 * a frame count and key names, those keys are set, the engine advances that many frames, and a
 * screen dump is printed. The frame counter adds up across lines. When input ends, the player
 * mothership's data is saved if one exists, and then PlayerPrefs are saved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The engine's part: loads the scene, then for each input line "FRAMES KEY..." holds those keys for
/// that many frames and prints what the screen shows. Saves the game when the input ends.
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameScene.Build();
        int frame = 0;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int frames;
            // A blank line or a first word that is not an integer prints the usage text, and no
            // frames run for that line.
            if (words.Length == 0 || !int.TryParse(words[0], out frames))
            {
                Console.WriteLine("expected: FRAMES KEY... (keys: W A S D LeftControl LeftAlt LeftShift Space)");
                continue;
            }
            List<KeyCode> keys = new List<KeyCode>();
            for (int i = 1; i < words.Length; i++)
            {
                KeyCode key;
                // Matching ignores case, so "space" and "Space" give the same key. An unknown word
                // is only reported, and the line still runs with its other keys.
                if (Enum.TryParse(words[i], true, out key))
                {
                    keys.Add(key);
                }
                else
                {
                    Console.WriteLine("unknown key " + words[i]);
                }
            }
            Input.SetKeys(keys.ToArray());
            Engine.Run(frames);
            frame += frames;
            PrintScreen(frame);
        }
        if (MotherShip.PCShip != null)
        {
            MotherShip.PCShip.SaveData();
        }
        PlayerPrefs.Save();
    }

    static void PrintScreen(int frame)
    {
        Console.WriteLine("== frame " + frame + " ==");
        foreach (GUI.DrawnLabel label in GUI.labels)
        {
            // A null text prints as empty. Line breaks are joined with " | " so each label stays
            // on one console line: "Ore 5\nUranium 2\n" prints as "Ore 5 | Uranium 2".
            string text = (label.text ?? "").TrimEnd().Replace(Environment.NewLine, " | ");
            Console.WriteLine("label ({0:F0}, {1:F0}) {2}: {3}", label.position.x, label.position.y, label.color, text);
        }
        InfoText info = (InfoText)UnityEngine.Object.FindObjectOfType(typeof(InfoText));
        Console.WriteLine("info text: " + info.gameObject.guiText.text);
        HealthBar bar = (HealthBar)UnityEngine.Object.FindObjectOfType(typeof(HealthBar));
        Console.WriteLine("health bar width: " + bar.gameObject.guiTexture.pixelInset.width.ToString("F0"));
        Ship ship = ShipController.Instance.MyShip;
        string cargo = "";
        foreach (Inventory.Entry item in ship.Inventory)
        {
            // Each entry appends " ID Count", for example " Ore 200 Uranium 10"; an empty
            // inventory prints as " empty".
            cargo += " " + item.ID + " " + item.Count;
        }
        Console.WriteLine("ship: hit points {0:F0}/{1:F0}, missiles {2}, cargo{3}", ship.MyDamager.HitPoints, ship.MyDamager.MaxHitPoints, ship.MissileCount, cargo == "" ? " empty" : cargo);
    }
}
