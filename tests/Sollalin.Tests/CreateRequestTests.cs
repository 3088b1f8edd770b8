/*
 * Checks request creation from start to finish: choosing one category, filling in the form the
 * server describes, validating it, creating the request and the state of the pages afterwards. The
 * terminal tests tap through the categories page into TicketCreationView. The unit tests build a
 * TicketCreationViewModel from a hand-made TicketType on the terminal's thread, and createContent
 * has to fill contentStack before CheckCurrentTicket can inspect its controls. Reflection reaches
 * private members: ReportView's view model, Footer's static OK event and
 * ReportViewModel.GetButtonText.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sollalin.CustomControls;
using Sollalin.Models;
using Sollalin.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace Sollalin.Tests
{
    [Collection("App")]
    public class CreateRequestTests
    {
        readonly AppFixture app;

        public CreateRequestTests(AppFixture app)
        {
            this.app = app;
            app.Restart();
        }

        [Fact]
        public void RequestFromTheServersFormIsCreatedAndListedFirst()
        {
            app.SignIn("john.miller@sollalin.example");
            var categories = app.Tap("CreateTicketImageButton");
            // Categories start unchecked, and OK stays disabled until one of them is picked.
            Assert.Contains("( ) Hardware request", categories);
            Assert.Contains("Ok (disabled)", categories);

            app.Tap("( ) Building access");
            // Picking a second category unchecks the first, so only one can be selected at a time,
            // and any selection enables OK.
            var switched = app.Tap("( ) Hardware request");
            Assert.Contains("(x) Hardware request", switched);
            Assert.Contains("( ) Building access", switched);
            Assert.DoesNotContain("Ok (disabled)", switched);

            var form = app.Tap("] Ok");
            Assert.Contains("== TicketCreationView", form);
            Assert.Contains("SUMMARY *", form);
            // The form follows the server's configuration: mandatory fields carry " *", pickers
            // list their values in braces, and the defaults (1 and Medium) are already filled in.
            Assert.Contains("Choose the equipment *: {Laptop / Monitor", form);
            Assert.Contains("How many: 1", form);
            Assert.Contains("Urgency: Medium {Low / Medium / High}", form);

            // The footer's report button colour shows whether the form is complete: Celestito
            // while a mandatory field is empty and BackgroundButtonColor once every one is filled.
            // It is read through Invoke on the terminal's thread.
            var footer = ((Views.TicketCreationView)app.Terminal.CurrentPage)._vm.FooterControl;
            Assert.Equal(General.Constants.Celestito, app.Terminal.Invoke(() => footer.ReportBtnColor));
            Assert.Contains("alert: Error | Please fill in every field marked with *.", app.Tap("Create request"));
            // Run executes its commands in order: it closes the alert, types a summary that
            // contains quotes, then picks the equipment.
            app.Run("ok", "type " + app.Number("Summary of the request") + " A \"quiet\" keyboard", "pick " + app.Number("Choose the equipment") + " Keyboard");
            Assert.Equal(General.Constants.BackgroundButtonColor, app.Terminal.Invoke(() => footer.ReportBtnColor));

            var created = app.Tap("Create request");
            // The confirmation carries the new number. For example, "Request REQ0010042 created."
            // yields REQ0010042, and NotEmpty fails if the message has no number.
            var number = System.Text.RegularExpressions.Regex.Match(created, @"Request (REQ\d+) created\.").Groups[1].Value;
            Assert.NotEmpty(number);
            Assert.Contains("== ReportView", app.Run("ok"));

            var home = app.Run("back");
            // The new request must come back first on both the home screen and the full list, with
            // its quoted summary unchanged.
            Assert.Contains("[5] " + number + " | OPEN | A \"quiet\" keyboard", home);
            var list = app.Tap("AllTicketsImageButton");
            Assert.Contains("[1] " + number + " | OPEN | A \"quiet\" keyboard", list);
        }

        [Fact]
        public void RegionBrShowsTheUnitsAndCategoriesStartUncheckedAgain()
        {
            app.SignIn("ana.souza@sollalin.example");
            app.Tap("CreateTicketImageButton");
            app.Tap("( ) Building access");
            app.Tap("] Ok");

            var region = app.Number("Choose the region");
            // The unit line appears only when region br is picked and stays hidden for us.
            Assert.DoesNotContain("Unit in Brazil", app.Run("pick " + region + " us"));
            Assert.Contains("Unit in Brazil", app.Run("pick " + region + " br"));

            app.Run("back");
            // Back on the categories, one OK tap runs this page's OK action once.
            var report = (Views.ReportView)app.Terminal.CurrentPage;
            // Reflection reads the page's private view model and Footer's static
            // OnTapOkButtonTriggered delegate. A static event keeps its handlers for the whole
            // process, so a second subscription by this view model would run its action twice.
            var viewModel = typeof(Views.ReportView).GetField("_reportViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(report);
            var okHandlers = (System.Delegate)typeof(Footer).GetField("OnTapOkButtonTriggered", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Single(okHandlers.GetInvocationList(), h => h.Target == viewModel);
            // Leaving and reopening the categories must reset them: nothing is checked and OK is
            // disabled again.
            var again = app.Run("back") + app.Tap("CreateTicketImageButton");
            Assert.Contains("( ) Building access", again);
            Assert.DoesNotContain("(x)", again);
            Assert.Contains("Ok (disabled)", again);
        }

        [Fact]
        public void CategoryThatIsNotARequestOpensTheChatWithItsMessage()
        {
            app.SignIn("john.miller@sollalin.example");
            app.Tap("CreateTicketImageButton");
            app.Tap("( ) Password reset");
            app.Tap("] Ok");

            // The chat's reply arrives after the page opens, so the screen is awaited until
            // "portal" shows before checking the message.
            var chat = app.Run("wait portal");
            Assert.Contains("== ChatView", chat);
            Assert.Contains("I can help you reset your password.", chat);
        }

        [Fact]
        public void MandatoryEntriesAndPickersMustBeFilled()
        {
            // There are two mandatory fields, summary with no values and kind with values, and two
            // optional ones. The test finds summary as an Entry and kind as a Picker, each by a
            // BindingContext equal to the field name.
            var type = new TicketType
            {
                config_id = "1",
                config_api = "tickets",
                config_input = new List<Config_Input>
                {
                    new Config_Input { name = "summary", display_name = "summary", mandatory = true, values = new string[0] },
                    new Config_Input { name = "kind", display_name = "kind", mandatory = true, values = new[] { "a", "b" } },
                    new Config_Input { name = "notes", display_name = "notes", mandatory = false, values = new string[0] },
                    new Config_Input { name = "size", display_name = "size", mandatory = false, values = new[] { "s", "m" } }
                }
            };
            app.Terminal.Invoke(() =>
            {
                // contentStack and FooterControl are supplied by hand before createContent fills
                // the stack.
                var vm = new TicketCreationViewModel(type) { contentStack = new StackLayout(), FooterControl = new FooterControlForTicket() };
                vm.createContent();
                var entry = vm.contentStack.Children.OfType<Entry>().First(e => (string)e.BindingContext == "summary");
                var picker = vm.contentStack.Children.OfType<Picker>().First(p => (string)p.BindingContext == "kind");

                // Trace: both mandatory fields empty gives false, only the entry gives false, only
                // the picker gives false, and both gives true. The optional notes and size stay
                // empty throughout and never block the check.
                Assert.False(vm.CheckCurrentTicket());
                entry.Text = "x";
                Assert.False(vm.CheckCurrentTicket());
                entry.Text = "";
                picker.SelectedIndex = 1;
                Assert.False(vm.CheckCurrentTicket());
                entry.Text = "x";
                Assert.True(vm.CheckCurrentTicket());
            });
        }

        [Fact]
        public void HiddenUnitsPickerIsNotRequired()
        {
            // Both fields are mandatory, yet the unit picker counts only while it is shown. With
            // region us it is hidden and the check passes with no unit chosen. With br it is shown
            // and, still empty, fails the check.
            var type = new TicketType
            {
                config_id = "4",
                config_api = "tickets",
                config_input = new List<Config_Input>
                {
                    new Config_Input { name = "select_region", display_name = "region", mandatory = true, values = new[] { "br", "us" } },
                    new Config_Input { name = "unidades_sollalin", display_name = "unit", mandatory = true, values = new[] { "a", "b" } }
                }
            };
            app.Terminal.Invoke(() =>
            {
                var vm = new TicketCreationViewModel(type) { contentStack = new StackLayout(), FooterControl = new FooterControlForTicket() };
                vm.createContent();
                // The region picker is found by its StyleId, which holds the field name.
                var region = vm.contentStack.Children.OfType<Picker>().First(p => p.StyleId == "select_region");

                region.SelectedItem = "us";
                Assert.True(vm.CheckCurrentTicket());
                region.SelectedItem = "br";
                Assert.False(vm.CheckCurrentTicket());
            });
        }

        [Fact]
        public void LeftCategoriesPageIsFreed()
        {
            app.SignIn("john.miller@sollalin.example");
            var page = OpenAndLeaveCategories();

            // Collecting, waiting for finalizers and collecting again also reclaims objects freed
            // by finalizers. After that the weak reference must be dead, which proves that nothing
            // still holds the page that was left.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();

            Assert.False(page.TryGetTarget(out _));
        }

        /// <summary>
        /// NoInlining keeps the page inside a frame of its own, so no local in the calling test
        /// keeps it alive during collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        System.WeakReference<Page> OpenAndLeaveCategories()
        {
            app.Tap("CreateTicketImageButton");
            var page = new System.WeakReference<Page>(app.Terminal.CurrentPage);
            app.Run("back");
            return page;
        }

        [Theory]
        [InlineData("Printer", "Printer")]
        [InlineData("  A category name of 32 characters  ", "A category name of 32 characters")]
        [InlineData("A category name of 33 characters.", "A category name of 33 charact...")]
        [InlineData("Access to the building of     the north office", "Access to the building of...")]
        public void CategoryNamesAreCutAt32(string name, string shown)
        {
            // Names are trimmed, and any name over 32 characters keeps its first 29 characters
            // with trailing spaces removed, plus "...". For example, the 33-character name keeps
            // "A category name of 33 charact", and in the last case the 29 characters end in four
            // spaces, which are trimmed to leave "Access to the building of...".
            var getButtonText = typeof(ReportViewModel).GetMethod("GetButtonText", BindingFlags.NonPublic | BindingFlags.Static);

            Assert.Equal(shown, getButtonText.Invoke(null, new object[] { new TicketType { config_name = name } }));
        }
    }
}
