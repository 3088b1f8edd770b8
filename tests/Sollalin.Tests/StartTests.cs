/*
 * Checks the screen the fixture captured when the host first started the app: the signed-out main
 * view with its five entries and no toolbar. Unlike the other classes, this one does not restart
 * the app and reads the saved StartScreen instead of the live screen.
 */
using Xunit;

namespace Sollalin.Tests
{
    [Collection("App")]
    public class StartTests
    {
        readonly AppFixture app;

        public StartTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void HostStartShowsTheSignedOutHome()
        {
            var screen = app.StartScreen;

            Assert.StartsWith("== MainView", screen);
            Assert.Contains("Info and results", screen);
            Assert.Contains("Sign in", screen);
            Assert.Contains("Virtual agent", screen);
            Assert.Contains("Forgot your password?", screen);
            Assert.Contains("Contact us", screen);
            Assert.DoesNotContain("toolbar:", screen);
        }
    }
}
