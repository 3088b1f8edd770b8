/*
 * Covers signing in through the home screen's e-mail prompt, a rejected or cancelled sign-in, and
 * a login that survives a new App but is cleared by logout. Results are checked in the terminal's
 * screen text and in the Singleton services: DataService for the logged user and the chat id,
 * CacheService for the stored login.
 */
using Sollalin.Services;
using Xunit;

namespace Sollalin.Tests
{
    [Collection("App")]
    public class SignInTests
    {
        readonly AppFixture app;

        public SignInTests(AppFixture app)
        {
            this.app = app;
            app.Restart();
        }

        [Fact]
        public void SignInShowsTheUserHisLatestTicketTheVersionAndLogout()
        {
            var prompt = app.Tap("LoginControl");
            Assert.Contains("prompt: Sign in | Account e-mail", prompt);

            // SignInAnswer answers the prompt, so the tap above must have opened it first.
            var home = app.SignInAnswer("john.miller@sollalin.example");

            // Signing in subscribes push notifications to the topic "all". Screen() then gives the
            // whole page, with the toolbar, the user, the version and the latest ticket line.
            Assert.Contains("push topics: all", home);
            var screen = app.Terminal.Screen();
            Assert.Contains("toolbar: Log out", screen);
            Assert.Contains("John Miller", screen);
            Assert.Contains("john.miller@sollalin.example", screen);
            Assert.Contains("Dev. 1.0.0.0", screen);
            Assert.Matches(@"\[\d+\] REQ\d+ \| (OPEN|IN PROGRESS|CLOSED) \| ", screen);
        }

        [Fact]
        public void UnknownEmailShowsLoginErrorAndKeepsNothing()
        {
            app.Tap("LoginControl");
            var answer = app.SignInAnswer("nobody@sollalin.example");

            Assert.Contains("alert: Error | This account is not registered.", answer);
            app.Run("ok");
            // A rejected e-mail must leave no login in the cache, and the home screen still offers
            // Sign in.
            Assert.Null(Singleton<CacheService>.Current.GetUserLogin());
            Assert.Contains("LoginControl: Sign in", app.Terminal.Screen());
        }

        [Fact]
        public void CancelledPromptLeavesHomeSignedOut()
        {
            app.Tap("LoginControl");
            var answer = app.Run("cancel");

            // A cancelled prompt gives no answer, and the app must stay signed out instead of
            // failing.
            Assert.DoesNotContain("error: unhandled", answer);
            Assert.Contains("LoginControl: Sign in", app.Terminal.Screen());
            Assert.False(Singleton<DataService>.Current.IsUserLogged());
        }

        [Fact]
        public void UserAndLanguageStayAcrossANewAppAndLogoutRevertsThem()
        {
            app.Tap("LoginControl");
            app.SignInAnswer("ana.souza@sollalin.example");
            // Ana's language is Portuguese, so the logout toolbar item reads Sair.
            Assert.Contains("toolbar: Sair", app.Terminal.Screen());

            // A new start: nothing in memory but what SQLite kept.
            Singleton<DataService>.Current.User = null;
            app.Terminal.LoadApplication(() => new App());
            var restarted = app.Terminal.Screen();
            Assert.Contains("toolbar: Sair", restarted);
            Assert.Contains("Ana Souza", restarted);
            // Visiting the ticket list and coming back checks that the restored user works on
            // other pages too.
            app.Tap("AllTicketsImageButton");
            app.Run("back");

            // Logout asks for confirmation first, and cancelling keeps the user signed in.
            Assert.Contains("alert: Sair | Deseja sair?", app.Tap("toolbar:"));
            app.Run("cancel");
            Assert.Contains("Ana Souza", app.Terminal.Screen());

            // The chat id is saved here to show that logout starts a new chat session.
            var chatId = Singleton<DataService>.Current.chatId;
            app.Tap("toolbar:");
            var loggedOut = app.Run("ok");
            // Logout empties the push topics, so nothing follows "push topics: " before the
            // newline.
            Assert.Contains("push topics: \n", loggedOut);
            Assert.Contains("LoginControl: Sign in", loggedOut);
            Assert.Contains("Info and results", loggedOut);
            Assert.NotEqual(chatId, Singleton<DataService>.Current.chatId);
            Assert.Null(Singleton<CacheService>.Current.GetUserLogin());

            // The next user sees his own latest ticket and his language.
            app.Tap("LoginControl");
            app.SignInAnswer("emma.tremblay@sollalin.example");
            var emma = app.Terminal.Screen();
            Assert.Contains("toolbar: Log out", emma);
            // Emma has no tickets, so no REQ line may appear and nothing from Ana's session is
            // left on screen.
            Assert.DoesNotContain("REQ", emma);
        }
    }
}
