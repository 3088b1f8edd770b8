namespace Sollalin.Interfaces
{
    /// <summary>
    /// The installed app's version.
    /// </summary>
    public interface IAppVersion
    {
        string GetBuild();
    }
}
