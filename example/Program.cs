using System;
using System.IO;
using UnityEngine;

namespace Example
{
    // The start: does the host's part (paths, scenes, frames, input) and reads commands from standard input.
    public static class Program
    {
        public static int Main(string[] args)
        {
            string save = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".match3");
            Host.Start(save);
            PrintErrors();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                Host.Run(line);
                PrintErrors();
            }
            // The end of input closes the game, as a player closing it would.
            Application.Quit();
            PrintErrors();
            return Debug.errors.Count > 0 ? 1 : 0;
        }

        static int s_Printed;

        // The script errors recorded since the last call (Unity's log is off in the game's settings).
        static void PrintErrors()
        {
            for (; s_Printed < Debug.errors.Count; s_Printed++) Console.WriteLine("error: " + Debug.errors[s_Printed]);
        }
    }
}
