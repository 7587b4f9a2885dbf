// Stand-in for Microsoft.AppCenter (not served here): Start records the secret and services and sends nothing.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }
        public static Type[] StartedServices { get; private set; } = new Type[0];

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            StartedServices = services;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
