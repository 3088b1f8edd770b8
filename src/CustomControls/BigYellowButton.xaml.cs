/*
 * A Frame-based button that shows an image above or beside a label and is configured entirely
 * through bindable properties. Each property's change callback copies the new value onto the inner
 * Img or Lbl element, so values set in XAML or through bindings reach the visuals at once.
 * Disabling the control dims its image through a PropertyChanged subscription. A tap plays a short
 * grow-and-shrink animation and then invokes the Clicked handler, if one is set.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using Sollalin.General;

namespace Sollalin.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BigYellowButton : Frame
    {
        public BigYellowButton()
        {
            InitializeComponent();
            // IsEnabled is inherited and has no callback of its own here, so the control listens
            // to its own PropertyChanged to react when it changes.
            PropertyChanged += BigYellowButton_PropertyChanged;
        }

        void BigYellowButton_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsEnabled is handled: enabled gives the image full opacity 1, disabled dims it
            // to 0.35, and the label is left as it is.
            if (e.PropertyName.Equals(nameof(IsEnabled)))
                Img.Opacity = IsEnabled ? 1 : 0.35;
        }

        public static readonly BindableProperty ImageNameProperty =
        BindableProperty.Create(
            propertyName: "ImageName",
            returnType: typeof(string),
            declaringType: typeof(BigYellowButton),
            defaultValue: default(string),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                // The callback forwards to UpdateImage; the cast assumes the owner is a
                // BigYellowButton.
                var updateButton = bindable as BigYellowButton;
                updateButton.UpdateImage();
            });

        public string ImageName
        {
            get { return (string)GetValue(ImageNameProperty); }
            set { SetValue(ImageNameProperty, value); }
        }

        public static readonly BindableProperty LabelTextProperty =
        BindableProperty.Create(
            propertyName: "LabelText",
            returnType: typeof(string),
            declaringType: typeof(BigYellowButton),
            defaultValue: default(string),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var updateButton = bindable as BigYellowButton;
                updateButton.UpdateText();
            });

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        /// <summary>
        /// Default 14.0; a change callback runs only when the value changes, so Lbl keeps its own
        /// markup size until FontSize is actually set.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
        BindableProperty.Create(
            propertyName: "FontSize",
            returnType: typeof(double),
            declaringType: typeof(BigYellowButton),
            defaultValue: 14.0,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var updateButton = bindable as BigYellowButton;
                updateButton.UpdateSizeText();
            });

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// The default color comes from Constants.TextButtonColor and reaches Lbl through
        /// UpdateColorText once the property is changed.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(
            propertyName: "TextColor",
            returnType: typeof(Color),
            declaringType: typeof(BigYellowButton),
            defaultValue: Constants.TextButtonColor,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var updateButton = bindable as BigYellowButton;
                updateButton.UpdateColorText();
            });

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// One value drives both dimensions, so the image stays square.
        /// </summary>
        public static readonly BindableProperty ImageSizeProperty =
        BindableProperty.Create(
            propertyName: "ImageSize",
            returnType: typeof(double),
            declaringType: typeof(BigYellowButton),
            defaultValue: 100.0,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var updateButton = bindable as BigYellowButton;
                updateButton.UpdateSizeImage();
            });

        public double ImageSize
        {
            get { return (double)GetValue(ImageSizeProperty); }
            set { SetValue(ImageSizeProperty, value); }
        }

        void UpdateImage()
        {
            // A null or empty name is ignored, so the previously shown image stays rather than
            // being cleared.
            if (string.IsNullOrEmpty(ImageName))
                return;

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
            Lbl.TextColor = TextColor; ;
        }

        void UpdateSizeImage()
        {
            // Height and width get the same value, so ImageSize 60 requests a 60x60 image.
            Img.HeightRequest = ImageSize;
            Img.WidthRequest = ImageSize;
        }

        /// <summary>
        /// The handler is stored as a bindable delegate rather than a C# event, so it can be
        /// assigned from XAML or through a binding.
        /// </summary>
        public static readonly BindableProperty ClickedProperty =
        BindableProperty.Create(
            propertyName: "Clicked",
            returnType: typeof(EventHandler),
            declaringType: typeof(BigYellowButton),
            defaultValueCreator: null,
            defaultBindingMode: BindingMode.TwoWay);

        public EventHandler Clicked
        {
            get { return (EventHandler)GetValue(ClickedProperty); }
            set { SetValue(ClickedProperty, value); }
        }

        async void OnTapped(Object sender, EventArgs e)
        {
            // With no handler assigned, a tap does nothing, not even the animation.
            if (Clicked != null)
            {
                // Each step takes 120 ms: the control grows to 1.2 and returns to 1, about 240 ms
                // in total, and the handler runs only after both awaits finish.
                await this.ScaleTo(1.2, 120, Easing.CubicInOut);
                await this.ScaleTo(1, 120, Easing.CubicInOut);
                // The tap's own sender and event args are passed through unchanged.
                Clicked.Invoke(sender, e);
            }
        }
    }
}
