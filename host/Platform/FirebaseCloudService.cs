using System;
using System.Collections.Generic;
using Sollalin.Interfaces;

namespace Sollalin.Host.Platform
{
    /// <summary>
    /// No push service here: the subscribed topics are kept and each change is printed.
    /// </summary>
    public class FirebaseCloudService : IFirebaseCloudService
    {
        readonly HashSet<string> topics = new HashSet<string>();

        public void SubscribeToTopic(string topic)
        {
            topics.Add(topic);
            Console.WriteLine("push topics: " + string.Join(", ", topics));
        }

        public void UnsubscribeFromTopic(string topic)
        {
            topics.Remove(topic);
            Console.WriteLine("push topics: " + string.Join(", ", topics));
        }
    }
}
