/*
 * Navigation page with a dark blue bar and black bar text. While IgnoreLayoutChange is true it
 * skips the base size allocation, so size changes do not lay the page out again.
 */
using Xamarin.Forms;

namespace Sollalin.CustomControls
{
    public class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage(Page root)
            : base(root)
        {
            BarBackgroundColor = Color.DarkBlue;
            BarTextColor = Color.Black;
        }

        public bool IgnoreLayoutChange { get; set; }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (!IgnoreLayoutChange)
            {
                base.OnSizeAllocated(width, height);
            }
        }
    }
}
