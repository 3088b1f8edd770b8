using Sollalin.Interfaces;

namespace Sollalin.Host.Platform
{
    /// <summary>
    /// The host assembly's version, and whether it was built in Release.
    /// </summary>
    public class AppVersionService : IAppVersion, IBuildMode
    {
        public string GetBuild()
        {
            return typeof(AppVersionService).Assembly.GetName().Version.ToString();
        }

        public bool IsProd()
        {
#if DEBUG
            return false;
#else
            return true;
#endif
        }
    }
}
