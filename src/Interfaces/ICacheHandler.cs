namespace Sollalin.Interfaces
{
    /// <summary>
    /// Forgets what the platform's sign-in remembered, so the next sign-in asks again.
    /// </summary>
    public interface ICacheHandler
    {
        void ClearCache();
    }
}
