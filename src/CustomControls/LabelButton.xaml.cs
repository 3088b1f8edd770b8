/*
 * A tappable control that pairs an image (Img) with a text label (Lbl). Each bindable property's
 * change callback copies its value onto Img or Lbl, so Xamarin.Forms runs the callback only when a
 * value changes and never for the declared default. Clicked is a bindable EventHandler rather than
 * an event, and OnTapped plays a scale pulse before invoking it. A PropertyChanged handler
 * attached in the constructor dims the image while the control is disabled.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelButton
    {
        /// <summary>
        /// Setting a null or empty name keeps whatever image was shown before, because UpdateImage
        /// returns early instead of clearing the source.
        /// </summary>
        public static readonly BindableProperty ImageNameProperty = BindableProperty.Create(
            propertyName: "ImageName",
            returnType: typeof(string),
            declaringType: typeof(LabelButton),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.Default,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as LabelButton).UpdateImage());

        public string ImageName
        {
            get => (string)GetValue(ImageNameProperty);
            set => SetValue(ImageNameProperty, value);
        }

        /// <summary>
        /// Changing the text also checks ImageName at that moment. If LabelText is set while
        /// ImageName is still empty, the image is collapsed, and no code here makes it visible
        /// again.
        /// </summary>
        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(
            propertyName: "LabelText",
            returnType: typeof(string),
            declaringType: typeof(LabelButton),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.Default,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as LabelButton).UpdateText());

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        /// <summary>
        /// The default of 14.0 never fires the callback, so Lbl keeps its own font size until
        /// FontSize is set explicitly.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            propertyName: "FontSize",
            returnType: typeof(double),
            declaringType: typeof(LabelButton),
            defaultValue: 14.0,
            defaultBindingMode: BindingMode.Default,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as LabelButton).UpdateSizeText());

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            propertyName: "TextColor",
            returnType: typeof(Color),
            declaringType: typeof(LabelButton),
            defaultValue: General.Constants.TextButtonColor,
            defaultBindingMode: BindingMode.Default,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as LabelButton).UpdateColorText());

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>
        /// As with FontSize, the 100.0 default is not pushed to Img. The size only applies once a
        /// value is set, and the same value is used for both width and height.
        /// </summary>
        public static readonly BindableProperty ImageSizeProperty = BindableProperty.Create(
            propertyName: "ImageSize",
            returnType: typeof(double),
            declaringType: typeof(LabelButton),
            defaultValue: 100.0,
            defaultBindingMode: BindingMode.Default,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as LabelButton).UpdateSizeImage());

        public double ImageSize
        {
            get => (double)GetValue(ImageSizeProperty);
            set => SetValue(ImageSizeProperty, value);
        }

        /// <summary>
        /// This holds a single handler assigned or bound as a value, so only one listener can be
        /// attached at a time.
        /// </summary>
        public static readonly BindableProperty ClickedProperty = BindableProperty.Create(
            propertyName: "Clicked",
            returnType: typeof(EventHandler),
            declaringType: typeof(LabelButton),
            defaultBindingMode: BindingMode.OneWay);

        public EventHandler Clicked
        {
            get => (EventHandler)GetValue(ClickedProperty);
            set => SetValue(ClickedProperty, value);
        }

        public LabelButton()
        {
            InitializeComponent();

            // The handler receives every property change on the control and reacts only to
            // IsEnabled.
            this.PropertyChanged += LabelButton_PropertyChanged;
        }

        private void LabelButton_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsEnabled"))
            {
                // Only the image is dimmed; the label's look is left unchanged.
                Img.Opacity = IsEnabled ? 1.0 : 0.35;
            }
        }

        private void UpdateImage()
        {
            if (string.IsNullOrEmpty(ImageName))
                return;

            Img.Source = ImageSource.FromFile(ImageName);
        }

        private void UpdateText()
        {
            Lbl.Text = LabelText;

            if (string.IsNullOrEmpty(ImageName))
            {
                Img.IsVisible = false;
                // Zeroing both requests makes the hidden image take no layout space.
                Img.HeightRequest = 0;
                Img.WidthRequest = 0;
            }
        }

        private void UpdateSizeText()
        {
            Lbl.FontSize = FontSize;
        }

        private void UpdateColorText()
        {
            Lbl.TextColor = TextColor;
        }

        private void UpdateSizeImage()
        {
            Img.HeightRequest = ImageSize;
            Img.WidthRequest = ImageSize;
        }

        /// <summary>
        /// When no handler is set, the tap does nothing, not even the animation. Otherwise the
        /// control grows to 1.2 times its size in 120 ms and shrinks back in 120 ms, so the handler
        /// runs about 240 ms after the tap, with the tap's sender rather than this control.
        /// </summary>
        private async void OnTapped(object sender, EventArgs e)
        {
            if (Clicked != null)
            {
                await this.ScaleTo(1.2, 120, Easing.CubicInOut);
                await this.ScaleTo(1, 120, Easing.CubicInOut);
                Clicked(sender, e);
            }
        }
    }
}
