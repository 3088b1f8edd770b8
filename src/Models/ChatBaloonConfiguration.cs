/*
 * Property bag describing how one chat balloon is drawn: its margin and alignment, column widths,
 * colours, an image resource name, and the grid rows and columns for the image, the message layout
 * and the triangle pointer.
 */
using static Xamarin.Forms.GridLength;
using Xamarin.Forms;

namespace Sollalin.Models
{
    public class ChatBaloonConfiguration
    {
        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; }
        public GridLength[] GridLenghts { get; set; }
        public Color TextColor { get; set; }
        public Color LayoutBackgroundColor { get; set; }
        public Color FrameBorderColor { get; set; }
        public string ImageSourceName { get; set; }
        /// <summary>
        /// Row indices inside the balloon grid for the image, the message layout and the triangle.
        /// </summary>
        public int ImageRow { get; set; }
        public int LayoutRow { get; set; }
        public int TriangleRow { get; set; }
        public int TriangleColumn { get; set; }
        public LayoutOptions TriangleVerticalAlign { get; set; }
        public LayoutOptions TriangleHorizontallAlign { get; set; }
    }
}
