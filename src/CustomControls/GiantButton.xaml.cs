/*
 * A framed control shows an image above two labels and keeps them in step with its bindable
 * properties: each property's change callback copies the new value into the child elements Img,
 * Lbl and Lb2 that InitializeComponent creates. A tap plays a short grow-and-shrink animation and
 * then calls the Clicked delegate, and disabling the control dims its image. Change callbacks run
 * only when a value changes, so a property left at its default (14.0 font, white text, 100 image
 * size) is never pushed to the children by these callbacks.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiantButton : Frame
    {
        public GiantButton()
        {
            InitializeComponent();
            // IsEnabled is inherited and has no change callback here, so the control listens to
            // its own PropertyChanged to react to it.
            PropertyChanged += GiantButton_PropertyChanged;
        }

        #region PROPERTY
        public static readonly BindableProperty ImageNameProperty = BindableProperty.Create("ImageName", typeof(string), typeof(GiantButton), null, BindingMode.Default, null, (bindable, oldValue, newValue) => ((GiantButton)bindable).UpdateImage());

        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create("LabelText", typeof(string), typeof(GiantButton), null, BindingMode.Default, null, (bindable, oldValue, newValue) => ((GiantButton)bindable).UpdateText());

        /// <summary>
        /// Both label properties share UpdateText, so changing either one rewrites both labels from
        /// their current values.
        /// </summary>
        public static readonly BindableProperty LabelText2Property = BindableProperty.Create("LabelText2", typeof(string), typeof(GiantButton), null, BindingMode.Default, null, (bindable, oldValue, newValue) => ((GiantButton)bindable).UpdateText());

        /// <summary>
        /// FontSize and TextColor are applied only to Lbl, so Lb2 keeps whatever size and colour it
        /// already has.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(GiantButton), 14.0, BindingMode.Default, null, (bindable, oldValue, newValue) => ((GiantButton)bindable).UpdateSizeText());

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(GiantButton), Color.White, BindingMode.Default, null, (bindable, oldValue, newValue) => ((GiantButton)bindable).UpdateColorText());

        public static readonly BindableProperty ImageSizeProperty = BindableProperty.Create("ImageSize", typeof(double), typeof(GiantButton), 100.0, BindingMode.Default, null, (bindable, oldValue, newValue) => ((GiantButton)bindable).UpdateSizeImage());

        /// <summary>
        /// Clicked is stored as a bindable delegate value, not a C# event, so only one handler is
        /// held at a time and it can be set through a binding.
        /// </summary>
        public static readonly BindableProperty ClickedProperty = BindableProperty.Create("Clicked", typeof(EventHandler), typeof(GiantButton), default(EventHandler), BindingMode.TwoWay);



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

        public string LabelText2
        {
            get { return (string)GetValue(LabelText2Property); }
            set { SetValue(LabelText2Property, value); }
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

        public EventHandler Clicked
        {
            get { return (EventHandler)GetValue(ClickedProperty); }
            set { SetValue(ClickedProperty, value); }
        }

        #endregion

        #region EVENTS
        void GiantButton_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsEnabled"))
            {
                // A disabled control shows its image at 35% opacity while the labels stay
                // unchanged.
                Img.Opacity = IsEnabled ? 1.0 : 0.35;
            }
        }
        #endregion

        #region METHODS
        void UpdateImage()
        {
            // A null or empty name returns early and leaves the previous image in place instead of
            // clearing it.
            if (string.IsNullOrEmpty(ImageName))
            {
                return;
            }
            Img.Source = ImageSource.FromFile(ImageName);
        }

        void UpdateText()
        {
            Lbl.Text = LabelText;
            Lb2.Text = LabelText2;
        }

        void UpdateSizeText()
        {
            Lbl.FontSize = FontSize;
        }

        void UpdateColorText()
        {
            Lbl.TextColor = TextColor;
        }

        void UpdateSizeImage()
        {
            // One value sets both dimensions, so ImageSize 100 requests a 100 by 100 image.
            Img.HeightRequest = ImageSize;
            Img.WidthRequest = ImageSize;
        }

        async void OnTapped(object sender, EventArgs e)
        {
            // With no Clicked delegate set, a tap does nothing, not even the animation.
            if (Clicked != null)
            {
                // Scaling to 1.2 over 120 ms and back over another 120 ms means the handler runs
                // about 240 ms after the tap.
                await this.ScaleTo(1.2, 120, Easing.CubicInOut);
                await this.ScaleTo(1.0, 120, Easing.CubicInOut);
                // The sender and arguments received by OnTapped are forwarded unchanged.
                Clicked(sender, e);
            }
        }
        #endregion

        
    }
}
