/*
 * Supplies the app's shared look: a fixed color palette, font names and the title string, all as
 * static read-only properties for Xamarin.Forms views. Each property is expression-bodied, so
 * every read builds a new Color or string rather than returning a cached one. The font properties
 * pick a name format by runtime platform. ScreenSize is a separate mutable width and height pair.
 */
using Xamarin.Forms;

namespace Sollalin.General
{
    public static class Constants
    {
        public static string AppTitle => "Sollalin";

        public static Color BackgroundColor => Color.FromHex("#F7F8F8");

        /// <summary>
        /// Reads LightColor each time, so changing LightColor also changes the navigation color.
        /// </summary>
        public static Color NavigationColor => Constants.LightColor;

        public static Color LightColor => Color.FromHex("#FFFFFF");

        public static Color LightTextColor => Color.FromHex("#FFFFFF");

        public static Color BorderButtonColor => Color.FromHex("#000000");

        public static Color LightBlueColor => Color.FromHex("#308fc9");

     
        public static Color DarkBlueColor => Color.FromHex("#143f70");

        public static Color MainPageTitleColor => Color.FromHex("#495961");

        public static Color YellowColor => Color.FromHex("#ffcc00");

        public static Color DarkGrayColor => Color.DarkGray;

        public static Color DarkFontColor => Color.FromHex("#707070");

        public static Color LightChatBaloon => Color.FromHex("#dde4f7");

        public static Color DarkChatBaloon => Color.FromHex("#143f70");

        public static Color BlackColor => Color.FromHex("#000000");

        public static Color BorderColor => Color.FromHex("#83929B");

        public static Color LightBlackTextColor => Color.FromHex("#888888");

        public static Color BlackTextColor => Color.FromHex("#333333");

        public static Color BackgroundButtonColor => Color.FromHex("#003366");

        public static Color TextButtonColor => Color.FromHex("#FBFBFB");

        public static Color AlmostWhite => Color.FromHex("F7F8F8");

        public static Color FrameBorderColor => Color.FromHex("#E4E4E4");

        public static Color OtroTonoDeNegroMas => Color.FromHex("#192D38");

        public static Color CheckboxColor => Color.FromHex("#00B0DB");

        /// <summary>
        /// This FromRgb overload takes integer channels in the 0–255 range, unlike the hex strings
        /// used above.
        /// </summary>
        public static Color Celestito => Color.FromRgb(198, 209, 219);


        /// <summary>
        /// On Android the name has the form "file.ttf#Family", which points at a bundled font file.
        /// Other platforms get only the family name. The platform check runs on every read.
        /// </summary>
        public static string BoldFont => Device.RuntimePlatform == Device.Android ? "Barlow-SemiBold.ttf#Barlow-SemiBold" : "Barlow-SemiBold";

        public static string RegularFont => Device.RuntimePlatform == Device.Android ? "Barlow-Regular.ttf#Barlow-Regular" : "Barlow-Regular";

        public static string SourceSansPro =>Device.RuntimePlatform == Device.Android ? "SourceSansPro.ttf#SourceSansPro": "SourceSansPro";
    }

    public class ScreenSize
    {
        /// <summary>
        /// Width and Height are 0 until a caller sets them.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }

        public ScreenSize()
        {
        }
    }
}
