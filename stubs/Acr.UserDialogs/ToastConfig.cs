// Stand-in for Acr.UserDialogs' ToastConfig: the toast's text and how long it shows.
// Here the duration is only kept; the toast is a printed line.
using System;

namespace Acr.UserDialogs
{
    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; }

        public TimeSpan Duration { get; private set; } = TimeSpan.FromSeconds(3);

        public ToastConfig SetDuration(int millis)
        {
            Duration = TimeSpan.FromMilliseconds(millis);
            return this;
        }
    }
}
