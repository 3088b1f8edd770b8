using Sollalin.Services;
using Sollalin.Views;
using Xamarin.Forms;

namespace Sollalin.ViewModels
{
    /// <summary>
    /// Opens the virtual agent's chat or voice conversation.
    /// </summary>
    public class VirtualAgentViewModel : ViewModel
    {
        public Page page { get; set; }

        /// <summary>
        /// The chat sends the message to the agent as soon as it appears; an empty one gets the
        /// agent's welcome.
        /// </summary>
        public void GoToChat(string message)
        {
            ChatView chatView = new ChatView();
            chatView.initialMdg = message;
            Singleton<NavigationService>.Current.NativateToView(chatView);
        }

        public void GoToVoiceView()
        {
            Singleton<NavigationService>.Current.NativateToView(new VoiceView());
        }
    }
}
