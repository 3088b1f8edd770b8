/*
 * Tests the ticket list and the Ticket model: the order and detail of the signed-in user's
 * requests, empty lists, state colours, parsing of the opening date, comment text and state
 * translation. The list tests tap through the terminal and then read TicketViewModel.Instance, the
 * shared list behind the page. The model tests build Ticket objects directly.
 */
using System;
using System.Globalization;
using System.Threading;
using Sollalin.Models;
using Sollalin.Resources;
using Sollalin.Services;
using Sollalin.ViewModels;
using Xunit;

namespace Sollalin.Tests
{
    [Collection("App")]
    public class TicketTests
    {
        readonly AppFixture app;

        public TicketTests(AppFixture app)
        {
            this.app = app;
            app.Restart();
        }

        [Fact]
        public void MyRequestsListsNewestFirstAndOpensTheDetail()
        {
            app.SignIn("ana.souza@sollalin.example");
            var list = app.Tap("AllTicketsImageButton");
            Assert.Contains("== TicketView", list);

            var tickets = TicketViewModel.Instance.Tickets;
            Assert.True(tickets.Count >= 3);
            // Every adjacent pair must be in non-increasing opening date, so the newest comes
            // first and equal dates are allowed.
            for (int i = 1; i < tickets.Count; i++)
                Assert.True(tickets[i - 1].date_opened_on >= tickets[i].date_opened_on);

            // A ticket with both comments and close notes is picked so that every detail field is
            // checked. Only the first line of the notes is searched for.
            var withComments = System.Linq.Enumerable.First(tickets, t => t.hasComments && !string.IsNullOrEmpty(t.close_notes));
            var detail = app.Tap(withComments.number + " |");
            Assert.Contains("== TicketDetailView", detail);
            Assert.Contains(withComments.TranslatedState, detail);
            Assert.Contains(withComments.date_opened_on.ToString("dd/MM/yyyy HH:mm"), detail);
            Assert.Contains(withComments.comments[0], detail);
            Assert.Contains(withComments.close_notes.Split('\n')[0], detail);

            var back = app.Run("back");
            Assert.Contains("== TicketView", back);
            // Coming back from the detail must clear the Selected flag on every ticket.
            Assert.DoesNotContain(TicketViewModel.Instance.Tickets, t => t.Selected);

            var home = app.Run("back");
            Assert.Contains(TicketViewModel.Instance.Tickets[0].number + " |", home);
        }

        [Fact]
        public void NoTicketsOrNoServerGiveAnEmptyList()
        {
            app.SignIn("emma.tremblay@sollalin.example");
            var empty = app.Tap("AllTicketsImageButton");
            Assert.Contains("== TicketView", empty);
            Assert.DoesNotContain("REQ", empty);
            app.Run("back");

            // With a closed port the fetch fails, and the list must open empty without an
            // unhandled error.
            DataService.BaseAddress = "http://127.0.0.1:9/";
            var stopped = app.Tap("AllTicketsImageButton");
            Assert.Contains("== TicketView", stopped);
            Assert.DoesNotContain("error: unhandled", stopped);
            Assert.Empty(TicketViewModel.Instance.Tickets);
        }

        [Fact]
        public void StatesGetTheirColours()
        {
            app.SignIn("john.miller@sollalin.example");
            app.Tap("AllTicketsImageButton");

            foreach (var ticket in TicketViewModel.Instance.Tickets)
            {
                // OPEN maps to #00B0DB, IN PROGRESS to #95C11F and any other state to #83929B. The
                // check after the loop makes sure the middle case is actually exercised.
                var expected = ticket.state == "OPEN" ? "#00B0DB" : ticket.state == "IN PROGRESS" ? "#95C11F" : "#83929B";
                Assert.Equal(expected, ticket.stateColor);
            }
            Assert.Contains(TicketViewModel.Instance.Tickets, t => t.state == "IN PROGRESS");
        }

        [Theory]
        [InlineData("31/10/2026 16:05:10")]
        [InlineData("2026-10-31 16:05:10")]
        [InlineData(" 2026-10-31 16:05:10 ")]
        public void OpenedDateReadsBothFormats(string openedAt)
        {
            var ticket = new Ticket { opened_at = openedAt };

            Assert.Equal(new DateTime(2026, 10, 31, 16, 5, 10), ticket.date_opened_on);
        }

        [Theory]
        [InlineData("yesterday")]
        [InlineData("10/31/2026 16:05:10")]
        public void OpenedDateOfAnotherFormatIsUnknown(string openedAt)
        {
            Assert.Equal(DateTime.MinValue, new Ticket { opened_at = openedAt }.date_opened_on);
        }

        [Fact]
        public void CommentsAreOneLineEachAndNoneIsEmpty()
        {
            // Every comment, the last included, is followed by a newline. An empty array counts as
            // no comments, and a Ticket with none set gives an empty string.
            Assert.Equal("a" + Environment.NewLine + "b" + Environment.NewLine, new Ticket { comments = new[] { "a", "b" } }.commentAsString);
            Assert.False(new Ticket { comments = new string[0] }.hasComments);
            Assert.Equal("", new Ticket().commentAsString);
        }

        [Fact]
        public void TranslatedStateKeepsTheStateItsCultureNames()
        {
            var culture = AppResources.Culture;
            try
            {
                // Under pt-BR, a state already in Portuguese and a state with no translation both
                // come back unchanged. The finally block restores the culture for the other tests.
                AppResources.Culture = new CultureInfo("pt-BR");
                Assert.Equal("Aberto", new Ticket { state = "Aberto" }.TranslatedState);
                Assert.Equal("IN PROGRESS", new Ticket { state = "IN PROGRESS" }.TranslatedState);
            }
            finally
            {
                AppResources.Culture = culture;
            }
        }
    }
}
