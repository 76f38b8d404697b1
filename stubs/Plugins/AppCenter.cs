// Stand-in for the Microsoft.AppCenter SDK (analytics, crash and push services), which no
// registry here serves and which is not rebuilt: starting does nothing, and an event is printed.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.WriteLine($"EVENT {name}: {string.Join(", ", properties ?? new Dictionary<string, string>())}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}

namespace Microsoft.AppCenter.Push
{
    public static class Push
    {
    }
}
