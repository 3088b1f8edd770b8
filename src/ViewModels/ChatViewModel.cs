/*
 * Runs a chat with a virtual agent. Each message the user sends appears at once as a balloon in
 * the page's message layout. An empty bot balloon is then added and filled in when the agent's
 * reply arrives. Every non-empty message is stored in the cache service, and on opening, cached
 * messages from the last five minutes are shown again instead of starting a new exchange.
 * SetVariables must supply the page's scroll view and layout before the other methods run. One
 * cancellation token source, shared by the send path, lets CancelMessageToBot drop a pending
 * reply.
 */
using Microsoft.AppCenter.Crashes;
using Sollalin.CustomControls;
using Sollalin.General;
using Sollalin.Models;
using Sollalin.Resources;
using Sollalin.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Sollalin.ViewModels
{
    public class ChatViewModel : ViewModel
    {
        /// <summary>
        /// Holds the models in the same order as the balloons in the layout; CancelMessageToBot
        /// depends on the last entry matching the last layout child.
        /// </summary>
        public List<ChatMessageModel> Messages { get; set; } = new List<ChatMessageModel>();
        private ScrollView scroll;
        private StackLayout messagesLayout;
        /// <summary>
        /// Recreated on each send and each InitializeChat; once it is cancelled, a pending
        /// SendMessageToBot sees IsCancellationRequested at its next check and stops.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// The user's text is shown first as a non-bot message, and a new token source is made so
        /// that an earlier cancellation does not suppress this reply.
        /// </summary>
        public void SendMessage(string message)
        {
            AddMessage(message, false);
            cancellationTokenSource = new CancellationTokenSource();
            SendMessageToBot(message);
        }
        /// <summary>
        /// Must be called before InitializeChat or SendMessage, since those paths use both controls
        /// without a null check.
        /// </summary>
        public void SetVariables(ScrollView scroll, StackLayout messagesLayout)
        {
            this.scroll = scroll;
            this.messagesLayout = messagesLayout;
        }
        public void GoBack()
        {
            Singleton<NavigationService>.Current.GoBack();
        }
        public void InitializeChat(string initMsg)
        {
            /* Reinitializes cancellationTokenSource for when the user comes back to this chat 
             * from another page in the stack */
            cancellationTokenSource = new CancellationTokenSource();

            // Only recent messages are kept: one stored 4 minutes ago is shown again, one stored 6
            // minutes ago is dropped.
            List<ChatMessageModel> messages = Singleton<CacheService>.Current.GetChatbotMessages().Where(x => (DateTime.Now - x.Time).TotalMinutes <= 5).ToList();
            // A non-blank initial message always starts a new bot request, even when recent
            // history exists; with no history and a null initMsg, SendMessageToBot returns at once
            // and nothing is shown.
            if (messages.Count == 0 || !string.IsNullOrWhiteSpace(initMsg))
            {
                SendMessageToBot(initMsg);
            }
            else
            {
                // Scroll target placeholder; messages is non-empty in this branch, so the loop
                // always replaces it with the last replayed balloon.
                ChatBalloon lastChatballon = new ChatBalloon(new ChatMessageModel() { Message = "", isBotMessage = false, Time = DateTime.Now, chatId = Singleton<DataService>.Current.chatId });

                foreach (ChatMessageModel chatMessage in messages)
                {
                    ChatBalloon chatBalloon = new ChatBalloon(chatMessage);
                    addChatBalloonChildren(chatBalloon);
                    lastChatballon = chatBalloon;
                }

                // The newest cached message's chat id becomes the current one, so new messages
                // continue that conversation.
                Messages = messages;
                Singleton<DataService>.Current.chatId = messages.Last().chatId;

                // Queued on the main thread after the balloon additions above, with failures
                // reported to App Center instead of thrown.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        scroll.ScrollToAsync(lastChatballon, ScrollToPosition.MakeVisible, true);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                });
            }
        }
        /// <summary>
        /// Layout changes are posted to the main thread so this can be called from the async send
        /// path; an exception while adding is reported, not rethrown.
        /// </summary>
        public void addChatBalloonChildren(ChatBalloon chatBalloon)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    messagesLayout.Children.Add(chatBalloon);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            });
        }
        /// <summary>
        /// Clears only the in-memory list and the layout, not the cache; the layout may not be set
        /// yet, hence the null check.
        /// </summary>
        public void ResetMessages()
        {
            Messages = new List<ChatMessageModel>();
            if (messagesLayout != null)
                messagesLayout.Children.Clear();
        }
        /// <summary>
        /// The bot placeholder is created with a null message, so it is not cached here;
        /// SendMessageToBot caches its final text separately. Firing OnUpdateMessage once right
        /// away scrolls the new balloon into view.
        /// </summary>
        private ChatBalloon AddMessage(string message, bool isBotMessage)
        {
            ChatMessageModel chatMessage = new ChatMessageModel() { Message = message, isBotMessage = isBotMessage, Time = DateTime.Now, chatId = Singleton<DataService>.Current.chatId };
            Messages.Add(chatMessage);
            if (!string.IsNullOrEmpty(chatMessage.Message))
                Singleton<CacheService>.Current.StoreChatbotMessage(chatMessage);

            ChatBalloon chatBalloon = new ChatBalloon(chatMessage);
            addChatBalloonChildren(chatBalloon);

            chatBalloon.OnUpdateMessage += () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (chatBalloon != null)
                            scroll.ScrollToAsync(chatBalloon, ScrollToPosition.MakeVisible, true);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                });
            };
            chatBalloon.RunOnUpdateMessageEvent();
            return chatBalloon;
        }
        /// <summary>
        /// Flow: trim, wait, add an empty bot balloon, post to the agent with the shared token,
        /// then fill the balloon with the reply, a fallback text or the error text.
        /// </summary>
        private async void SendMessageToBot(string message)
        {
            if (message == null)
                return;

            message = message.Trim();

            // The half-second pause lets a cancellation made in that window stop the request
            // before the placeholder balloon appears.
            await Task.Delay(500);
            if (cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested)
                return;

            // Stays last in Messages and the layout until the reply arrives, which is what
            // CancelMessageToBot removes on a null response.
            ChatBalloon nextBalloon = AddMessage(null, true); /* message = null, isBotMessage = true */
            Response response = await Singleton<DataService>.Current.PostMessageToVirtualAgent(message, cancellationTokenSource.Token);

            if (cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested)
                return;

            // A null response removes the placeholder and its model and cancels the token source.
            if (response == null)
            {
                CancelMessageToBot();
                return;
            }
            VirtualAgentResponse virtualAgentResponse = null;
            try
            {
                // The body is parsed only when no error is set; malformed JSON is reported and
                // handled as an empty reply.
                if (string.IsNullOrEmpty(response.error))
                    virtualAgentResponse = JsonConvert.DeserializeObject<VirtualAgentResponse>(response.JSON);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                virtualAgentResponse = null;
            }

            string text2show;
            bool isValidResponseMessage = false;
            // Outcomes: an error string is shown as is; a reply without a non-empty first generic
            // text shows AppResources.BotRepeatMessage; otherwise the first text is shown and
            // marked valid.
            if (string.IsNullOrEmpty(response.error))
            {
                if (virtualAgentResponse == null || virtualAgentResponse.output == null || virtualAgentResponse.output.generic == null || virtualAgentResponse.output.generic.Count == 0 || string.IsNullOrEmpty(virtualAgentResponse.output.generic[0].text))
                {
                    text2show = AppResources.BotRepeatMessage;
                }
                else
                {
                    text2show = virtualAgentResponse.output.generic[0].text;
                    isValidResponseMessage = true;
                }
            }
            else
            {
                text2show = response.error;
            }
            nextBalloon.SetMessage(text2show);

            // A new model with the shown text is cached, because the placeholder was not cached
            // when it was created with a null message.
            ChatMessageModel chatMessage = new ChatMessageModel() { Message = text2show, isBotMessage = true, Time = DateTime.Now, chatId = Singleton<DataService>.Current.chatId };
            if (!string.IsNullOrEmpty(chatMessage.Message))
                Singleton<CacheService>.Current.StoreChatbotMessage(chatMessage);

            // Handle multiple responses 
            if (virtualAgentResponse?.output?.generic?.Count > 1 & isValidResponseMessage)
            {
                // Each generic entry after the first becomes its own bot balloon; for example,
                // three entries give the filled placeholder plus two new balloons.
                for (int i = 1; i < virtualAgentResponse.output.generic.Count; i++)
                {
                    AddMessage(virtualAgentResponse.output.generic[i].text, true);
                }
            }
        }
        /// <summary>
        /// Removes the newest model and balloon, then cancels the shared token, which is also the
        /// one passed to PostMessageToVirtualAgent.
        /// </summary>
        public void CancelMessageToBot()
        {
            if (Messages.Count > 0)
                Messages.RemoveAt(Messages.Count - 1);

            if (messagesLayout.Children.Count > 0)
                messagesLayout.Children.RemoveAt(messagesLayout.Children.Count - 1);

            cancellationTokenSource?.Cancel();
        }
    }
}
