/*
 * Exercises the voice agent page: the greeting in the user's language, listening switched by the
 * toggle, the help panel, leaving the page, and an agent that stays silent or answers without
 * text. The terminal reports speech as "speak [locale]:" lines and microphone state as listening
 * or not listening, and "say" feeds it recognised text.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Sollalin.Services;
using Sollalin.ViewModels;
using Xunit;

namespace Sollalin.Tests
{
    [Collection("App")]
    public class VoiceTests
    {
        readonly AppFixture app;

        public VoiceTests(AppFixture app)
        {
            this.app = app;
            app.Restart();
            // The voice's locale is chosen once per process; each test starts without one.
            typeof(VoiceViewModel).GetField("settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Opens the virtual agent page, taps the voice button and returns the screen text produced
        /// along the way.
        /// </summary>
        string OpenVoice()
        {
            app.Run("open VirtualAgentView");
            return app.Tap("VoiceActivationButton");
        }

        [Fact]
        public void VoiceTurnsMicrophoneHelpAndBack()
        {
            app.SignIn("john.miller@sollalin.example");

            var start = OpenVoice();
            Assert.Contains("== VoiceView", start);
            Assert.Contains("speak [en-US]: Hello, John Miller! I am the Sollalin virtual agent", start);
            Assert.Contains("microphone: listening", start);

            var answer = app.Run("say I forgot my password");
            Assert.Contains("speak [en-US]: I can help you reset your password.", answer);
            Assert.Contains("speak [en-US]: Open the self-service portal", answer);
            // Listening must resume after the answer: the last line before the page is redrawn is
            // the microphone line.
            Assert.EndsWith("microphone: listening", answer.Substring(0, answer.IndexOf("== VoiceView")).Trim());

            var off = app.Tap("MicroponeToggle");
            // When switched off, the toggle shows microfono2 and speech is ignored until it is
            // tapped again.
            Assert.Contains("MicroponeToggle: microfono2", off);
            Assert.Contains("microphone: not listening", app.Run("say hello"));
            Assert.Contains("microphone: listening", app.Tap("MicroponeToggle"));

            // The help panel pauses listening, and closing it with X resumes listening.
            var help = app.Tap("botonpregunta.png");
            Assert.Contains("tap the microphone", help);
            Assert.Contains("microphone: not listening", app.Run("say hello"));
            var closed = app.Tap("] X");
            Assert.Contains("microphone: listening", closed);
            Assert.DoesNotContain("tap the microphone", closed);

            var back = app.Run("back");
            Assert.Contains("== VirtualAgentView", back);
            // Once the page is left, speech must no longer reach it: it stops listening and says
            // nothing.
            var after = app.Run("say I forgot my password");
            Assert.Contains("microphone: not listening", after);
            Assert.DoesNotContain("speak", after);
        }

        [Fact]
        public void PortugueseUserIsSpokenToInPortuguese()
        {
            app.SignIn("ana.souza@sollalin.example");

            Assert.Contains("speak [pt-BR]: Olá, Ana Souza!", OpenVoice());
        }

        [Fact]
        public void ReturningStopsTheLeftSessionsListening()
        {
            Assert.Contains("microphone: listening", OpenVoice());
            Thread.Sleep(1500);

            // An agent that takes the message and never answers, so the new session waits for it.
            var silentServer = new TcpListener(IPAddress.Loopback, 0);
            silentServer.Start();
            try
            {
                // Port 0 lets the system choose a free port, and LocalEndpoint puts that port into
                // the agent address.
                DataService.VirtualAgentDataUrl = "http://" + silentServer.LocalEndpoint + "/";
                var page = app.Terminal.CurrentPage;
                // Disappearing and then Appearing stands for leaving and coming back. The old
                // session must stop listening, and the new one, still waiting for the agent, is
                // not listening either.
                app.Terminal.Invoke(() => { page.SendDisappearing(); page.SendAppearing(); });

                Assert.Contains("microphone: not listening", app.Run("say hello"));
                app.Run("back");
            }
            finally
            {
                silentServer.Stop();
            }
        }

        [Fact]
        public void AnswerWithoutTextAsksToRepeat()
        {
            // An agent reply with no text must make the page ask the user to say it again.
            app.UseSilentAgent();

            Assert.Contains("speak [en-US]: Sorry, I didn't understand. Could you say that again?", OpenVoice());
        }
    }
}
