/*
 * Drives the saving accounts page and its statement dialog through the rendered App, checking
 * rows, totals, date ranges, print and export. OpenAs signs in and opens the page. Members see
 * their accounts at once; staff pick a member, and approvers pick a branch first. Statement opens
 * a row's statement dialog, and the dialog tests then change the period radio or type BS dates
 * into its two boxes and press View to reload. The expected figures are fixed amounts and BS dates
 * from Store day offsets, so they hold only with the data the server holds.
 */
using AngleSharp.Dom;
using Bunit;
using SelviNex.Client;
using SelviNex.Shared.Settings;
using System.Text.RegularExpressions;

namespace SelviNex.Tests
{
    public class SavingAccountsTests : PortalTest
    {

        private async Task<IRenderedComponent<App>> OpenAs(string userName, string password)
        {
            await SignIn(userName, password);
            var app = Open("/savingaccount");
            // The Print button counts as the sign that the page has rendered; data may still be
            // loading, so later checks wait as well.
            app.WaitForAssertion(() => Assert.NotEmpty(app.FindAll("button[title='Print']")));
            return app;
        }

        /// <summary>Waits for the element with that text to show, then clicks it.</summary>
        private static void Click(IRenderedComponent<App> app, string selector, string text = null)
        {
            // A null text matches any element under the selector, so the first one found is
            // clicked.
            app.WaitForAssertion(() => Assert.Contains(app.FindAll(selector), e => text == null || e.TextContent.Trim() == text));
            app.FindAll(selector).First(e => text == null || e.TextContent.Trim() == text).Click();
        }

        /// <summary>
        /// The trimmed texts of the open popover's items, in order.
        /// </summary>
        private static string[] Items(IRenderedComponent<App> app) =>
            app.FindAll(".mud-popover-open .mud-list-item").Select(i => i.TextContent.Trim()).ToArray();

        /// <summary>Types into the Member box until it offers exactly <paramref name="offered"/>, and picks the first.</summary>
        private static void PickMember(IRenderedComponent<App> app, string typed, params string[] offered)
        {
            // Waits for the member box to exist before typing into it.
            app.WaitForAssertion(() => Assert.NotEmpty(app.FindAll(".mud-autocomplete input")));
            // Equal requires exactly these names in this order, not just that they are present.
            TypeUntil(app, ".mud-autocomplete input", typed, () => Assert.Equal(offered, Items(app)));
            Click(app, ".mud-popover-open .mud-list-item", offered[0]);
        }

        /// <summary>
        /// The trimmed text of one cell, by zero-based index, from every row the selector finds.
        /// </summary>
        private static string[] Column(IRenderedComponent<App> app, string rows, int cell) =>
            app.FindAll(rows).Select(r => r.Children[cell].TextContent.Trim()).ToArray();

        /// <summary>
        /// row is a zero-based index into the statement buttons.
        /// </summary>
        private static IRenderedComponent<App> Statement(IRenderedComponent<App> app, int row)
        {
            app.WaitForAssertion(() => Assert.NotEmpty(app.FindAll("button[title='View Saving Statememt']")));
            app.FindAll("button[title='View Saving Statememt']")[row].Click();
            // The dialog counts as open once its text shows the Since 6 Months option.
            app.WaitForAssertion(() => Assert.Contains("Since 6 Months", app.Find(".mud-dialog").TextContent));
            return app;
        }

        /// <summary>
        /// Only the rows of the table inside the dialog, so the page's own table is never counted.
        /// </summary>
        private const string StatementRows = ".mud-dialog tbody.mud-table-body tr";


        [Fact]
        public async Task A_member_sees_their_own_accounts_and_totals_at_once()
        {
            var app = await OpenAs("M0001", "Member@123");

            // Column 2 holds the account number and column 3 the balance.
            app.WaitForAssertion(() => Assert.Equal(new[] { "CS-01-0001", "VS-01-0001", "KS-01-0001" }, Column(app, "#table tbody tr", 2)));
            Assert.Equal(new[] { "18,680.71", "32,167.81", "28,030.56" }, Column(app, "#table tbody tr", 3));
            Assert.Equal(new[] { "3", "Child Saving", "KS-01-0001", "28,030.56", "1,000.00", "285.86" },
                app.FindAll("#table tbody tr")[2].Children.Take(6).Select(c => c.TextContent.Trim()));
            // The first footer total is the sum of the balances: 18,680.71 + 32,167.81 + 28,030.56
            // = 78,879.08.
            var footer = app.Find("#table tfoot").TextContent;
            Assert.Contains("Rs. 78,879.08", footer);
            Assert.Contains("Rs. 1,600.00", footer);
            Assert.Contains("Rs. 1,072.72", footer);
            // A member gets no member box.
            Assert.Empty(app.FindAll(".mud-autocomplete"));
        }

        [Fact]
        public async Task Branch_staff_pick_a_member_of_their_branch_and_view()
        {
            var app = await OpenAs("staff", "Staff@123");
            // The branch select is disabled for branch staff, so only the member can be chosen.
            Assert.True(app.Find(".mud-select input").HasAttribute("disabled"));

            PickMember(app, "hari", "Hari Prasad Poudel");
            Click(app, "button", "View");

            app.WaitForAssertion(() => Assert.Equal(new[] { "CS-02-0004", "VS-02-0004", "KS-02-0004" }, Column(app, "#table tbody tr", 2)));
            Assert.Contains("Rs. 60,277.49", app.Find("#table tfoot").TextContent);
            Assert.Contains("Rs. 829.61", app.Find("#table tfoot").TextContent);
        }

        [Fact]
        public async Task Other_staff_pick_a_branch_whose_members_then_load_and_each_view_recounts_the_rows()
        {
            var app = await OpenAs("approver", "Approver@123");
            Click(app, ".mud-select .mud-input-control");
            Click(app, ".mud-popover-open .mud-list-item", "Narayangarh Branch");

            // Typing k must offer exactly Kamala Gurung, then Bishnu Karki; the first is picked.
            PickMember(app, "k", "Kamala Gurung", "Bishnu Karki");
            Click(app, "button", "View");
            app.WaitForAssertion(() => Assert.Equal(new[] { "CS-02-0005", "VS-02-0005" }, Column(app, "#table tbody tr", 2)));

            // A second View for the same member must replace the rows, not add to them: serial
            // numbers restart at 1 and stop at 2.
            Click(app, "button", "View");
            app.WaitForAssertion(() => Assert.Equal(new[] { "1", "2" }, Column(app, "#table tbody tr", 0)));
            Assert.Contains("Rs. 71,090.77", app.Find("#table tfoot").TextContent);
        }

        [Fact]
        public async Task The_statement_opens_for_the_last_30_days_and_since_6_months_reloads_on_view()
        {
            // Index 1 opens the second row's statement; its header names Voluntary Saving.
            var app = Statement(await OpenAs("M0001", "Member@123"), 1);

            // The default is the last 30 days: movements at 21, 20 and 3 days back, and the last
            // balance equals the 32,167.81 shown on the page.
            app.WaitForAssertion(() => Assert.Equal(new[] { Bs(-21), Bs(-20), Bs(-3) }, Column(app, StatementRows, 0)));
            Assert.Equal("32,167.81", Column(app, StatementRows, 4).Last());
            Assert.Contains("Voluntary Saving", app.Find(".mud-dialog #PrintHeader").TextContent);

            // Picking the second radio does not reload by itself; the rows change only on View.
            app.FindAll(".mud-dialog input[type='radio']")[1].Click();
            Assert.Equal(3, app.FindAll(StatementRows).Count);
            Click(app, ".mud-dialog button", "View");

            // Six months gives 12 rows, shown ten per page. The first is 137 days back, and the
            // header's From date is the operating date less six months.
            app.WaitForAssertion(() => Assert.Contains("1-10 of 12", app.Find(".mud-dialog .mud-table-pagination").TextContent));
            Assert.Equal(Bs(-137), Column(app, StatementRows, 0).First());
            var printed = app.Find(".mud-dialog #PrintHeader").TextContent;
            Assert.Contains($"From: {ConvertNE.ConvertEToNWithDash(Store.OperatingDate.AddMonths(-6))} To: {Bs(0)}", printed);

            // Going back to the first radio and pressing View restores the 30-day rows.
            app.FindAll(".mud-dialog input[type='radio']")[0].Click();
            Click(app, ".mud-dialog button", "View");
            app.WaitForAssertion(() => Assert.Equal(new[] { Bs(-21), Bs(-20), Bs(-3) }, Column(app, StatementRows, 0)));
        }

        [Fact]
        public async Task Typed_dates_reload_the_statement_for_that_range_with_both_ends_included_and_earlier_movements_in_the_balance()
        {
            // Index 2 opens the statement of the third row, KS-01-0001 for this member.
            var app = Statement(await OpenAs("M0001", "Member@123"), 2);
            app.WaitForAssertion(() => Assert.Equal(3, app.FindAll(StatementRows).Count));

            // Dates are typed as BS text with slashes: from 61 to 19 days back.
            app.FindAll(".mud-dialog input[placeholder='YY/MM/DD']")[0].Change(ConvertNE.ConvertEToN(Store.Day(-61)));
            app.FindAll(".mud-dialog input[placeholder='YY/MM/DD']")[1].Change(ConvertNE.ConvertEToN(Store.Day(-19)));
            Click(app, ".mud-dialog button", "View");

            // Movements on both end days show, so neither end of the range is dropped.
            app.WaitForAssertion(() => Assert.Equal(new[] { Bs(-61), Bs(-19) }, Column(app, StatementRows, 0)));
            Assert.Equal(new[] { "2,600.00", "3,900.00" }, Column(app, StatementRows, 2));
            Assert.Equal(new[] { "", "" }, Column(app, StatementRows, 3));
            // The second balance is the first less 3,900.00 (28,330.56 − 3,900.00 = 24,430.56), so
            // the first balance already includes the movements from before the range.
            Assert.Equal(new[] { "28,330.56", "24,430.56" }, Column(app, StatementRows, 4));
        }

        [Fact]
        public async Task A_range_with_no_movements_shows_no_rows()
        {
            // M0004's first statement has no movements from 400 to 370 days back.
            var app = Statement(await OpenAs("M0004", "Member@123"), 0);
            app.WaitForAssertion(() => Assert.Equal(3, app.FindAll(StatementRows).Count));

            app.FindAll(".mud-dialog input[placeholder='YY/MM/DD']")[0].Change(ConvertNE.ConvertEToN(Store.Day(-400)));
            app.FindAll(".mud-dialog input[placeholder='YY/MM/DD']")[1].Change(ConvertNE.ConvertEToN(Store.Day(-370)));
            Click(app, ".mud-dialog button", "View");

            // Both checks must hold in the same pass; the From/To check below confirms the header
            // is for the new range.
            app.WaitForAssertion(() =>
            {
                Assert.NotEmpty(app.FindAll(".mud-dialog #PrintHeader"));
                Assert.Empty(app.FindAll(StatementRows));
            });
            Assert.Contains($"From: {Bs(-400)} To: {Bs(-370)}", app.Find(".mud-dialog #PrintHeader").TextContent);
        }

        [Fact]
        public async Task A_reload_the_server_refuses_shows_its_message_and_no_rows_of_the_range_before()
        {
            var app = Statement(await OpenAs("M0001", "Member@123"), 2);
            app.WaitForAssertion(() => Assert.Equal(3, app.FindAll(StatementRows).Count));
            // Removing the member's accounts from the server's Store makes the next reload fail.
            Store.SavingAccounts.Accounts.RemoveAll(a => a.MemberId == "M0001");

            app.FindAll(".mud-dialog input[placeholder='YY/MM/DD']")[0].Change(ConvertNE.ConvertEToN(Store.Day(-61)));
            Click(app, ".mud-dialog button", "View");

            // The server's message shows, and the three rows from before are cleared rather than
            // kept.
            app.WaitForAssertion(() => Assert.Contains("Account not found", app.Markup));
            Assert.Empty(app.FindAll(StatementRows));
        }

        [Fact]
        public async Task The_accounts_print_and_export_with_their_rows()
        {
            var app = await OpenAs("M0004", "Member@123");
            Click(app, "button[title='Print']");

            // Print gets exactly one argument, the id of the section to print.
            Assert.Contains(Js.Calls, c => c.Identifier == "Print" && c.Args.SequenceEqual(new object[] { "PrintHeader" }));
            var report = app.Find("#PrintHeader");
            Assert.Contains("Saving Report", report.TextContent);
            // In each row of the print section, cell 1 is the product name and cell 2 the balance.
            Assert.Equal(new[] { "Compulsory Saving", "Voluntary Saving", "Child Saving" }, report.QuerySelectorAll("tbody tr").Select(r => r.Children[1].TextContent));
            Assert.Equal("6,956.93", report.QuerySelectorAll("tbody tr")[2].Children[2].TextContent);

            app.Find("button[title='Export To Excel']").Click();
            app.WaitForAssertion(() => Assert.Contains("Saving Accounts Exported", app.Markup));
            var (fileName, rows) = Downloads().Single();
            Assert.Matches(new Regex(@"^savingaccountlist_\d{14}\.xlsx$"), fileName);
            // The sheet's AccountNo column follows the order shown on the page.
            Assert.Equal(new[] { "CS-02-0004", "VS-02-0004", "KS-02-0004" }, rows.Select(r => (string)r["AccountNo"]));
        }

        [Fact]
        public async Task The_statement_prints_exports_and_cancels()
        {
            var app = Statement(await OpenAs("M0001", "Member@123"), 2);
            app.WaitForAssertion(() => Assert.Equal(3, app.FindAll(StatementRows).Count));

            app.Find(".mud-dialog button[title='Print']").Click();
            Assert.Contains(Js.Calls, c => c.Identifier == "Print" && c.Args.SequenceEqual(new object[] { "PrintHeader" }));
            var report = app.Find(".mud-dialog #PrintHeader").TextContent;
            Assert.Contains("Saving Statement Report", report);
            // The header line gives the member id, account, product and the default 30-day range,
            // separated by three spaces.
            Assert.Contains($"M0001   KS-01-0001   Child Saving   From: {Bs(-30)} To: {Bs(0)}", report);

            app.Find(".mud-dialog button[title='Export To Excel']").Click();
            app.WaitForAssertion(() => Assert.Contains("Saving Statement Exported", app.Markup));
            var (fileName, rows) = Downloads().Single();
            Assert.Matches(new Regex(@"^saving statement_\d{14}\.xlsx$"), fileName);
            // The exported SystemDate column lists movements at 19, 8 and 6 days back.
            Assert.Equal(new[] { Bs(-19), Bs(-8), Bs(-6) }, rows.Select(r => (string)r["SystemDate"]));

            // Cancel closes the dialog entirely.
            app.Find(".mud-dialog button[title='Cancel']").Click();
            app.WaitForAssertion(() => Assert.Empty(app.FindAll(".mud-dialog")));
        }
    }
}
