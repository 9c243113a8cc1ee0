// Stand-in for the Unity player's executable: dotnet run --project stubs/Player -- [--data <folder>] [--seed <n>], then commands on standard input.
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null;
            int? seed = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--data") data = args[++i];
                else if (args[i] == "--seed") seed = int.Parse(args[++i]);
            }
            // the game server setting points at this machine unless given
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DARKHERO_SERVER")))
                Environment.SetEnvironmentVariable("DARKHERO_SERVER", "http://127.0.0.1:10101");
            Console.Write(Game.Boot(data, seed));
            string line;
            while (!Game.quit && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(Game.Execute(line));
            }
            return 0;
        }
    }
}
