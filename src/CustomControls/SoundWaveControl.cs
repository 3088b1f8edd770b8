using Xamarin.Forms;

namespace Sollalin.CustomControls
{
    /// <summary>
    /// A row of bars that stand for the voice's loudness: each bar's height is its share of the
    /// full height times the multiplier (0 flat, 1 full).
    /// </summary>
    public class SoundWaveControl : ContentView
    {
        static readonly double[] waveShares = { 0.3, 0.6, 1.0, 0.6, 0.3 };
        readonly double fullHeight = 80;
        readonly BoxView[] waves = new BoxView[waveShares.Length];

        public SoundWaveControl()
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 6
            };
            for (int i = 0; i < waves.Length; i++)
            {
                waves[i] = new BoxView { Color = General.Constants.DarkBlueColor, WidthRequest = 8, CornerRadius = 4, VerticalOptions = LayoutOptions.Center };
                layout.Children.Add(waves[i]);
            }
            Content = layout;
            SetMultiplier(0f);
        }

        /// <summary>
        /// Grows the waves from flat to the given multiplier.
        /// </summary>
        public void StartAnimationWaves(float multiplier)
        {
            this.Animate("waves", value => SetMultiplier((float)value), 0, multiplier, length: 250);
        }

        public void SetMultiplier(float multiplier)
        {
            for (int i = 0; i < waves.Length; i++)
                waves[i].HeightRequest = 2 + fullHeight * waveShares[i] * multiplier;
        }
    }
}
