// Stand-in for Plugin.FirebasePushNotification: the push service's entry point and its events.
// Here the events only exist for the app to subscribe to; no push service raises them.
using System;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
    }

    public interface IFirebasePushNotification
    {
        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new NoPushService();

        // Nothing ever raises these events here, so handlers are not even kept.
        class NoPushService : IFirebasePushNotification
        {
            public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh { add { } remove { } }
            public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived { add { } remove { } }
            public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened { add { } remove { } }
        }
    }
}
