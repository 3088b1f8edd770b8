namespace Sollalin.Interfaces
{
    /// <summary>
    /// Push topics of the platform's notification service.
    /// </summary>
    public interface IFirebaseCloudService
    {
        void SubscribeToTopic(string topic);
        void UnsubscribeFromTopic(string topic);
    }
}
