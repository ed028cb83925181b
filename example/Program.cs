using System;
using System.IO;

namespace Example
{
    // The start: does the host's part (paths, scenes, frames, input) and reads commands from standard input.
    public static class Program
    {
        public static int Main(string[] args)
        {
            string save = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".match3");
            Host.Start(save);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                Host.Run(line);
            }
            return 0;
        }
    }
}
