using Sollalin.General;
using Sollalin.Services;
using Xamarin.Forms;

namespace Sollalin.CustomControls
{
    /// <summary>
    /// The signed-in user's full name and e-mail, read when the control is built; both empty when
    /// nobody is signed in.
    /// </summary>
    public class ProfileInfo : ContentView
    {
        public ProfileInfo() : this(16)
        {
        }

        protected ProfileInfo(double nameFontSize)
        {
            var user = Singleton<DataService>.Current.User;
            Content = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label { Text = user?.FullName ?? string.Empty, FontSize = nameFontSize, TextColor = Constants.MainPageTitleColor, FontFamily = Constants.BoldFont },
                    new Label { Text = user?.email ?? string.Empty, FontSize = 12, TextColor = Constants.LightBlackTextColor, FontFamily = Constants.RegularFont }
                }
            };
        }
    }
}
