/*
 * Drives the loan account page through bUnit and checks its rows, footer totals, per-loan dialogs,
 * print calls and Excel downloads against fixed figures. An approver picks a branch, branch staff
 * keep their own, and both then pick a member and press View; a signed-in member gets their own
 * loans at once. The helpers read a table's body rows as trimmed cell texts and open or close the
 * per-loan dialogs. Two tests change the shared Store first, a loan's approved amount or branch
 * 1's day close, and check what that does to the page.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using SelviNex.Client;
using SelviNex.Client.Shared.Dialogs;

namespace SelviNex.Tests
{
    public class LoanAccountsTests : PortalTest
    {

        /// <summary>
        /// Waits for the heading so callers start from a rendered page.
        /// </summary>
        private IRenderedComponent<App> OpenLoans()
        {
            var app = Open("/loanaccount");
            app.WaitForAssertion(() => Assert.Contains("Loan Account", app.Markup));
            return app;
        }

        private static async Task PickMember(IRenderedComponent<App> app, string text, string name)
        {
            // Only items of the open popover count, and the check passes only when exactly one
            // reads the whole name.
            TypeUntil(app, ".mud-autocomplete input", text, () => Assert.Single(app.FindAll(".mud-popover-open .mud-list-item"), e => e.TextContent == name));
            await app.FindAll(".mud-popover-open .mud-list-item").Single(e => e.TextContent == name).ClickAsync(new MouseEventArgs());
        }

        private static Task View(IRenderedComponent<App> app) => app.FindAll("button").Single(b => b.TextContent.Trim() == "View").ClickAsync(new MouseEventArgs());

        /// <summary>
        /// The default scope is the page's own table; tables inside dialogs need their own scope.
        /// </summary>
        private static List<string[]> Rows(IRenderedComponent<App> app, string scope = ".mud-main-content .mud-table-root") =>
            app.FindAll($"{scope} tbody tr").Select(r => r.QuerySelectorAll("td").Select(c => c.TextContent.Trim()).ToArray()).ToList();

        private static IElement Dialog(IRenderedComponent<App> app) => app.Find(".mud-dialog");

        /// <summary>
        /// Waiting until no dialog is left keeps the next step from finding the closing one.
        /// </summary>
        private static async Task CloseDialog(IRenderedComponent<App> app)
        {
            await app.Find(".mud-dialog button[title='Cancel']").ClickAsync(new MouseEventArgs());
            app.WaitForAssertion(() => Assert.Empty(app.FindAll(".mud-dialog")));
        }

        [Fact]
        public async Task Staff_pick_a_branch_and_a_member_and_view_the_loans_with_totals()
        {
            await SignIn("approver", "Approver@123");
            var app = OpenLoans();
            app.WaitForElement(".mud-select:not(.mud-autocomplete) .mud-input-control").Click();
            // Inside WaitForAssertion the click is tried again until the branch list has opened.
            app.WaitForAssertion(() => app.FindAll(".mud-popover-open .mud-list-item").Single(e => e.TextContent == "Narayangarh Branch").Click());

            await PickMember(app, "hari", "Hari Prasad Poudel");
            await View(app);

            app.WaitForAssertion(() => Assert.Equal(2, Rows(app).Count));
            Assert.Equal(new[] { "SN", "Loan Type", "Loan No", "Issued Amount", "Loan Times", "Approved Amount", "Outstanding Amount" }, app.FindAll(".mud-main-content .mud-table-root thead th").Take(7).Select(h => h.TextContent.Trim()));
            // Amounts use lakh grouping with two decimals. The footer gives the second loan:
            // 8,70,000 − 7,50,000 = 1,20,000 issued, 9,20,000 − 8,00,000 = 1,20,000 approved,
            // 8,10,000 − 6,90,000 = 1,20,000 outstanding.
            Assert.Equal(new[] { "1", "Housing Loan", "L-02-0001", "7,50,000.00", "", "8,00,000.00", "6,90,000.00" }, Rows(app)[0].Take(7));
            Assert.Equal(new[] { "2", "L-02-0002" }, new[] { Rows(app)[1][0], Rows(app)[1][2] });
            var footer = app.Find(".mud-main-content .mud-table-root tfoot").TextContent;
            Assert.Contains("Rs. 8,70,000.00", footer);
            Assert.Contains("Rs. 9,20,000.00", footer);
            Assert.Contains("Rs. 8,10,000.00", footer);

            // A second search starts the numbers and the totals again.
            await View(app);
            app.WaitForAssertion(() => Assert.Equal(new[] { "1", "2" }, Rows(app).Select(r => r[0])));
            Assert.Contains("Rs. 9,20,000.00", app.Find(".mud-main-content .mud-table-root tfoot").TextContent);
            // 18,40,000 is twice 9,20,000, the total if a second search added to the first.
            Assert.DoesNotContain("Rs. 18,40,000.00", app.Markup);
        }

        [Fact]
        public async Task Branch_staff_keep_their_branch_and_a_member_without_loans_gives_Data_Not_Found_and_no_rows_of_the_member_before()
        {
            await SignIn("staff", "Staff@123");
            var app = OpenLoans();
            // Staff cannot change the branch; typing "a" offers just these three members, in this
            // order.
            app.WaitForAssertion(() => Assert.True(app.Find(".mud-select:not(.mud-autocomplete) input").HasAttribute("disabled")));

            TypeUntil(app, ".mud-autocomplete input", "a", () => Assert.Equal(new[] { "Hari Prasad Poudel", "Kamala Gurung", "Bishnu Karki" }, app.FindAll(".mud-popover-open .mud-list-item").Select(e => e.TextContent)));

            await PickMember(app, "hari", "Hari Prasad Poudel");
            await View(app);
            app.WaitForAssertion(() => Assert.Equal(2, Rows(app).Count));

            await PickMember(app, "Bishnu", "Bishnu Karki");
            await View(app);
            // Bishnu Karki has no loans, and the two rows of Hari Prasad Poudel must be gone too.
            app.WaitForAssertion(() => Assert.Contains("Data Not Found", app.Markup));
            Assert.Empty(Rows(app));
        }

        [Fact]
        public async Task A_member_sees_their_own_loans_at_once_without_pickers()
        {
            await SignIn("M0001", "Member@123");
            var app = OpenLoans();

            // A member needs no View; the two chip buttons are Print and Export To Excel.
            app.WaitForAssertion(() => Assert.Equal(new[] { "L-01-0001", "L-01-0002", "L-01-0004" }, Rows(app).Select(r => r[2])));
            Assert.Empty(app.FindAll(".mud-select"));
            Assert.DoesNotContain(app.FindAll("button"), b => b.TextContent.Trim() == "View");
            Assert.Equal(2, app.FindAll(".mud-main-content .mud-chip button").Count);
            var footer = app.Find(".mud-main-content .mud-table-root tfoot").TextContent;
            Assert.Contains("Rs. 21,50,000.00", footer);
            Assert.Contains("Rs. 22,50,000.00", footer);
            Assert.Contains("Rs. 17,00,000.00", footer);
        }

        [Fact]
        public async Task Loans_without_an_approved_amount_leave_the_list_its_numbers_and_its_totals()
        {
            // The Store is changed before sign-in, so the page reads the loan with ApprovedAmt 0.
            Store.LoanAccounts.Loans.Single(l => l.LoanNo == "L-01-0002").ApprovedAmt = 0;
            await SignIn("M0001", "Member@123");
            var app = OpenLoans();

            // The rest are numbered 1 and 2 with no gap, and the totals fall by 2,50,000 issued,
            // 2,50,000 approved and 17,00,000 − 14,70,000 = 2,30,000 outstanding.
            app.WaitForAssertion(() => Assert.Equal(new[] { "1 L-01-0001", "2 L-01-0004" }, Rows(app).Select(r => $"{r[0]} {r[2]}")));
            var footer = app.Find(".mud-main-content .mud-table-root tfoot").TextContent;
            Assert.Contains("Rs. 19,00,000.00", footer);
            Assert.Contains("Rs. 20,00,000.00", footer);
            Assert.Contains("Rs. 14,70,000.00", footer);
        }

        [Fact]
        public async Task Each_loan_opens_its_disbursements_statement_and_projection_and_cancel_closes_them()
        {
            await SignIn("M0001", "Member@123");
            var app = OpenLoans();
            app.WaitForAssertion(() => Assert.Equal(3, Rows(app).Count));

            // The first Times button is the first row's, L-01-0001; its two disbursements add to
            // 5,00,000.
            app.Find("td[data-label='Times'] button").Click();
            app.WaitForAssertion(() => Assert.Contains("Loan Disbursement", Dialog(app).TextContent));
            Assert.Equal(new[] { "3,00,000.00", "2,00,000.00" }, Rows(app, "#PrintLoanDisbursment > table").Select(r => r[2]));
            Assert.Contains("Rs.5,00,000.00", Dialog(app).QuerySelector("table tfoot").TextContent);
            await CloseDialog(app);

            app.Find("button[title='View Statement']").Click();
            app.WaitForAssertion(() => Assert.Equal(6, Rows(app, ".mud-dialog .mud-table-root").Count));
            var statement = Rows(app, ".mud-dialog .mud-table-root");
            Assert.Equal(new[] { "Loan Disbursed", "Loan Repayment", "Loan Repayment", "Loan Disbursed", "Loan Repayment", "Loan Repayment" }, statement.Select(r => r[2]));
            // Column 9 of the last row is the balance: 5,00,000 less 1,30,000 leaves 3,70,000.
            Assert.Equal("3,70,000.00", statement[5][9]);
            var totals = Dialog(app).QuerySelector(".mud-table-root tfoot").TextContent;
            Assert.Contains("Rs.5,00,000.00", totals);
            Assert.Contains("Rs.1,30,000.00", totals);
            Assert.Contains("Rs.39,700.00", totals);
            await CloseDialog(app);

            app.Find("button[title='View Projection']").Click();
            app.WaitForAssertion(() => Assert.Contains("Loan Projection", Dialog(app).TextContent));
            var projection = Rows(app, "#PrintLoanProjection > table");
            // Rows count from 1 without gaps, the last one's column 6 reaches 0.00 and the footer
            // matches the 3,70,000 still owed.
            Assert.Equal(Enumerable.Range(1, projection.Count).Select(n => n.ToString()), projection.Select(r => r[0]));
            Assert.Equal("0.00", projection.Last()[6]);
            Assert.Contains("Rs.3,70,000.00", Dialog(app).QuerySelector("table tfoot").TextContent);
            await CloseDialog(app);
        }

        [Fact]
        public async Task Print_and_export_the_loans_and_a_loans_statement_and_projection()
        {
            await SignIn("M0001", "Member@123");
            var app = OpenLoans();
            app.WaitForAssertion(() => Assert.Equal(3, Rows(app).Count));

            await app.Find(".mud-main-content .mud-chip button[title='Print']").ClickAsync(new MouseEventArgs());
            // Js.Calls keeps every call of the test, so each later print adds one: two after the
            // statement, three after the projection.
            Assert.Equal("PrintHeader", Js.Calls.Single(c => c.Identifier == "Print").Args[0]);
            Assert.Contains("Loan Report", app.Find("#PrintHeader").TextContent);
            await app.Find(".mud-main-content .mud-chip button[title='Export To Excel']").ClickAsync(new MouseEventArgs());
            app.WaitForAssertion(() => Assert.Contains("Loan Accounts Exported", app.Markup));
            // The last download is the file just exported, named with a prefix, an underscore and
            // fourteen digits. The export holds four loans, L-01-0003 among them, while the table
            // shows three.
            var (name, rows) = Downloads().Last();
            Assert.Matches(@"^loanaccounts_\d{14}\.xlsx$", name);
            Assert.Equal(new[] { "L-01-0001", "L-01-0002", "L-01-0003", "L-01-0004" }, rows.Select(r => r["LoanNo"]));

            app.Find("button[title='View Statement']").Click();
            app.WaitForAssertion(() => Assert.Contains("Loan Statement Report", Dialog(app).TextContent));
            await Dialog(app).QuerySelector("button[title='Print']").ClickAsync(new MouseEventArgs());
            Assert.Equal(2, Js.Calls.Count(c => c.Identifier == "Print"));
            await app.Find(".mud-dialog button[title='Export To Excel']").ClickAsync(new MouseEventArgs());
            app.WaitForAssertion(() => Assert.Contains("Loan Statement Exported", app.Markup));
            (name, rows) = Downloads().Last();
            Assert.Matches(@"^loan statement_\d{14}\.xlsx$", name);
            Assert.Equal(6, rows.Count);
            await CloseDialog(app);

            app.Find("button[title='View Projection']").Click();
            app.WaitForAssertion(() => Assert.Contains("Loan Projection Report", Dialog(app).TextContent));
            var shown = Rows(app, "#PrintLoanProjection > table").Count;
            await Dialog(app).QuerySelector("button[title='Print']").ClickAsync(new MouseEventArgs());
            Assert.Equal(3, Js.Calls.Count(c => c.Identifier == "Print"));
            await app.Find(".mud-dialog button[title='Export To Excel']").ClickAsync(new MouseEventArgs());
            app.WaitForAssertion(() => Assert.Contains("Loan Projection Exported", app.Markup));
            (name, rows) = Downloads().Last();
            Assert.Matches(@"^loan projection_\d{14}\.xlsx$", name);
            // The projection export must hold as many rows as the dialog shows.
            Assert.Equal(shown, rows.Count);
        }

        [Fact]
        public async Task A_day_close_date_other_than_the_operating_date_blocks_the_page_and_OK_signs_out()
        {
            // Here the day close moves before sign-in, while the installment test moves it after.
            Store.DayClose[1] = Store.OperatingDate.AddDays(-1);
            await SignIn("M0001", "Member@123");
            var app = OpenLoans();

            app.WaitForAssertion(() => Assert.Contains("CBS and eBanking are not in Same Date.Please Login Again...", app.Markup));
            var dialog = app.FindComponent<ValidateDayClose>().Instance;
            Assert.Equal("U3", dialog.CurrentUserId);
            Assert.NotNull(dialog.HubConnection);
            Assert.Empty(app.FindAll(".mud-main-content .mud-table-root"));
            // Find throws when nothing matches, so this checks that the spinner stays where the
            // table would be.
            app.Find(".mud-main-content .mud-progress-circular");
            app.FindAll(".mud-dialog button").Single(b => b.TextContent.Trim() == "OK").Click();

            // OK signs out: the app goes to /login with session storage emptied.
            app.WaitForAssertion(() => Assert.EndsWith("/login", Navigation.Uri));
            Assert.Empty(Js.SessionStorage);
        }
    }
}
