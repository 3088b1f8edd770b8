using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sollalin.Converters
{
    /// <summary>
    /// Shows a text in capitals; anything that is not a string passes unchanged.
    /// </summary>
    public class StringToUpperConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string)?.ToUpper(culture) ?? value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
