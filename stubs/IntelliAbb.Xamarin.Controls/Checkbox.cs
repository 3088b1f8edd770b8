// Stand-in for IntelliAbb.Xamarin.Controls' Checkbox control.
// Here it is a ContentView with the properties the app sets; a tap toggles IsChecked, and every change
// of IsChecked (from a tap or from code) raises IsCheckedChanged. The platform draws it from IsChecked.
// (Inside this namespace "Xamarin" means IntelliAbb.Xamarin, hence global::Xamarin.Forms.)
using System;
using Forms = global::Xamarin.Forms;

namespace IntelliAbb.Xamarin.Controls
{
    public enum Shape
    {
        Circle,
        Rectangle
    }

    public class Checkbox : Forms.ContentView
    {
        public static readonly Forms.BindableProperty IsCheckedProperty =
            Forms.BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(Checkbox), false,
                Forms.BindingMode.TwoWay,
                propertyChanged: (b, oldValue, newValue) =>
                    ((Checkbox)b).IsCheckedChanged?.Invoke(b, new Forms.TappedEventArgs(newValue)));

        public static readonly Forms.BindableProperty OutlineColorProperty =
            Forms.BindableProperty.Create(nameof(OutlineColor), typeof(Forms.Color), typeof(Checkbox), Forms.Color.Default);

        public static readonly Forms.BindableProperty CheckColorProperty =
            Forms.BindableProperty.Create(nameof(CheckColor), typeof(Forms.Color), typeof(Checkbox), Forms.Color.Default);

        public static readonly Forms.BindableProperty FillColorProperty =
            Forms.BindableProperty.Create(nameof(FillColor), typeof(Forms.Color), typeof(Checkbox), Forms.Color.Default);

        public static readonly Forms.BindableProperty ShapeProperty =
            Forms.BindableProperty.Create(nameof(Shape), typeof(Shape), typeof(Checkbox), Shape.Rectangle);

        public event EventHandler<Forms.TappedEventArgs> IsCheckedChanged;

        public Checkbox()
        {
            var tap = new Forms.TapGestureRecognizer();
            tap.Tapped += (s, e) => IsChecked = !IsChecked;
            GestureRecognizers.Add(tap);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public Forms.Color OutlineColor
        {
            get => (Forms.Color)GetValue(OutlineColorProperty);
            set => SetValue(OutlineColorProperty, value);
        }

        public Forms.Color CheckColor
        {
            get => (Forms.Color)GetValue(CheckColorProperty);
            set => SetValue(CheckColorProperty, value);
        }

        public Forms.Color FillColor
        {
            get => (Forms.Color)GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }

        public Shape Shape
        {
            get => (Shape)GetValue(ShapeProperty);
            set => SetValue(ShapeProperty, value);
        }
    }
}
