// Stand-in for the CAD host program: see README.
using System;

namespace CadHost
{
    public static class Program
    {
        /// <summary>Started as the console (/i, /s), runs the script on the drawing; as the translator (-i, -o), writes the model's drawing; else loads the plug-ins named, then runs commands (those queued, then standard input's) until the input ends.</summary>
        public static int Main(string[] args)
        {
            if (ScriptConsole.IsConsole(args)) return ScriptConsole.Run(args);
            if (Translator.IsTranslator(args)) return Translator.Run(args);
            CommandLine.Input = Console.In;
            foreach (var path in args) Host.Load(path);
            for (string line; (line = Host.NextCommand()) != null;)
                Host.Run(line);
            Host.Quit();
            return 0;
        }
    }
}
