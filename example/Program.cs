// The start: does what the Unity player does for the game's scripts. It registers the scenes, loads Boot, runs
// frames and reads the player's commands from standard input, one a line; at the end of input it stops.
using System;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Host.Setup(args);
            Host.Start();
            string line;
            while ((line = Console.ReadLine()) != null) Host.Command(line);
            return 0;
        }
    }
}
