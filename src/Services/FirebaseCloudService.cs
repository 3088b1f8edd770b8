/*
 * Process-wide singleton that forwards topic subscribe and unsubscribe calls to the platform's
 * IFirebaseCloudService implementation.
 */
using Sollalin.General;
using Sollalin.Interfaces;
using Sollalin.Services;
using Microsoft.AppCenter.Crashes;

namespace Sollalin.Services
{
    public class FirebaseCloudService: Singleton<FirebaseCloudService> 
    {
        IFirebaseCloudService cloudService;

        public FirebaseCloudService()
        {
            // Resolved once when the singleton is first created, so every later call goes to this
            // same implementation.
            cloudService = Xamarin.Forms.DependencyService.Get<IFirebaseCloudService>();
        }

        public void SubscribeToTopic(string topic)
        {
            cloudService.SubscribeToTopic(topic);
        }

        public void UnsubscribeFromTopic(string topic)
        {
            cloudService.UnsubscribeFromTopic(topic);
        }
    }
}
