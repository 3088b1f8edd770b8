/*
 * Singleton that forwards screen-size queries to the platform IScreenSizeHandling implementation,
 * resolved once from DependencyService when the instance is first created.
 */
using Sollalin.Interfaces;
using Sollalin.General;
using Sollalin.Services;
using Xamarin.Forms;

namespace Sollalin.Services
{
    public class ScreenSizeHandlingService: Singleton<ScreenSizeHandlingService>
    {
        IScreenSizeHandling screenSizeHandling;

        public ScreenSizeHandlingService()
        {
            screenSizeHandling = DependencyService.Get<IScreenSizeHandling>();
        }

        public ScreenSize GetScreenSize()
        {
            return screenSizeHandling.GetScreenSize();
        }
    }
}
