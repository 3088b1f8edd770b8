/*
 * Drives the app through the fixture's text terminal to check the contact call, the info and
 * password-reset browser pages, the sign-in form and the external sign-in screens. Each test taps
 * a control or runs a command and checks the returned screen text, where lines such as "alert:",
 * "call:", "web:" and "== ViewName" report dialogs, dialled numbers, browser addresses and the
 * current page. Every class marked with the "App" collection shares one fixture, and xUnit runs
 * the tests of a collection one at a time, which matters because tests here change static state
 * such as DataService.BaseAddress.
 */
using System;
using System.IO;
using Sollalin.Services;
using Xamarin.Forms;
using Xunit;

namespace Sollalin.Tests
{
    [Collection("App")]
    public class ContactAndPagesTests
    {
        readonly AppFixture app;

        public ContactAndPagesTests(AppFixture app)
        {
            this.app = app;
            // xUnit builds a new class instance for each test, so this restart gives every test a
            // fresh app on the shared fixture.
            app.Restart();
        }

        [Fact]
        public void ContactUsConfirmsAndCallsTheServersNumber()
        {
            var question = app.Tap("Contact us");
            // The confirmation offers two numbers, but accepting it dials only the first one, as
            // the last assertion shows.
            Assert.Contains("alert: Call the service desk at +1 512 555 0199? You can also call +55 (11)5550-0100. | ", question);

            // Cancelling must not place a call, and the dialog is closed afterwards, so it is
            // opened again before the OK path is tried.
            Assert.DoesNotContain("call:", app.Run("cancel"));
            app.Tap("Contact us");
            Assert.Contains("call: +1 512 555 0199", app.Run("ok"));
        }

        [Fact]
        public async System.Threading.Tasks.Task ContactOfTheUsersCountry()
        {
            app.SignIn("ana.souza@sollalin.example");
            // Clearing Contact makes GetContact fetch it again for the signed-in user instead of
            // keeping an earlier value.
            Singleton<DataService>.Current.Contact = null;

            await Singleton<DataService>.Current.GetContact();

            Assert.Equal("Brazil", Singleton<DataService>.Current.Contact.country);
        }

        [Fact]
        public void NoContactShowsErrorPhoneCall()
        {
            // Nothing normally listens on loopback port 9, so every server request fails and the
            // page has to fall back to the error alert.
            DataService.BaseAddress = "http://127.0.0.1:9/";

            Assert.Contains("alert: Error | The phone number is not available.", app.Tap("Contact us"));
        }

        [Fact]
        public void InfoAndForgotPasswordPagesShowTheirAddresses()
        {
            var info = app.Tap("InfoAndResultsButton");
            Assert.Contains("== WebBrowserView", info);
            Assert.Contains("web: https://www.sollalin.example/", info);
            Assert.Contains("== MainView", app.Run("back"));

            Assert.Contains("web: https://pm.portal.example/pmuser", app.Tap("Forgot your password?"));

            // The platform's browser reports the page loading, then loaded.
            var browser = (WebView)((ContentPage)app.Terminal.CurrentPage).Content;
            // The browser page reports navigation by writing to the console, so output is captured
            // here and the previous writer is put back before the assertion.
            var console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            app.Terminal.Invoke(() =>
            {
                browser.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "https://pm.portal.example/pmuser"));
                browser.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, null, "https://pm.portal.example/pmuser", WebNavigationResult.Success));
            });
            Console.SetOut(console);
            // RemoveEmptyEntries drops the empty item that a trailing newline would leave, so
            // exactly these two lines, in this order, must have been written.
            Assert.Equal(new[] { "loading", "loading done" }, printed.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void DefaultViewButtonsWork()
        {
            app.Run("open DefaultView");
            Assert.Contains("prompt: Sign in | Account e-mail", app.Tap("LoginControl"));
            app.Run("cancel");

            // The sign-in prompt and the navigation each leave DefaultView, so it is opened again
            // before the next button is tried.
            app.Run("open DefaultView");
            Assert.Contains("== VirtualAgentView", app.Tap("VirtualAgentControl2"));

            app.Run("back");
            Assert.Contains("web: https://pm.portal.example/pmuser", app.Tap("Forget your password?"));
        }

        [Fact]
        public void LoginViewChecksItsFieldsAndSignsIn()
        {
            var form = app.Run("open LoginView");
            Assert.Contains("Username: demo.user (User name)", form);

            // app.Number gives the field's index for the type command, and typing nothing after it
            // leaves the user name blank.
            var user = app.Number("Username");
            app.Run("type " + user + " ");
            Assert.Contains("alert: Error | Please fill in the user name and the password.", app.Tap("Sign in"));
            app.Run("ok");

            app.Run("type " + user + " nobody@sollalin.example");
            Assert.Contains("alert: Error | Invalid user name or password.", app.Tap("Sign in"));
            app.Run("ok");

            app.Run("type " + user + " john.miller@sollalin.example");
            // The toolbar appears only after sign-in completes, so the test waits for it before
            // looking for the user's name.
            var home = app.Tap("Sign in") + app.Run("wait toolbar:");
            Assert.Contains("== MainView", home);
            Assert.Contains("John Miller", home);
        }

        [Fact]
        public void SignInScreensShowTheirAddressOrText()
        {
            // Both the Azure AD and the ADFS screens open the same authorize address, while
            // LoginViewADFS is only checked for its page heading.
            Assert.Contains("web: https://login.microsoftonline.com/YOUR_TENANT_ID/oauth2/v2.0/authorize", app.Run("open LoginAzureAD"));
            Assert.Contains("web: https://login.microsoftonline.com/YOUR_TENANT_ID/oauth2/v2.0/authorize", app.Run("open ADFSView"));
            Assert.Contains("== LoginViewADFS", app.Run("open LoginViewADFS"));
        }
    }
}
