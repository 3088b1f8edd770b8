using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sollalin.Models;
using Xunit;

namespace Sollalin.Tests
{
    /// <summary>
    /// The server stand-in's own rules, where the app's jobs don't reach them.
    /// </summary>
    [Collection("App")]
    public class ServerTests
    {
        const string John = "6f1c2a9e4b7d4e0a9c3f5b1d2e8a7c01";
        readonly HttpClient client;

        public ServerTests(AppFixture app)
        {
            client = new HttpClient { BaseAddress = new System.Uri(app.ApiUrl) };
        }

        [Fact]
        public async Task UserNeedsABearer()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("user?email=john.miller@sollalin.example")).StatusCode);
        }

        [Fact]
        public async Task TicketsArePagedAndLimitedToTheMonthsAsked()
        {
            var all = await Tickets("offset=0&limit=10&months=24");
            var recent = await Tickets("offset=0&limit=10&months=9");
            var second = await Tickets("offset=1&limit=1&months=24");

            Assert.Contains(all, t => t.number == "REQ0001180");
            Assert.DoesNotContain(recent, t => t.number == "REQ0001180");
            Assert.Equal(all.Select(t => t.date_opened_on).OrderByDescending(d => d), all.Select(t => t.date_opened_on));
            Assert.Equal(all[1].number, Assert.Single(second).number);
        }

        [Fact]
        public async Task CreatedTicketTakesTheNextNumberAndTheCategoryNameWithoutSummary()
        {
            var before = (await Tickets("offset=0&limit=50&months=600")).Max(t => t.number);

            var answer = await client.PostAsync("tickets?user=" + John + "&config_id=4", new StringContent("{ \"select_region\" : \"us\", \"access_period\" : \"May\", }", Encoding.UTF8, "application/json"));
            var ticket = JsonConvert.DeserializeObject<Ticket>(await answer.Content.ReadAsStringAsync());

            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            Assert.True(string.CompareOrdinal(ticket.number, before) > 0);
            Assert.Equal("Open", ticket.state);
            Assert.Equal("Building access", ticket.short_description);
            Assert.Equal(ticket.number, (await Tickets("offset=0&limit=1&months=1"))[0].number);
        }

        [Fact]
        public async Task ContactOfTheCountryElseTheDefault()
        {
            var brazil = JObject.Parse(await client.GetStringAsync("contact?country=Brazil"));
            var other = JObject.Parse(await client.GetStringAsync("contact?country=Narnia"));

            Assert.StartsWith("+55", (string)brazil["phoneNumber"]);
            Assert.Equal((string)JObject.Parse(await client.GetStringAsync("contact?country="))["phoneNumber"], (string)other["phoneNumber"]);
        }

        [Fact]
        public async Task CloudUserIsKeptThenDropped()
        {
            await client.PostAsync("cloud-user", new StringContent("{\"email\":\"a@b\",\"device_id\":\"dev-1\",\"device_type\":\"Text\"}", Encoding.UTF8, "application/json"));

            Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync("cloud-user?device_id=dev-1")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync("cloud-user?device_id=dev-1")).StatusCode);
        }

        [Fact]
        public async Task AgentChecksItsTokenAndAnswersByKeywords()
        {
            var agent = JsonConvert.DeserializeObject<VirtualAgentDataModel>(await client.GetStringAsync("virtual-agent"));

            Assert.Equal(HttpStatusCode.Unauthorized, (await Ask(agent.Url, "wrong", "my password")).StatusCode);

            var matched = JsonConvert.DeserializeObject<VirtualAgentResponse>(await (await Ask(agent.Url, agent.Token, "I forgot my password")).Content.ReadAsStringAsync());
            Assert.Equal("password_reset", matched.output.intents[0].intent);
            Assert.Equal(2, matched.output.generic.Count);

            var unmatched = JsonConvert.DeserializeObject<VirtualAgentResponse>(await (await Ask(agent.Url, agent.Token, "what is the weather")).Content.ReadAsStringAsync());
            Assert.Empty(unmatched.output.intents);
            Assert.StartsWith("Sorry, I did not understand.", unmatched.output.generic[0].text);
        }

        async Task<System.Collections.Generic.List<Ticket>> Tickets(string query)
        {
            return JsonConvert.DeserializeObject<TicketResult>(await client.GetStringAsync("tickets?user=" + John + "&" + query)).result;
        }

        Task<HttpResponseMessage> Ask(string url, string token, string text)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(JsonConvert.SerializeObject(new VirtualAgentModel { session_id = "s", input = new Input { type = "text", text = text }, language = "en" }), Encoding.UTF8, "application/json")
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client.SendAsync(request);
        }
    }
}
