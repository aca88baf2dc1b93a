// Stand-in for the CAD host program: see README.
using System;

namespace CadHost
{
    public static class Program
    {
        /// <summary>Loads the plug-ins named, then runs commands (those queued, then standard input's) until the input ends.</summary>
        public static int Main(string[] args)
        {
            CommandLine.Input = Console.In;
            foreach (var path in args) Host.Load(path);
            for (string line; (line = Host.NextCommand()) != null;)
                Host.Run(line);
            Host.Quit();
            return 0;
        }
    }
}
