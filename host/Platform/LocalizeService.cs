using System.Globalization;
using Sollalin.Interfaces;

namespace Sollalin.Host.Platform
{
    /// <summary>
    /// The device's culture is the current UI culture of this process.
    /// </summary>
    public class LocalizeService : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            return CultureInfo.CurrentUICulture;
        }
    }
}
