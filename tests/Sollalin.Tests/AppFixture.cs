using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Sollalin.Services;
using TextPlatform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sollalin.Tests
{
    /// <summary>
    /// One server stand-in on a free port and one app started through host/'s own start, shared by
    /// the tests of the "App" collection; each test begins signed out on a new App.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public WebApplication Server { get; }
        public string ApiUrl { get; }
        public Terminal Terminal { get; }

        public AppFixture()
        {
            Server = SollalinApi.Server.Build(new[] { "--urls", "http://127.0.0.1:0" });
            Server.StartAsync().GetAwaiter().GetResult();
            ApiUrl = Server.Urls.First() + "/";

            var dataDir = Path.Combine(Path.GetTempPath(), "sollalin-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SOLLALIN_API_URL", ApiUrl);
            Environment.SetEnvironmentVariable("SOLLALIN_DATA_DIR", dataDir);

            Terminal = new Terminal(TextWriter.Null);
            Host.Program.Start(Terminal);
            StartScreen = Terminal.Screen();
        }

        /// <summary>
        /// The screen right after host/'s start, on a new data folder.
        /// </summary>
        public string StartScreen { get; }

        /// <summary>
        /// Signs out through the app's own logout and shows a new App, as a fresh start would.
        /// </summary>
        public string Restart()
        {
            DataService.BaseAddress = ApiUrl;
            DataService.VirtualAgentDataUrl = null;
            Terminal.Invoke(() => App.Instance.LogOut());
            Terminal.WaitIdle();
            Terminal.LoadApplication(() => new App());
            // MainView fetches the agent's address in the background when it has none; waiting for
            // it keeps that fetch from overwriting the address a test sets afterwards.
            System.Threading.SpinWait.SpinUntil(() => DataService.VirtualAgentDataUrl != null, TimeSpan.FromSeconds(20));
            return Terminal.Screen();
        }

        /// <summary>
        /// Points the app at an agent that answers every message with no text.
        /// </summary>
        public void UseSilentAgent()
        {
            if (silentAgent == null)
            {
                silentAgent = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
                silentAgent.MapPost("/", () => Microsoft.AspNetCore.Http.Results.Text("{\"output\":{\"generic\":[]}}", "application/json"));
                silentAgent.StartAsync().GetAwaiter().GetResult();
            }
            DataService.VirtualAgentDataUrl = silentAgent.Urls.First() + "/";
            DataService.VirtualAgentDataToken = "any";
        }

        WebApplication silentAgent;

        public string Run(params string[] commands)
        {
            return string.Concat(commands.Select(Terminal.Execute));
        }

        /// <summary>
        /// The number that the current screen gives the element whose line contains the text.
        /// </summary>
        public string Number(string text)
        {
            var line = Terminal.Screen().Split('\n').First(l => l.StartsWith("[") && l.Contains(text));
            return line.Substring(1, line.IndexOf(']') - 1);
        }

        public string Tap(string text) => Terminal.Execute("tap " + Number(text));

        /// <summary>
        /// Answers the sign-in prompt and waits for the signed-in home, or for an alert.
        /// </summary>
        public string SignInAnswer(string email)
        {
            var answer = Terminal.Execute(email);
            return answer.Contains("toolbar:") || answer.Contains("alert:") ? answer : answer + Terminal.Execute("wait toolbar:");
        }

        public string SignIn(string email)
        {
            Tap("LoginControl");
            return SignInAnswer(email);
        }

        public void Dispose()
        {
            Terminal.Dispose();
            silentAgent?.StopAsync().GetAwaiter().GetResult();
            Server.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
