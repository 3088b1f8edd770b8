using Sollalin.General;

namespace Sollalin.Interfaces
{
    /// <summary>
    /// The size of the device's screen.
    /// </summary>
    public interface IScreenSizeHandling
    {
        ScreenSize GetScreenSize();
    }
}
