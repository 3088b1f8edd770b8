using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sollalin.Converters
{
    /// <summary>
    /// An image address becomes an image from that address; an empty one, the bundled profile
    /// image.
    /// </summary>
    public class DefaltOrUrlImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var url = value as string;
            if (string.IsNullOrEmpty(url))
                return ImageSource.FromFile("profile.png");
            return ImageSource.FromUri(new Uri(url));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
