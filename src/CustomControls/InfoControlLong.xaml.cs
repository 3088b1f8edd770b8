/*
 * Wraps an image and a label in a stack layout, each driven by a bindable string property. Setting
 * Source loads the image from that file name. Setting LabelText copies the string into the label.
 * Both updates run from change callbacks rather than from the setters.
 */
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Sollalin.CustomControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoControlLong : StackLayout
	{
        /// <summary>
        /// Binding updates skip the setter, so the image refresh lives in the change callback.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
       BindableProperty.Create(nameof(Source), typeof(string), typeof(InfoControlLong), default(string),
       propertyChanged: (bindable, oldValue, newValue) => (bindable as InfoControlLong).UpdateImageSource());

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        void UpdateImageSource()
        {
            Img.Source = ImageSource.FromFile(Source);
        }

        public static readonly BindableProperty LabelTextProperty =
      BindableProperty.Create(nameof(LabelText), typeof(string), typeof(InfoControlLong), default(string),
      propertyChanged: (bindable, oldValue, newValue) => (bindable as InfoControlLong).UpdateText());

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        void UpdateText()
        {
            Lbl.Text = LabelText;
        }

        /// <summary>
        /// Img and Lbl exist only after this call.
        /// </summary>
        public InfoControlLong ()
		{
			InitializeComponent ();
		}
	}
}
