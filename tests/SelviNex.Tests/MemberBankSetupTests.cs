/*
 * Exercises the member bank setup dialog for a member, an approver and branch staff. A test fills
 * the fields, submits, reads the match-percentage or warning question, submits again and then
 * checks Store. The constructor replaces HttpClient with one whose Recorder handler logs each
 * request path into _requests. OpenDialog needs that log to know when the approver's dialog has
 * asked for branch 0's members. Pick and See handle timing: Pick retries lists that load late, and
 * See searches the text of every root node of the render.
 */
using AngleSharp.Dom;
using Bunit;
using Bunit.Extensions.WaitForHelpers;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using SelviNex.Client;

namespace SelviNex.Tests
{
    public class MemberBankSetupTests : PortalTest
    {

        /// <summary>
        /// Written by Recorder during requests and read by Requested; both lock on this list before
        /// touching it.
        /// </summary>
        private readonly List<string> _requests = new List<string>();

        public MemberBankSetupTests()
        {
            // Records the client's requests: an approver's dialog shows no sign of having started, but asks for branch 0's members then.
            var address = Server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";
            // As the later registration, this is the HttpClient that components resolve, and it
            // points at the running test server.
            Services.AddScoped(_ => new HttpClient(new Recorder(_requests)) { BaseAddress = new Uri(address) });
        }

        /// <summary>Signs in and opens the page; waits until the dialog has read the user.</summary>
        private async Task<IRenderedComponent<App>> OpenDialog(string userName, string password)
        {
            await SignIn(userName, password);
            var app = Open("/memberbanksetup");
            app.WaitForAssertion(() =>
            {
                Assert.NotNull(Input(app, "Bank Branch"));
                var branch = Input(app, "Branch");
                // Readiness differs by role: for the approver, branch 0's members have been
                // requested; for staff, the Branch input is disabled; for a member, there is no
                // Branch field.
                Assert.True(userName == "approver" ? Requested("/api/clientinfo/members/0") : userName == "staff" ? branch.HasAttribute("disabled") : branch == null);
            });
            return app;
        }

        /// <summary>
        /// Compares against absolute paths, so query strings never take part in the match.
        /// </summary>
        private bool Requested(string path)
        {
            lock (_requests)
            {
                return _requests.Contains(path);
            }
        }

        /// <summary>
        /// Logs the absolute path of each request and then passes it on unchanged to a new
        /// HttpClientHandler.
        /// </summary>
        private class Recorder : DelegatingHandler
        {
            private readonly List<string> _requests;

            public Recorder(List<string> requests) : base(new HttpClientHandler())
            {
                _requests = requests;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                lock (_requests)
                {
                    _requests.Add(request.RequestUri.AbsolutePath);
                }
                return base.SendAsync(request, cancellationToken);
            }
        }

        /// <summary>
        /// The label match is exact, so "Branch" never finds the "Bank Branch" control; the result
        /// is null when no control has that label.
        /// </summary>
        private static IElement Input(IRenderedComponent<App> app, string label) =>
            app.FindAll(".mud-dialog .mud-input-control").SingleOrDefault(c => c.QuerySelector("label")?.TextContent.Trim() == label)?.QuerySelector("input");

        private static void Pick(IRenderedComponent<App> app, string label, string text)
        {
            // A list still loading at the first try stays empty: try again (typing a shorter text into an autocomplete searches anew).
            for (var attempt = 0; ; attempt++)
            {
                var input = Input(app, label);
                // Read-only inputs are select boxes, which open on a click; the others are
                // autocompletes, which search on typed text.
                if (input.HasAttribute("readonly"))
                {
                    input.Click();
                }
                else
                {
                    // Each retry types one character fewer: for a 10-character text, the first
                    // attempt types all 10 and the fifth types 6.
                    input.Input(text.Substring(0, text.Length - attempt));
                }
                try
                {
                    // Each attempt waits at most two seconds; after the fifth attempt the filter
                    // lets the failure propagate.
                    app.WaitForAssertion(() => app.FindAll(".mud-popover-open .mud-list-item").Single(i => i.TextContent.Trim() == text).Click(), TimeSpan.FromSeconds(2));
                    return;
                }
                catch (WaitForFailedException) when (attempt < 4)
                {
                }
            }
        }

        /// <summary>
        /// Bank is chosen from a list through Pick; the other three fields are plain text.
        /// </summary>
        private static void Fill(IRenderedComponent<App> app, string holder, string account, string bank, string branch)
        {
            Input(app, "Account Holder Name").Change(holder);
            Input(app, "Account Number").Change(account);
            Pick(app, "Bank", bank);
            Input(app, "Bank Branch").Change(branch);
        }

        /// <summary>
        /// Tests submit twice: the first submit validates and shows the match question, and the
        /// second answers it and saves.
        /// </summary>
        private static void Submit(IRenderedComponent<App> app) => app.Find(".mud-dialog form").Submit();

        /// <summary>
        /// Joins the text of all root nodes, so text rendered outside the first root node is found
        /// as well.
        /// </summary>
        private static void See(IRenderedComponent<App> app, string text) =>
            app.WaitForAssertion(() => Assert.Contains(text, string.Concat(app.Nodes.Select(n => n.TextContent))));

        [Fact]
        public async Task Opened_from_the_menu_the_dialog_stays_closes_on_cancel_and_opens_again()
        {
            await SignIn("M0001", "Member@123");
            var app = Open("/");
            app.WaitForAssertion(() => Assert.Contains("Member Bank Setup", app.Markup));

            // Navigating to the route opens the dialog over the current page.
            await app.InvokeAsync(() => Navigation.NavigateTo("/memberbanksetup"));
            app.WaitForAssertion(() => Assert.NotNull(Input(app, "Bank Branch")));
            app.FindAll(".mud-dialog button").Single(b => b.TextContent.Trim() == "Cancel").Click();
            app.WaitForAssertion(() => Assert.Empty(app.FindAll(".mud-dialog")));

            // After a cancel, the page's own button opens the dialog again.
            app.FindAll("button").Single(b => b.TextContent.Trim() == "Add Member Bank").Click();
            app.WaitForAssertion(() => Assert.NotNull(Input(app, "Bank Branch")));
        }

        [Fact]
        public async Task A_member_adds_a_bank_after_the_match_is_shown()
        {
            var app = await OpenDialog("M0001", "Member@123");
            Assert.Contains("Add Member Bank", app.Markup);
            // A member has no Member field; the record is saved under the signed-in member.
            Assert.Null(Input(app, "Member"));

            Fill(app, "Sita Sharma", "00101000001", "Nepal Bank Limited", "Bharatpur");
            Submit(app);
            See(app, "The provided bank details matched 100 %. Do you wish to Continue?");
            Submit(app);

            See(app, "Bank Added Successfully");
            app.WaitForAssertion(() => Assert.Empty(app.FindAll(".mud-dialog")));
            var saved = Store.MemberBankSetup.MemberBanks.Last();
            // The stored record takes branch 1 and bank 1 together with that bank's code and the
            // branch typed in.
            Assert.Equal(("M0001", 1, 1, "NEBLNPKA", "Bharatpur"), (saved.MemberId, saved.BranchId, saved.BankId.Value, saved.ConnectIPSBankCode, saved.BankBranch));
        }

        [Fact]
        public async Task Staff_of_type_1_pick_branch_and_member()
        {
            var app = await OpenDialog("approver", "Approver@123");

            Pick(app, "Branch", "Narayangarh Branch");
            Pick(app, "Member", "Hari Prasad Poudel");
            Fill(app, "Hari Prasad Poudel", "15200000004", "Rastriya Banijya Bank", "Narayangarh");
            Submit(app);
            See(app, "matched 100 %");
            Submit(app);

            See(app, "Bank Added Successfully");
            var saved = Store.MemberBankSetup.MemberBanks.Last();
            // The record is saved under the member and branch picked, not under the approver's
            // own.
            Assert.Equal(("M0004", 2, "15200000004"), (saved.MemberId, saved.BranchId, saved.AccountNumber));
        }

        [Fact]
        public async Task Each_missing_field_gives_its_own_message_and_nothing_is_saved()
        {
            var app = await OpenDialog("M0001", "Member@123");

            // Each submit reports only the first missing part: first the whole form, then holder
            // name, account number and bank, as each field is filled in turn.
            Submit(app);
            See(app, "Please Fill Up The Form Correctly !");
            Input(app, "Bank Branch").Change("Bharatpur");
            Submit(app);
            See(app, "Account Holder's Name Required !");
            Input(app, "Account Holder Name").Change("Sita Sharma");
            Submit(app);
            See(app, "AccountNumber Required !");
            Input(app, "Account Number").Change("00101000001");
            Submit(app);
            See(app, "Please Select Bank");

            // Only the one stored record remains, and the dialog is still open.
            Assert.Single(Store.MemberBankSetup.MemberBanks);
            Assert.NotNull(Input(app, "Bank Branch"));
        }

        [Fact]
        public async Task An_unknown_account_keeps_the_form_and_a_match_below_the_threshold_goes_back_to_it()
        {
            var app = await OpenDialog("staff", "Staff@123");
            Assert.NotNull(app.Find(".mud-dialog .mud-select .mud-disabled"));

            Pick(app, "Member", "Kamala Gurung");
            Fill(app, "Kamala Gurung", "02000000009", "Everest Bank", "Chitwan");
            Submit(app);
            // An account the check does not know is reported, and the form keeps its values.
            See(app, "Account not found");
            Input(app, "Account Number").Change("02000000005");
            Submit(app);
            See(app, "The provided bank details matched 67 %. Do you wish to Continue?");
            // Confirming a 67 % match is refused as below the threshold and returns to the form.
            Submit(app);

            See(app, "The match did not meet threshold. Please verify and try again.");
            app.WaitForAssertion(() => Assert.NotNull(Input(app, "Account Number")));
            Assert.Single(Store.MemberBankSetup.MemberBanks);
        }

        [Fact]
        public async Task A_bank_without_a_code_asks_and_saves_on_yes_and_cancel_returns_to_the_form()
        {
            var app = await OpenDialog("M0001", "Member@123");

            Fill(app, "Sita Sharma", "555", "Chitwan Co-operative Bank", "Bharatpur");
            Submit(app);
            See(app, "The provided Bank cannot be verified, do you wish to save anyway?");
            // Cancel on the warning returns to the form with the typed account number kept.
            app.FindAll(".mud-dialog button").Single(b => b.TextContent.Trim() == "Cancel").Click();
            app.WaitForAssertion(() => Assert.Equal("555", Input(app, "Account Number").GetAttribute("value")));
            Submit(app);
            See(app, "cannot be verified");
            Submit(app);

            See(app, "Bank Added Successfully");
            var saved = Store.MemberBankSetup.MemberBanks.Last();
            // A bank without a code is stored with BankId 5 and a null or empty code; both count
            // as empty here.
            Assert.Equal(("M0001", 5, ""), (saved.MemberId, saved.BankId.Value, saved.ConnectIPSBankCode ?? ""));
        }

        [Fact]
        public async Task With_the_check_off_Validate_saves_at_once_and_a_failed_save_shows_the_server_message()
        {
            // Switching the CHECK_BANK_VALIDATION setting to "0" skips the match step, so the
            // first submit goes straight to saving.
            Store.MemberBankSetup.Settings.Single(s => s.Name == "CHECK_BANK_VALIDATION").Value = "0";
            var app = await OpenDialog("staff", "Staff@123");

            Fill(app, "Sita Sharma", "00101000001", "Nepal Bank Limited", "Bharatpur");
            Submit(app);

            // No member was picked, so the server's refusal is shown and nothing is stored.
            See(app, "Member Not Found");
            Assert.Single(Store.MemberBankSetup.MemberBanks);
        }
    }
}
