// Plays the game by commands on standard input, one a line: click X Y, wait S, key NAME, show, quit.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        // Building the host already runs one frame, so every behaviour has had Awake and Start
        // before the first command is read.
        Host host = new Host();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Runs of spaces count as one separator, and a blank line yields no words and is
            // skipped.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            switch (words[0])
            {
                case "click": host.Click(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)); break;
                // Seconds become whole 0.02-second frames: "wait 7" runs 350 frames.
                case "wait": host.Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                // The name must match a KeyCode member exactly, as in "key F1".
                case "key": host.Key(Enum.Parse<KeyCode>(words[1])); break;
                case "show": Console.Write(host.Show()); break;
                case "quit": host.Quit(); return;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        // Running out of input also ends with Quit, so the behaviours get OnApplicationQuit either
        // way.
        host.Quit();
    }
}
