// Stand-in for Microsoft.AppCenter's AppCenter class and LogLevel.
// Here Start and LogLevel only keep the settings; nothing is sent anywhere.
using System;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        None
    }

    public static class AppCenter
    {
        // Kept, not used: there is no service to send to.
        internal static string AppSecret { get; private set; }
        internal static Type[] Services { get; private set; } = new Type[0];

        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            Services = services ?? new Type[0];
        }
    }
}
