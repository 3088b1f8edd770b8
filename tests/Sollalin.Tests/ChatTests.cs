/*
 * Drives the app end to end through the shared "App" fixture. The constructor's Restart gives each
 * test a signed-out start on a new App, and AppFixture turns off parallel runs, so the shared
 * singletons are never touched by two tests at once. Each test opens the chat from the home screen
 * and reaches controls by the numbers the current screen shows. It then asserts on the screen text
 * and on the DataService and CacheService singletons.
 */
using System;
using Sollalin.Models;
using Sollalin.Services;
using Xunit;

namespace Sollalin.Tests
{
    [Collection("App")]
    public class ChatTests
    {
        readonly AppFixture app;

        public ChatTests(AppFixture app)
        {
            this.app = app;
            // Restart points DataService back at the fixture server and waits for the agent
            // address, so tests that change those addresses must do it afterwards.
            app.Restart();
        }

        [Fact]
        public void ChatWelcomesAnswersCopiesAndClearsOnBack()
        {
            var welcome = app.Tap("VirtualAgentControl2") + app.Run("wait Hello");
            Assert.Contains("== ChatView", welcome);
            Assert.Contains("Hello! I am the Sollalin virtual agent", welcome);

            var editor = app.Number("MessageEditor");
            var send = app.Number("newSendButton");
            // Sending an editor holding only spaces must not bring an agent answer.
            var blank = app.Run("type " + editor + "    ", "tap " + send);
            Assert.DoesNotContain("] I can help", blank);

            app.Run("type " + editor + " I forgot my password", "tap " + send);
            var answer = app.Run("wait self-service portal");
            Assert.Contains("] I forgot my password", answer);
            Assert.Contains("] I can help you reset your password.", answer);
            Assert.Contains("] Open the self-service portal", answer);

            // Tapping an answer balloon copies it; the Clipboard stub only keeps the text in
            // memory.
            Assert.Contains("toast: Copied", app.Tap("I can help you reset"));

            // The chat id is kept so the test can show that going back starts a new conversation.
            var chatId = Singleton<DataService>.Current.chatId;
            var home = app.Run("back");
            Assert.Contains("== MainView", home);
            Assert.Empty(Singleton<CacheService>.Current.GetChatbotMessages());
            Assert.NotEqual(chatId, Singleton<DataService>.Current.chatId);
        }

        [Fact]
        public void SignedInWelcomeNamesTheUser()
        {
            app.SignIn("john.miller@sollalin.example");

            Assert.Contains("Hello, John Miller!", app.Tap("bigYellowButton") + app.Run("wait Hello"));
        }

        [Fact]
        public void ConversationComesBackAfterARestartWithinFiveMinutes()
        {
            app.Tap("VirtualAgentControl2");
            app.Run("wait Hello", "type " + app.Number("MessageEditor") + " what about my vpn", "tap " + app.Number("newSendButton"), "wait VPN");
            var chatId = Singleton<DataService>.Current.chatId;

            // Loading a new App without logging out acts as a restart. Overwriting the chat id
            // proves that reopening the chat takes the id back from the restored messages.
            app.Terminal.LoadApplication(() => new App());
            Singleton<DataService>.Current.chatId = Guid.NewGuid();
            var reopened = app.Tap("VirtualAgentControl2");

            Assert.Contains("] what about my vpn", reopened);
            Assert.DoesNotContain("Hello!", reopened.Substring(reopened.IndexOf("what about my vpn")));
            Assert.Equal(chatId, Singleton<DataService>.Current.chatId);
        }

        [Fact]
        public void MessagesOlderThanFiveMinutesAreNotRestored()
        {
            // The message is six minutes old, one minute past the window of five that restoring
            // keeps.
            Singleton<CacheService>.Current.StoreChatbotMessage(new ChatMessageModel { Message = "an old question", Time = DateTime.Now.AddMinutes(-6), chatId = Guid.NewGuid() });

            var chat = app.Tap("VirtualAgentControl2") + app.Run("wait Hello");

            Assert.DoesNotContain("an old question", chat);
            Assert.Contains("Hello! I am the Sollalin virtual agent", chat);
        }

        [Fact]
        public void AnswerWithoutTextAsksToRepeat()
        {
            // The silent agent answers with an empty generic list, so the app must ask the user to
            // repeat.
            app.UseSilentAgent();

            var chat = app.Tap("VirtualAgentControl2") + app.Run("wait again");

            Assert.Contains("] Sorry, I didn't understand. Could you say that again?", chat);
        }

        [Fact]
        public void StoppedServerShowsTheErrorInTheBalloon()
        {
            // Both addresses point at a local port where the request fails, so the balloon must
            // show the error text instead of an unhandled error.
            DataService.BaseAddress = "http://127.0.0.1:9/";
            DataService.VirtualAgentDataUrl = "http://127.0.0.1:9/agent/message";

            var chat = app.Tap("VirtualAgentControl2") + app.Run("wait reach");

            Assert.Contains("] Could not reach the service. Please try again later.", chat);
            Assert.DoesNotContain("error: unhandled", chat);
        }
    }
}
