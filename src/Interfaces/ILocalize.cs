using System.Globalization;

namespace Sollalin.Interfaces
{
    /// <summary>
    /// The device's culture.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
