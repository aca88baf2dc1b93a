using Analytics;

namespace Autodesk.Factory.Core.Analytics
{
    /// <summary>Records which commands are run, under the product the add-in runs in, to the analytics service.</summary>
    public static class AnalyticsDataRecorder
    {
        static bool s_initialized;

        /// <summary>The product the add-in runs in; the plain host unless the add-in finds one of its verticals.</summary>
        public static string Product { get; set; } = "ACAD";

        public static void Initialize()
        {
            s_initialized = true;
        }

        /// <summary>Records a run of the command; nothing is recorded before Initialize.</summary>
        public static void RecordCommand(string commandName)
        {
            if (s_initialized)
                AnalyticsService.Record(Product, commandName);
        }
    }
}
