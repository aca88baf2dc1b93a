// Stand-in for the reality-capture program: started with --project FILE --scan ID [--view ID] it opens the project and shows the scan's real view (written to standard output, no window); without arguments it just starts.
using System;
using System.Collections.Generic;
using System.IO;

namespace RealityCapture
{
    static class Program
    {
        static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                options[args[i]] = args[i + 1];
            options.TryGetValue("--project", out var project);
            options.TryGetValue("--scan", out var scan);
            options.TryGetValue("--view", out var view);
            if (project == null)
            {
                Console.WriteLine(scan == null ? "Reality capture started." : "A scan needs its project.");
                return scan == null ? 0 : 1;
            }
            if (!File.Exists(project))
            {
                Console.Error.WriteLine("The project was not found: " + project);
                return 2;
            }
            Console.WriteLine("Project " + Path.GetFullPath(project) + (scan == null ? "" : ": real view of scan " + scan + (view == null ? "" : " from view " + view)));
            return 0;
        }
    }
}
