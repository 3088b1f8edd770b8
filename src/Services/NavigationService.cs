/*
 * Singleton that holds the app's one CustomNavigationPage and pushes or pops pages on it.
 * SetNavigation builds that page around a start page; until it or the NavigationPage getter has
 * set the field, NativateToView does nothing. A shared navigating flag drops pushes that arrive
 * while one is running or within 200 ms after it. A push is also dropped when the top page already
 * has the same type.
 */
using System.Linq;
using System.Threading.Tasks;
using Sollalin.CustomControls;
using Sollalin.General;
using Sollalin.Services;
using Xamarin.Forms;

namespace Sollalin.Services
{
    public class NavigationService : Singleton<NavigationService>
    {
        public CustomNavigationPage navigationPage;
        bool navigating = false;

        public CustomNavigationPage NavigationPage
        {
            get
            {
                // Creates a blank placeholder only when nothing is set yet; once set,
                // NativateToView can push onto it.
                if (navigationPage == null)
                {
                    navigationPage = new CustomNavigationPage(new Page());
                }

                return navigationPage;
            }
        }

        public CustomNavigationPage SetNavigation(Page startPage)
        {
            CreateNavigationPage(startPage);
            // The start page is already the root, so the same-type check in NativateToView makes
            // this push return early.
            NativateToView(startPage);
            return navigationPage;
        }

        private void CreateNavigationPage(Page startPage)
        {
            navigationPage = new CustomNavigationPage(startPage)
            {
                BarBackgroundColor = Constants.AlmostWhite,
                BarTextColor = Constants.DarkBlueColor
            };
        }

        public async void NativateToView(Page page)
        {
            if (navigating)
            {
                return;
            }

            if (navigationPage == null)
            {
                return;
            }

            // Compares types, not instances, e.g. pushing a second page of the top page's type is
            // skipped.
            if (navigationPage.Navigation?.NavigationStack?.LastOrDefault()?.GetType() == page.GetType())
            {
                return;
            }

            navigating = true;
            await navigationPage?.PushAsync(page);
            // Keeps the flag set a little longer, so a quick second tap right after a push is
            // ignored.
            await Task.Delay(200);
            navigating = false;
        }

        public async void GoBack()
        {
            // Sets the flag without checking it, so pushes requested during the pop are dropped.
            navigating = true;
            await navigationPage?.PopAsync();
            navigating = false;
        }
    }
}
