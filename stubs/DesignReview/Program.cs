// Stand-in for the design review program: started with a drawing FILE, it opens it for review and keeps its own model of it beside it (FILE's name, .nwd: the drawing it was made from and that drawing's time), then ends; a missing file fails (exit code 1, the reason on standard error).
using System;
using System.IO;

namespace DesignReview
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("The file to open was not found: " + (args.Length > 0 ? args[0] : ""));
                return 1;
            }
            var drawing = Path.GetFullPath(args[0]);
            File.WriteAllLines(Path.ChangeExtension(drawing, ".nwd"), new[] { drawing, File.GetLastWriteTimeUtc(drawing).ToString("o") });
            return 0;
        }
    }
}
