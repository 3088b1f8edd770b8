/*
 * Builds one chat message bubble as a three-column grid. A rounded frame spans all three columns
 * and holds either the message text or a three-dot typing indicator, and a small triangle in an
 * edge column marks the speaker. The bot flag on the model picks which of the two static style
 * sets applies. The constructor subscribes the update callback, builds the view and then plays a
 * pop-in animation. SetMessage later swaps the dots for text, stops their fade loops through the
 * shared animateBoxes flag and raises OnUpdateMessage, just as SetView does.
 */
using System;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Sollalin.General;
using Sollalin.Services;
using Sollalin.Resources;
using Sollalin.Models;

namespace Sollalin.CustomControls
{
    public class ChatBalloon : Grid
    {

        /// <summary>
        /// Style sets shared by every balloon and built once in the static constructor; bot
        /// messages use botConfiguration and all other messages use userConfiguration.
        /// </summary>
        static ChatBaloonConfiguration botConfiguration;
        static ChatBaloonConfiguration userConfiguration;

        /// <summary>
        /// SetMessage writes new text into this model, and the tap handler reads its text at the
        /// moment of the tap.
        /// </summary>
        private ChatMessageModel model;
        private ChatBaloonConfiguration configuration;
        /// <summary>
        /// Stack inside the frame whose single child is either the label or the typing dots;
        /// SetMessage clears and refills it.
        /// </summary>
        private StackLayout messageLayout;
        /// <summary>
        /// Keeps each dot's fade loop running; it is set true when the dots are created and false
        /// by StopBoxesAnim, which ends every loop once its current fade finishes.
        /// </summary>
        private bool animateBoxes;

        public event Action OnUpdateMessage;
        public ChatBalloon(ChatMessageModel model,
                            Action onUpdateMessage = null)
        {
            this.model = model;
            configuration = (model.isBotMessage) ? botConfiguration : userConfiguration;
            // Subscribing before SetView matters, because SetView raises the event at its end and
            // a callback added later would miss that first call.
            if (onUpdateMessage != null)
                OnUpdateMessage += onUpdateMessage;
            SetView();
            AnimateStart();
        }

        public void RunOnUpdateMessageEvent()
        {
            OnUpdateMessage?.Invoke();
        }

        void SetView()
        {
            ColumnSpacing = 0;
            RowSpacing = 0;
            HorizontalOptions = configuration.HorizontalOptions;
            Margin = configuration.Margin;
            // One auto-height row and one column per configured width; both styles give 18, star,
            // 18, so the text sits in the middle and the triangle gets an 18-unit column at either
            // edge.
            RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            foreach (GridLength g in configuration.GridLenghts)
                ColumnDefinitions.Add(new ColumnDefinition() { Width = g });

            // While the message is empty the stack keeps the style's alignment for the dots; once
            // there is text it fills the width.
            messageLayout = new StackLayout
            {
                HorizontalOptions = (string.IsNullOrEmpty(model.Message)) ? configuration.HorizontalOptions : LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(17, 8, 17, 8),
                InputTransparent = false
            };

            Image bocadilloImage = new Image()
            {
                Source = ImageSource.FromFile(configuration.ImageSourceName),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = configuration.TriangleHorizontallAlign,
                VerticalOptions = configuration.TriangleVerticalAlign,
                WidthRequest = 12,
                HeightRequest = 12
            };

            Frame frame = new Frame
            {
                CornerRadius = 22,
                BorderColor = Constants.FrameBorderColor,
                BackgroundColor = configuration.LayoutBackgroundColor,
                Padding = 5,
                HasShadow = false,
                Content = messageLayout,
                InputTransparent = false            
            };

            if(Device.RuntimePlatform == "Android")
            {
                frame.InputTransparent = true;
            }

            View finalView;
            // A null or empty message means the reply is still pending, so the typing dots stand
            // in for the label.
            if (!string.IsNullOrEmpty(model.Message))
            {
               
                finalView = CreateLabel();

            }
            else

            {
               finalView = CreateTypingLayout();
            }

            messageLayout.Children.Add(finalView);

            // The frame is added first and spans all three columns; the triangle is added
            // afterwards into its edge column, so it is drawn over the frame's edge.
            Children.Add(frame, 0, 0);
            SetColumnSpan(frame, 3);
            Children.Add(bocadilloImage, configuration.TriangleColumn, 0);
            OnUpdateMessage?.Invoke();
        }

        public System.Windows.Input.ICommand myEvent { get; set; }

        private void ChatbotButton_LongPressed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Tapping the label pulses it to 1.05 scale and back (240 ms in total), copies the text to
        /// the clipboard and shows a two-second toast.
        /// </summary>
        SelectableLabel CreateLabel()
        {
            SelectableLabel myLabel = new SelectableLabel
            {
                Text = model.Message,
                FontSize = 16,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = configuration.TextColor,
                InputTransparent = false
            };

            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += async (s, e) =>
            {
                await myLabel.ScaleTo(1.05, 120, Easing.CubicInOut);
                await myLabel.ScaleTo(1, 120, Easing.CubicInOut);
                // Text set later through SetMessage is what gets copied, because the message is
                // read at tap time; the toast appears even when nothing was copied.
                if (!string.IsNullOrEmpty(model.Message))
                {
                    await Clipboard.SetTextAsync(model.Message);
                }
                ToastConfig toastConfig = new ToastConfig(AppResources.ToastText);
                toastConfig.SetDuration(2000);
                UserDialogs.Instance.Toast(toastConfig);
            };
            myLabel.GestureRecognizers.Add(tapGesture);
            return myLabel;
        }

        View CreateTypingLayout()
        {
            var typingLayout = new StackLayout
            {
                HorizontalOptions = configuration.HorizontalOptions,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Padding = 10
            };
            int maxBoxes = 3;
            BoxView[] boxes = new BoxView[maxBoxes];
            Color tintColor = Constants.DarkChatBaloon;
            for (int i = 0; i < maxBoxes; i++)
            {
                // Starting opacities are i / 3, giving 0, 0.33 and 0.67, which staggers when each
                // dot first reaches zero.
                float factor = (float)i / (float)maxBoxes;
                BoxView boxView = new BoxView()
                {
                    WidthRequest = 5,
                    HeightRequest = 5,
                    BackgroundColor = tintColor,
                    Opacity = factor
                };
                typingLayout.Children.Add(boxView);
                boxes[i] = boxView;
            }
            AnimateTypingSquares(boxes);
            return typingLayout;
        }

        /// <summary>
        /// Loops are started without awaiting, so all three dots fade at the same time from
        /// different starting opacities.
        /// </summary>
        void AnimateTypingSquares(BoxView[] boxes)
        {
            animateBoxes = true;
            uint timeFade = 500;
            for (int i = 0; i < boxes.Length; i++)
            {
                AnimateTypingSquare(boxes[i], timeFade);
            }
        }

        /// <summary>
        /// Fades the dot to zero over a time scaled by its current opacity, then snaps it back to
        /// full and repeats. For example, the third dot starts at 0.67, so its first fade takes
        /// Convert.ToUInt16(500 * 0.67) = 333 ms, while the first dot starts at 0 and fades in 0
        /// ms. After that first pass every fade takes 500 ms. The loop ends when animateBoxes turns
        /// false or after 10000 passes, about 83 minutes.
        /// </summary>
        async void AnimateTypingSquare(BoxView box, uint timeFade)
        {
            int infinitado = 0;
            while (animateBoxes && infinitado < 10000)
            {
                uint effectiveTimeStep = System.Convert.ToUInt16(timeFade * box.Opacity);
                await box.FadeTo(0, effectiveTimeStep);
                box.Opacity = 1;
                infinitado += 1;
            }
        }

        /// <summary>
        /// For a bot message this returns a cached image from the bot picture URL, or the app icon
        /// when no URL is set. With no signed-in user or no avatar it returns a plain profile
        /// image. Otherwise it returns the cached avatar, 25 high, under a border image in a
        /// one-cell grid.
        /// </summary>
        View SetImage()
        {
            if (model.isBotMessage)
            {
                return new FFImageLoading.Forms.CachedImage()
                {
                    Source = (!string.IsNullOrEmpty(DataService.ProfilePictureBot)) ? ImageSource.FromUri(new Uri(DataService.ProfilePictureBot)) : ImageSource.FromFile("icon.png"),
                    LoadingPlaceholder = ImageSource.FromFile("profileloading.png"),
                    ErrorPlaceholder = ImageSource.FromFile("icon.png"),
                    RetryCount = 5,
                    CacheType = FFImageLoading.Cache.CacheType.All,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
            }
            else if (DataService.Current.User == null)
            {
                return new Image()
                {
                    Source = ImageSource.FromFile("profile.png"),
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
            }
            else if (string.IsNullOrEmpty(DataService.Current.User.avatar))
            {
                return new Image()
                {
                    Source = ImageSource.FromFile("profile.png"),
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
            }
            else
            {
                var avatarImage = new FFImageLoading.Forms.CachedImage()
                {
                    Source = DataService.Current.User.AvatarImage,
                    LoadingPlaceholder = ImageSource.FromFile("profileloading.png"),
                    ErrorPlaceholder = ImageSource.FromFile("profile.png"),
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    RetryCount = 5,
                    CacheType = FFImageLoading.Cache.CacheType.All,
                    HeightRequest = 25
                };
                var borderImage = new Image()
                {
                    Source = ImageSource.FromFile("borde2.png"),
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                var avatarGrid = new Grid();
                avatarGrid.Children.Add(avatarImage);
                avatarGrid.Children.Add(borderImage);
                return avatarGrid;
            }
        }

        /// <summary>
        /// Starts at 0.1 scale, grows to 1.1 over 400 ms, then settles to 1 over 100 ms; the
        /// constructor does not wait for it.
        /// </summary>
        async void AnimateStart()
        {
            Scale = 0.1;
            await this.ScaleTo(1.1, 400, Easing.CubicOut);
            await this.ScaleTo(1, 100, Easing.CubicIn);
        }

        /// <summary>
        /// The dot loops are stopped before the null check, so they end even when the content is
        /// not replaced; from then on the text fills the width, and the event fires only after the
        /// new label is in place.
        /// </summary>
        public void SetMessage(string message)
        {
            StopBoxesAnim();
            if (model == null || messageLayout == null)
                return;
            messageLayout.Children.Clear();
            messageLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            model.Message = message;
            messageLayout.Children.Add(CreateLabel());
            OnUpdateMessage?.Invoke();
        }

        public void StopBoxesAnim()
        {
            animateBoxes = false;
        }

        static ChatBalloon()
        {

            // The bot and user styles share margin, fill and column widths; they differ in colors,
            // triangle image, and the triangle's column (0 for bot, 2 for user) and alignment
            // (top-start versus bottom-end).
            botConfiguration = new ChatBaloonConfiguration
            {
                Margin = new Thickness(0, 6, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                GridLenghts = new[] { (GridLength)18, GridLength.Star, (GridLength)18 },
                TextColor = Constants.BlackTextColor,
                LayoutBackgroundColor = Color.White,
                ImageSourceName = "triangulo3.png",
                LayoutRow = 3,
                TriangleRow = 0,
                TriangleColumn = 0,
                TriangleVerticalAlign = LayoutOptions.Start,
                TriangleHorizontallAlign = LayoutOptions.Start,
                FrameBorderColor = Constants.FrameBorderColor
            };

            userConfiguration = new ChatBaloonConfiguration
            {
                Margin = new Thickness(0, 6, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                GridLenghts = new[] { (GridLength)18, GridLength.Star, (GridLength)18 },
                TextColor = Color.White,
                LayoutBackgroundColor = Constants.BackgroundButtonColor,
                ImageSourceName = "triangulo4.png",
                LayoutRow = 3,
                TriangleRow = 0,
                TriangleColumn = 2,
                TriangleVerticalAlign = LayoutOptions.End,
                TriangleHorizontallAlign = LayoutOptions.End,
                FrameBorderColor = Constants.DarkChatBaloon
            };


        }
    }
}
