// The start: loads GameLoad and runs the game, one command a line from standard input, until the
// input ends or the game quits. Saved data lives in game.prefs in the working folder, as a device keeps it.
using System;
using UnityEngine;

public static class Program
{
    const string PrefsFile = "game.prefs";

    public static void Main()
    {
        PlayerPrefs.ReadFile(PrefsFile);
        Host.Start();
        string line;
        while (!Application.HasQuit && (line = Console.ReadLine()) != null)
        {
            string output = Host.Run(line);
            if (output != "") Console.WriteLine(output);
        }
        PlayerPrefs.WriteFile(PrefsFile);
    }
}
