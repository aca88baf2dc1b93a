// Stand-in for the host's command line: lines queued by a caller first, then the program's standard input.
using System;
using System.Collections.Generic;
using System.IO;

namespace CadHost
{
    public static class CommandLine
    {
        static readonly Queue<string> s_lines = new Queue<string>();

        /// <summary>Where lines come from once the queue is empty (the program's standard input).</summary>
        public static TextReader Input { get; set; }

        public static void Enqueue(params string[] lines)
        {
            foreach (var line in lines) s_lines.Enqueue(line);
        }

        /// <summary>Writes the prompt, reads the answer and echoes it; null at end of input.</summary>
        public static string Prompt(string message)
        {
            Console.Write(message);
            var line = s_lines.Count > 0 ? s_lines.Dequeue() : Input?.ReadLine();
            Console.WriteLine(line);
            return line;
        }
    }
}
