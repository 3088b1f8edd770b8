/*
 * A Frame-based control that shows an image above a label and acts as a tappable button. Each
 * bindable property's change callback copies its value onto the Img or Lbl child, so setting a
 * property pushes it straight into the visual tree. Tapping plays a short pulse animation and then
 * invokes Clicked, which is a bindable delegate rather than an event. Turning IsEnabled off dims
 * the image.
 */
using System;
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.CustomControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LabelButtonVertical : Frame
	{
		public static readonly BindableProperty ImageNameProperty = BindableProperty.Create(
			"ImageName",
			typeof(string),
			typeof(LabelButtonVertical),
			null,
			BindingMode.Default,
			null, (bindable, oldValue, newValue) =>
			{
				(bindable as LabelButtonVertical).UpdateImage();
			}
		);

		public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(
			"LabelText",
			typeof(string),
			typeof(LabelButtonVertical),
			null,
			BindingMode.Default,
			null, (bindable, oldValue, newValue) =>
			{
				(bindable as LabelButtonVertical).UpdateText();
			}
		);

        /// <summary>
        /// Xamarin.Forms runs change callbacks only when a value changes, so this default of 14 and
        /// the defaults of the other properties are not pushed to Lbl or Img by this code.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            "FontSize",
            typeof(double),
            typeof(LabelButtonVertical),
            14.0,
            BindingMode.Default,
            null, (bindable, oldValue, newValue) =>
            {
                (bindable as LabelButtonVertical).UpdateSizeText();
            }
        );

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            "TextColor",
            typeof(Color),
            typeof(LabelButtonVertical),
            General.Constants.TextButtonColor,
            BindingMode.Default,
            null, (bindable, oldValue, newValue) =>
            {
                (bindable as LabelButtonVertical).UpdateColorText();
            }
        );

        public static readonly BindableProperty ImageSizeProperty = BindableProperty.Create(
            "ImageSize",
            typeof(double),
            typeof(LabelButtonVertical),
            100.0,
            BindingMode.Default,
            null, (bindable, oldValue, newValue) =>
            {
                (bindable as LabelButtonVertical).UpdateSizeImage();
            }
        );

		public string ImageName
        {
            get { return (string)GetValue(ImageNameProperty); }
            set { SetValue(ImageNameProperty, value); }
        }

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double ImageSize
        {
            get { return (double)GetValue(ImageSizeProperty); }
            set { SetValue(ImageSizeProperty, value); }
        }

        public LabelButtonVertical()
        {
            InitializeComponent();

            PropertyChanged += LabelButtonVertical_PropertyChanged;
        }

        /// <summary>
        /// IsEnabled is inherited and has no callback here, so the control listens to its own
        /// PropertyChanged instead. A disabled control shows its image at 35% opacity, while the
        /// label stays unchanged.
        /// </summary>
        void LabelButtonVertical_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsEnabled"))
            {
                Img.Opacity = IsEnabled ? 1.0 : 0.35;
            }
        }

        void UpdateImage()
        {
            // A null or empty name returns early, so the previous image stays in place rather than
            // being cleared.
            if (String.IsNullOrEmpty(ImageName))
            {
                return;
            }

            Img.Source = ImageSource.FromFile(ImageName);
        }

        void UpdateText()
        {
            Lbl.Text = LabelText;
        }

        void UpdateSizeText()
        {
            Lbl.FontSize = FontSize;
        }

        void UpdateColorText()
        {
            Lbl.TextColor = TextColor;
        }

        /// <summary>
        /// The same value is used for both sides to keep the image square, so an ImageSize of 64
        /// requests 64 by 64.
        /// </summary>
        void UpdateSizeImage()
        {
            Img.HeightRequest = ImageSize;
            Img.WidthRequest = ImageSize;
        }

        public EventHandler Clicked
        {
            get { return (EventHandler)GetValue(ClickedProperty); }
            set { SetValue(ClickedProperty, value); }
        }

        /// <summary>
        /// Because Clicked is a bindable property, a handler can be supplied through binding. When
        /// it is null, tapping does nothing, and no animation plays.
        /// </summary>
        public static readonly BindableProperty ClickedProperty =
            BindableProperty.Create(nameof(Clicked),
                                    typeof(EventHandler),
                                    typeof(LabelButtonVertical),
                                    null,
                                    BindingMode.OneWay);

        async void OnTapped(object sender, EventArgs e)
        {
            if (Clicked != null)
            {
                // The control scales to 120% over 120 ms and back over another 120 ms, so the
                // handler runs about 240 ms after the tap.
                await this.ScaleTo(1.2, 120, Easing.CubicInOut);
                await this.ScaleTo(1, 120, Easing.CubicInOut);

                // The gesture's sender is forwarded unchanged, so it need not be this control.
                Clicked(sender, e);
            }
        }
    }
}
