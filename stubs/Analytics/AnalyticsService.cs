// Stand-in for the analytics service: events are recorded here, in this process, and sent nowhere.
using System.Collections.Generic;

namespace Analytics
{
    public static class AnalyticsService
    {
        static readonly List<string> s_events = new List<string>();

        /// <summary>The events recorded so far, each as "product/event".</summary>
        public static IReadOnlyList<string> Events => s_events;

        public static void Record(string product, string eventName)
        {
            lock (s_events)
                s_events.Add(product + "/" + eventName);
        }
    }
}
