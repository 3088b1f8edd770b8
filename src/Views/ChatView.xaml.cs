/*
 * Runs the chatbot page by binding a ChatViewModel and forwarding the user's typed text to it. On
 * each appearance the page starts the chat with initialMdg, and on each disappearance it resets
 * messages and cancels the pending bot message. The custom back action sends an exit message,
 * clears the virtual agent cache and assigns a new chat id before popping the page.
 */
using System;
using Sollalin.General;
using Sollalin.Resources;
using Sollalin.Services;
using Sollalin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.Views
{
    /// <summary>
    /// View for the ChatBot interface
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatView : CustomControls.CustomPage
    {
        int NavigationStackCount;
        private ChatViewModel _vm = new ChatViewModel();

        public string initialMdg = "";

        /// <summary>
        /// Initializes the chat view
        /// </summary>
        public ChatView()
        {
            InitializeComponent();
            BindingContext = _vm;

            // The view model gets the scroll view and balloon layout here, in the constructor,
            // which runs before OnAppearing calls InitializeChat.
            _vm.SetVariables(Scroll, ChatBallonsLayout);
            MessageEditor.Focused += editorFosused;
            MessageEditor.Unfocused += editorUnFosused;

            CustomBackButtonAction = async () =>
            {
                Console.WriteLine("Navigating back");
                _vm.SendMessage(AppResources.ChatbotExitMessage);
                Singleton<CacheService>.Current.ClearVirtualAgentCache();
                // The new Guid gives the next session a chat id different from this one.
                Singleton<DataService>.Current.chatId = Guid.NewGuid();
                await Navigation.PopAsync(true);
            };
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so on UWP the back button does not leave
            // the page. On other platforms, returning false lets the default back navigation run.
            if (Device.RuntimePlatform.Equals("UWP"))
                return true;

            base.OnBackButtonPressed();
            return false;
        }

        void editorFosused(object sender, EventArgs e)
        {
        }

        void editorUnFosused(object sender, EventArgs e)
        {
        }

        void Send_Click(object sender, EventArgs e)
        {
            // Input that is null, empty or only whitespace, such as "   ", is ignored and left in
            // the editor.
            if (MessageEditor.Text == null || MessageEditor.Text.Trim() == String.Empty)
                return;

            _vm.SendMessage(MessageEditor.Text);
            MessageEditor.Text = String.Empty;
        }

        /// <summary>
        /// Initializes chatbot
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // initialMdg is read on every appearance, so a value set while the page is showing
            // only takes effect the next time it appears.
            _vm.InitializeChat(initialMdg);
            NavigationStackCount = Navigation.NavigationStack.Count;
        }

        /// <summary>
        /// On disappear, reset variables
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _vm.ResetMessages();
            _vm.CancelMessageToBot();
        }
    }
}
