// Stand-in for Microsoft.AppCenter (not served here): there is no AppCenter service to report to.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            Console.WriteLine("Crashes: " + exception.Message);
        }
    }
}
