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

        /// <summary>Whether lines are queued (sent by a caller, not yet read).</summary>
        public static bool HasQueued => s_lines.Count > 0;

        public static void Enqueue(params string[] lines)
        {
            foreach (var line in lines) s_lines.Enqueue(line);
        }

        /// <summary>How many queued lines have been read so far.</summary>
        internal static long Taken { get; private set; }

        /// <summary>Puts the lines before those queued: they are read next.</summary>
        internal static void Push(params string[] lines)
        {
            var queued = s_lines.ToArray();
            s_lines.Clear();
            Enqueue(lines);
            Enqueue(queued);
        }

        static string Take()
        {
            Taken++;
            return s_lines.Dequeue();
        }

        /// <summary>Takes the first lines queued away unread.</summary>
        internal static void Drop(int count)
        {
            for (; count > 0 && s_lines.Count > 0; count--) s_lines.Dequeue();
        }

        /// <summary>Writes the prompt, reads the answer and echoes it; null at end of input.</summary>
        public static string Prompt(string message)
        {
            Console.Write(message);
            var line = s_lines.Count > 0 ? Take() : Input?.ReadLine();
            Console.WriteLine(line);
            return line;
        }
    }
}
