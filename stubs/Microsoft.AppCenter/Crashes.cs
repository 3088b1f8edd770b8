// Stand-in for Microsoft.AppCenter.Crashes: the crash-report service.
// Here TrackError writes the exception to stderr as one line "crash: <Type>: <Message>".
using System;

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception)
        {
            if (exception == null)
                return;
            var message = (exception.Message ?? string.Empty).Replace('\r', ' ').Replace('\n', ' ');
            Console.Error.WriteLine("crash: " + exception.GetType().FullName + ": " + message);
        }
    }
}
