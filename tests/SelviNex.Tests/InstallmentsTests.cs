/*
 * Drives the installment pages and the loan payment request modal through bUnit, signed in against
 * the shared Store, and checks the figures each page shows against values worked out from the same
 * Store rows or from InstallmentsApi.CurrentDues. The page tests open a route, wait for the
 * markup, then press Print and Export To Excel and check the recorded JS calls and downloads. The
 * modal tests render MudBlazor's providers themselves, show LoanPaymentRequestModal through
 * IDialogService with a pay limit and a loan list, act on its table rows and read the data the
 * dialog closes with. The last test moves branch 1's day close and expects every page to stop at
 * the sign-out dialog.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using SelviNex.Application.Requests.LoanRequestModel;
using SelviNex.Application.Responses.Installments;
using SelviNex.Client.Pages.LoanPaymentRequest;
using SelviNex.Server.Api;
using SelviNex.Shared.Settings;

namespace SelviNex.Tests
{
    public class InstallmentsTests : PortalTest
    {
        /// <summary>
        /// Keeps the first seven characters of the year-month-day string that
        /// ConvertNE.ConvertEToNWithDash gives, the year and month that the installment headings
        /// print.
        /// </summary>
        private static string BsMonth(DateTime date) => ConvertNE.ConvertEToNWithDash(date).Substring(0, 7);

        /// <summary>Types the name in the member box until it is offered, then picks it.</summary>
        private static void PickMember(IRenderedFragment app, string name)
        {
            // The offers arrive only after typing, so the click waits until an offered item holds
            // the name.
            TypeUntil(app, ".mud-autocomplete input", name, () => Assert.Contains(app.FindAll(".mud-list-item"), i => i.TextContent.Contains(name)));
            app.FindAll(".mud-list-item").First(i => i.TextContent.Contains(name)).Click();
        }

        private void AssertDownload(string prefix)
        {
            // Single: exactly one file must have been downloaded in the test, named with the
            // prefix and an underscore, and it must hold rows.
            var (fileName, rows) = Downloads().Single();
            Assert.StartsWith(prefix + "_", fileName);
            Assert.NotEmpty(rows);
        }

        [Fact]
        public async Task A_member_sees_their_current_installment_at_once_and_prints_and_exports_it()
        {
            await SignIn("M0001", "Member@123");
            var app = Open("/CurrentInstallment");

            // No View is pressed, because a member's dues load at once; the last check of this
            // block makes sure no View button is rendered.
            app.WaitForAssertion(() => Assert.Contains("L-01-0002", app.Markup));
            Assert.Contains($"Current Installment({BsMonth(Store.OperatingDate)})", app.Markup);
            Assert.Contains("Current Installment Report", app.Markup);
            // A row's shown amount is principal plus interest plus overdue principal plus fine;
            // the grand total after "Rs. " is that sum over all of M0001's dues.
            var dues = InstallmentsApi.CurrentDues(Store, "M0001");
            var row = dues.Single(d => d.LoanNo == "L-01-0002");
            Assert.Contains(Rs(row.Principal + row.Interest + row.OverduePrincipal + row.Fine), app.Markup);
            Assert.Contains("Rs. " + Rs(dues.Sum(d => d.Principal + d.Interest + d.OverduePrincipal + d.Fine)), app.Markup);
            Assert.DoesNotContain(app.FindAll("button"), b => b.TextContent.Trim() == "View");

            app.Find("button[title='Print']").Click();
            // This page prints two element ids, header first, while the next installment page
            // passes only the header.
            app.WaitForAssertion(() => Assert.Contains(Js.Calls, c => c.Identifier == "Print" && c.Args.SequenceEqual(new object[] { "PrintHeader", "PrintCurrentInstallment" })));
            app.Find("button[title='Export To Excel']").Click();
            app.WaitForAssertion(() => AssertDownload("currentinstallmentlist"));
            app.WaitForAssertion(() => Assert.Contains("Current Installment List Exported", app.Markup));
        }

        [Fact]
        public async Task Staff_pick_a_member_of_their_branch_for_the_next_installment_and_print_and_export_it()
        {
            await SignIn("staff", "Staff@123");
            var app = Open("/NextInstallment");

            // The heading names the month after the operating date; the branch select is disabled
            // because staff keep their own branch.
            app.WaitForAssertion(() => Assert.Contains($"Next Installments ({BsMonth(Store.OperatingDate.AddMonths(1))})", app.Markup));
            app.WaitForAssertion(() => Assert.True(app.Find(".mud-select input").HasAttribute("disabled")));
            PickMember(app, "Hari Prasad Poudel");
            app.FindAll("button").Single(b => b.TextContent.Trim() == "View").Click();

            app.WaitForAssertion(() => Assert.Contains("L-02-0002", app.Markup));
            Assert.DoesNotContain("L-02-0004", app.Markup);
            var loan = Store.Installments.Loans.Single(l => l.LoanNo == "L-02-0002");
            // Interest is charged for one month at Rate percent a year on the principal left after
            // the overdue and this month's principal, rounded to two places. With Balance 100000,
            // OverduePrincipal 0, MonthlyPrincipal 10000, Rate 12 and Fine 0: 90000 × 12 / 1200 =
            // 900, so 10900 is shown.
            var remaining = loan.Balance - loan.OverduePrincipal - loan.MonthlyPrincipal;
            Assert.Contains(Rs(Math.Round(remaining * loan.Rate / 1200, 2) + loan.MonthlyPrincipal + loan.Fine), app.Markup);

            app.Find("button[title='Print']").Click();
            app.WaitForAssertion(() => Assert.Contains(Js.Calls, c => c.Identifier == "Print" && c.Args.SequenceEqual(new object[] { "PrintHeader" })));
            Assert.Contains("Next Installment Report", app.Markup);
            app.Find("button[title='Export To Excel']").Click();
            app.WaitForAssertion(() => AssertDownload("nextinstallmentlist"));
            app.WaitForAssertion(() => Assert.Contains("Next Installment List Exported", app.Markup));
        }

        [Fact]
        public async Task The_monthly_loan_statement_shows_the_preset_month_and_its_receipts_with_their_total_and_prints_them()
        {
            await SignIn("M0001", "Member@123");
            var app = Open("/MonthlyLoanStatement");

            app.WaitForAssertion(() => Assert.Contains("View", app.Markup));
            // The month picker is preset from the clock, not the operating date; the month is
            // parsed to drop a leading zero.
            var now = ConvertNE.ConvertEToNWithDash(DateTime.Now).Split('-');
            app.WaitForAssertion(() => Assert.Equal(new[] { now[0], int.Parse(now[1]).ToString() }, app.FindAll(".mud-select-input").Select(i => i.GetAttribute("value")).Where(v => !string.IsNullOrEmpty(v))));
            app.FindAll("button").Single(b => b.TextContent.Trim() == "View").Click();

            app.WaitForAssertion(() => Assert.Contains("Loan Collection Receipt", app.Markup));
            app.WaitForAssertion(() => Assert.Contains("Compulsory Saving", app.Markup));
            var loans = Store.Installments.Loans.Where(l => l.MemberId == "M0001").Select(l => l.LoanNo).ToList();
            // Day 0 receipts are dated on the operating date; each adds principal, interest and
            // fine less rebate.
            var paid = Store.Installments.Receipts.Where(r => r.Day == 0 && loans.Contains(r.LoanNo)).ToList();
            Assert.Contains("Rs." + Rs(paid.Sum(r => r.Principal + r.Interest + r.Fine - r.Rebate)), app.Markup);
            Assert.Contains(ConvertNE.ConvertEToNWithDash(Store.OperatingDate), app.Markup);
            Assert.Contains("NextpayMent Date", app.Markup);

            app.Find("button[title='Print']").Click();
            app.WaitForAssertion(() => Assert.Contains(Js.Calls, c => c.Identifier == "Print"));
        }

        /// <summary>
        /// Waiting for L-01-0001 makes sure M0001's dues have loaded before a test acts on the
        /// modal.
        /// </summary>
        private async Task<(IRenderedFragment Host, IDialogReference Dialog)> ShowModal(decimal validAmount, List<CurrentInstallmentList> loanList)
        {
            await SignIn("M0001", "Member@123");
            var host = Render(b =>
            {
                b.OpenComponent<MudPopoverProvider>(0);
                b.CloseComponent();
                b.OpenComponent<MudSnackbarProvider>(1);
                b.CloseComponent();
                b.OpenComponent<MudDialogProvider>(2);
                b.CloseComponent();
            });
            var parameters = new DialogParameters
            {
                { nameof(LoanPaymentRequestModal.ValidAmount), validAmount },
                { nameof(LoanPaymentRequestModal.LoanList), loanList },
                { nameof(LoanPaymentRequestModal.loanRequestModel), new LoanRequestModel() },
                { nameof(LoanPaymentRequestModal.AdditionalLoanRequestModel), new AdditionalLoanRequestModel() },
            };
            var dialog = await host.InvokeAsync(() => Services.GetRequiredService<IDialogService>().ShowAsync<LoanPaymentRequestModal>("Loan Payment", parameters));
            host.WaitForAssertion(() => Assert.Contains("L-01-0001", host.Markup));
            return (host, dialog);
        }

        /// <summary>
        /// The row index counts tbody rows from the top; the checkbox ticks the row and the other
        /// input takes its amount.
        /// </summary>
        private static void Tick(IRenderedFragment host, int row) => Retry(() => host.FindAll("tbody tr")[row].QuerySelector("input[type='checkbox']").Change(true));

        private static void Type(IRenderedFragment host, int row, string amount) => Retry(() => host.FindAll("tbody tr")[row].QuerySelector("input:not([type='checkbox'])").Change(amount));

        /// <summary>Acts again when a render came between finding the element and acting on it.</summary>
        private static void Retry(Action action)
        {
            // Failures are caught only while tries is below five, so at most six attempts are made
            // before the exception reaches the test.
            for (var tries = 0; ; tries++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Bunit.Rendering.UnknownEventHandlerIdException) when (tries < 5)
                {
                }
            }
        }

        [Fact]
        public async Task The_payment_request_modal_lists_the_dues_keeps_the_limit_and_returns_the_rows_on_add()
        {
            var (host, dialog) = await ShowModal(20000m, new List<CurrentInstallmentList>());

            Assert.Contains("You can Pay Amount Upto Rs.20000", host.Markup);
            Assert.Contains("173000", host.Markup);
            Tick(host, 0);
            // With the 20000 limit, 15000 in the ticked first row leaves 5000, which the modal
            // then shows.
            Type(host, 0, "15000");
            host.WaitForAssertion(() => Assert.Contains("You can Pay Amount Upto Rs.5000", host.Markup));
            host.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

            var result = await dialog.Result;
            var rows = Assert.IsType<List<CurrentInstallmentList>>(result.Data);
            // Every listed due comes back, so the untouched second row returns 0.
            Assert.Equal(new[] { 15000m, 0m }, rows.Select(r => r.Amount));
            Assert.True(rows[0].IsChecked);
        }

        [Fact]
        public async Task Amounts_above_a_rows_balance_or_the_limit_are_reset_with_Insufficient_Balance()
        {
            var (host, dialog) = await ShowModal(20000m, new List<CurrentInstallmentList>());
            Tick(host, 0);
            Tick(host, 1);

            // 400000 is above both the limit and the row's balance.
            Type(host, 0, "400000");
            host.WaitForAssertion(() => Assert.Contains("Insufficient Balance", host.Markup));
            Type(host, 0, "15000");
            // Only 5000 of the limit is left after 15000, so 8000 is refused and the second row
            // ends at 0.
            Type(host, 1, "8000");
            host.WaitForAssertion(() => Assert.Contains("You can Pay Amount Upto Rs.5000", host.Markup));
            host.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

            var rows = Assert.IsType<List<CurrentInstallmentList>>((await dialog.Result).Data);
            Assert.Equal(new[] { 15000m, 0m }, rows.Select(r => r.Amount));
        }

        [Fact]
        public async Task Opened_with_an_earlier_choice_the_modal_shows_Update_and_Cancel_returns_that_choice()
        {
            // A non-empty list is an earlier choice, so the modal shows Update in place of Add.
            var earlier = InstallmentsApi.CurrentDues(Store, "M0001");
            earlier[1].IsChecked = true;
            earlier[1].Amount = 900m;
            var (host, dialog) = await ShowModal(1000m, earlier);

            Assert.Contains("Update", host.Markup);
            Assert.DoesNotContain(">Add<", host.Markup);
            host.FindAll("button").Single(b => b.TextContent.Trim() == "Cancel").Click();

            // Cancel returns CancelInstallments rows carrying the loan numbers, amounts and ticks
            // the modal was opened with.
            var returned = Assert.IsType<List<CancelInstallments>>((await dialog.Result).Data);
            Assert.Equal(earlier.Select(e => (e.LoanNo, e.Amount, e.IsChecked)), returned.Select(r => (r.LoanNo, r.Amount, r.IsChecked)));
        }

        [Fact]
        public async Task The_three_pages_stop_at_the_sign_out_dialog_when_the_branch_day_close_differs()
        {
            await SignIn("M0001", "Member@123");
            // Store.Load set every branch's day close to the operating date; one day back makes
            // branch 1 differ.
            Store.DayClose[1] = Store.OperatingDate.AddDays(-1);

            foreach (var (url, title) in new[] { ("/CurrentInstallment", "Current Installment("), ("/NextInstallment", "Next Installments ("), ("/MonthlyLoanStatement", "Monthly Loan Statement") })
            {
                var app = Open(url);
                app.WaitForAssertion(() => Assert.Contains("CBS and eBanking are not in Same Date", app.Markup));
                Assert.Contains(title, app.Markup);
                var dialog = app.FindComponent<SelviNex.Client.Shared.Dialogs.ValidateDayClose>().Instance;
                Assert.Equal("U3", dialog.CurrentUserId);
                Assert.NotNull(dialog.HubConnection);
                Assert.DoesNotContain("L-01-0001", app.Markup);
                Assert.Empty(app.FindAll("button[title='Print']"));
                // Each page is disposed before the next opens, so the next checks do not see this
                // page's dialog.
                DisposeComponents();
            }
        }
    }
}
