/*
 * Drives the loan payment request list through bUnit as an approver, a branch staff user and a
 * member, and checks the rendered table, the request dialog, the printed report and the shared
 * Store. OpenList signs in, opens the list route and waits until rows render. The helpers then
 * read cells by child index (1 = member id, 6 = requested amount, 8 = status), pick from
 * dropdowns, open a row's dialog and answer a confirmation. Several tests change Store directly
 * before acting, so that the server's reply differs, and then check both the markup and the stored
 * record.
 */
using Bunit;
using SelviNex.Client;
using SelviNex.Server.Api;

namespace SelviNex.Tests
{
    public class LoanPaymentRequestsTests : PortalTest
    {
        /// <summary>
        /// Blocks until the table has at least one body row, so callers can read Rows at once; a
        /// signed-in user with no listed requests makes this time out.
        /// </summary>
        private async Task<IRenderedComponent<App>> OpenList(string userName, string password)
        {
            await SignIn(userName, password);
            var app = Open("/viewloanaccount");
            app.WaitForAssertion(() => Assert.NotEmpty(Rows(app)));
            return app;
        }

        /// <summary>
        /// FindAll runs anew on each call, so row indexes always refer to the latest render.
        /// </summary>
        private static List<AngleSharp.Dom.IElement> Rows(IRenderedComponent<App> app) =>
            app.FindAll("#PrintLoanAccount .mud-table-body tr").ToList();

        /// <summary>Client_Id, Requested Amount and Status of each listed request.</summary>
        private static string[] Listed(IRenderedComponent<App> app) =>
            Rows(app).Select(r => $"{r.Children[1].TextContent} {r.Children[6].TextContent} {r.Children[8].TextContent}").ToArray();

        /// <summary>
        /// Matches the trimmed text exactly and throws through First when nothing matches, which is
        /// what lets callers wrapped in WaitForAssertion retry.
        /// </summary>
        private static void Click(IRenderedComponent<App> app, string selector, string text) =>
            app.FindAll(selector).First(e => e.TextContent.Trim() == text).Click();

        /// <summary>
        /// dropdown is the zero-based position among the page's .mud-select controls; in the
        /// approver tests 0 is the status filter and 1 the branch filter.
        /// </summary>
        private static void Pick(IRenderedComponent<App> app, int dropdown, string item)
        {
            // The list items exist only after the popover opens, so opening and choosing are two
            // separate waits.
            app.WaitForAssertion(() => app.FindAll(".mud-select .mud-input-control")[dropdown].Click());
            app.WaitForAssertion(() => Click(app, ".mud-popover-open .mud-list-item", item));
        }

        /// <summary>Clicks the eye icon of the request's row and waits for the dialog's tables.</summary>
        private static void OpenRequest(IRenderedComponent<App> app, string memberId, decimal amount)
        {
            // Both member id and formatted amount must match, since one member can have several
            // requests: M0001 is listed twice for the approver.
            app.WaitForAssertion(() => Rows(app).First(r => r.Children[1].TextContent == memberId && r.Children[6].TextContent == Rs(amount))
                .QuerySelector("button[title='View']").Click());
            // The dialog counts as loaded only once its installments section is shown, not merely
            // when the dialog element exists.
            app.WaitForAssertion(() => Assert.Contains("Current Installments", app.Find(".mud-dialog").TextContent));
        }

        /// <summary>
        /// The confirmation question shows its buttons inside .mud-dialog as well, so answer must
        /// be the exact text of one of them, such as Confirm or Cancel.
        /// </summary>
        private static void Confirm(IRenderedComponent<App> app, string button, string question, string answer)
        {
            Click(app, ".mud-dialog button", button);
            app.WaitForAssertion(() => Assert.Contains(question, app.Markup));
            Click(app, ".mud-dialog button", answer);
        }

        [Fact]
        public async Task Status_branch_member_and_date_range_narrow_the_list_and_Print_prints_it()
        {
            var app = await OpenList("approver", "Approver@123");
            // With no filter applied, the approver sees the requests of every branch, in this
            // order.
            Assert.Equal(new[] { "M0001", "M0002", "M0001", "M0003" }, Rows(app).Select(r => r.Children[1].TextContent));
            Assert.Contains("M0001 6,000.00 Approved / Paid", Listed(app));

            Pick(app, 0, "Pending");
            Pick(app, 1, "Narayangarh Branch");
            // View reloads the list using the status and branch chosen above.
            Click(app, "button", "View");
            // All three rows left are pending requests of the chosen branch.
            app.WaitForAssertion(() => Assert.Equal(new[] { "M0004 5,500.00 Pending / UnPaid", "M0004 12,000.00 Pending / UnPaid", "M0006 2,500.00 Pending / UnPaid" }, Listed(app)));

            // The member is found by typing part of the name; the item can only be clicked once
            // the autocomplete has listed it.
            TypeUntil(app, ".mud-autocomplete input", "hari", () => Assert.Contains(app.FindAll(".mud-popover-open .mud-list-item"), i => i.TextContent.Trim() == "Hari Prasad Poudel"));
            app.WaitForAssertion(() => Click(app, ".mud-popover-open .mud-list-item", "Hari Prasad Poudel"));
            // Ticking the checkbox adds two date inputs; the page asks JS to set up a picker for
            // each, hence two LoadDatePicker calls.
            app.Find("input[type='checkbox']").Change(true);
            app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("input[placeholder='YY/MM/DD']").Count));
            Assert.Equal(2, Js.Calls.Count(c => c.Identifier == "LoadDatePicker"));
            app.FindAll("input[placeholder='YY/MM/DD']")[0].Change(Bs(-2).Replace('-', '/'));
            app.FindAll("input[placeholder='YY/MM/DD']")[1].Change(Bs(0).Replace('-', '/'));
            Click(app, "button", "View");
            // The date range leaves one of the member's two pending requests.
            app.WaitForAssertion(() => Assert.Equal(new[] { "M0004 5,500.00 Pending / UnPaid" }, Listed(app)));

            app.Find("button[title='Print']").Click();
            // Print passes JS the id of the report element, so the report must be in the markup
            // before the call.
            app.WaitForAssertion(() => Assert.Contains(Js.Calls, c => c.Identifier == "Print" && c.Args.SequenceEqual(new object[] { "PrintHeader" })));
            var report = app.Find("#PrintHeader");
            Assert.Contains("Loan Payment Report", report.TextContent);
            // The report columns are serial number from 1, member id, branch, name, date and time,
            // amount, remark and status; the status here has no paid part.
            Assert.Equal(new[] { "1", "M0004", "Narayangarh Branch", "Hari Prasad Poudel", $"{Bs(-1)} 16:45", "5,500.00", "Interest payment", "Pending" },
                report.QuerySelectorAll("tbody tr").Single().Children.Select(c => c.TextContent));
        }

        [Fact]
        public async Task The_eye_icon_shows_the_request_the_members_installments_and_the_payment_and_banking_details()
        {
            var app = await OpenList("approver", "Approver@123");
            OpenRequest(app, "M0001", 15000m);

            var dialog = app.Find(".mud-dialog").TextContent;
            Assert.Contains("Loan Payment Approve.", dialog);
            Assert.Contains($"Date : {Bs(-3)}", dialog);
            Assert.Contains("Sita Sharma (M0001)", dialog);
            // The expected installments come from InstallmentsApi.CurrentDues over the same Store,
            // so the dialog is compared with that computation and not with fixed numbers.
            var dues = InstallmentsApi.CurrentDues(Store, "M0001");
            Assert.NotEmpty(dues);
            Assert.All(dues, d => Assert.Contains(d.LoanNo, dialog));
            // The interest total is rounded to two places before formatting, in the same way as
            // the dialog's figure.
            Assert.Contains("Rs." + Rs(Math.Round(dues.Sum(d => d.Interest), 2)), dialog);
            Assert.Contains("V-1021", dialog);
            // The requested amount is shown unformatted, while the 10,000.00 line below is
            // formatted; each figure also appears in words.
            Assert.Contains("Rs.15000", dialog);
            Assert.Contains("Rs.Fifteen Thousand Rupees Only", dialog);
            Assert.Contains("Rs.10,000.00", dialog);
            Assert.Contains("Rs.Ten Thousand Rupees Only", dialog);
            // This request carries voucher and banking details, so no saving section is rendered.
            Assert.DoesNotContain("Saving Amount", dialog);
            Assert.Contains(app.FindAll(".mud-dialog button"), b => b.TextContent.Trim() == "Approve");
        }

        [Fact]
        public async Task A_request_paid_from_savings_shows_the_saving_accounts_in_place_of_payment_and_banking()
        {
            var app = await OpenList("approver", "Approver@123");
            // This request is paid from savings: the dialog shows the saving account and hides the
            // voucher, banking and receipt parts.
            OpenRequest(app, "M0002", 8000m);

            var dialog = app.Find(".mud-dialog").TextContent;
            Assert.Contains("Saving Amount", dialog);
            Assert.Contains("CS-01-0002", dialog);
            Assert.Contains("Rs.8,000.00", dialog);
            Assert.DoesNotContain("Voucher/Cheque", dialog);
            Assert.DoesNotContain("Banking Details", dialog);
            Assert.Empty(app.FindAll(".mud-dialog button[title='View Receipt']"));
        }

        [Fact]
        public async Task A_receipt_button_shows_the_image_or_the_pdf_the_server_serves()
        {
            var app = await OpenList("approver", "Approver@123");
            OpenRequest(app, "M0001", 15000m);
            app.FindAll(".mud-dialog button[title='View Receipt']")[0].Click();
            app.WaitForAssertion(() => Assert.Equal("/receipts/receipt-1001.png", app.Find(".mud-dialog img").GetAttribute("src")));
            // The receipt viewer is the top dialog, so its close button comes last; closing it
            // leaves the request dialog and its receipt buttons in place.
            app.FindAll(".mud-dialog .mud-button-close").Last().Click();
            app.WaitForAssertion(() => Assert.Empty(app.FindAll(".mud-dialog img")));

            // The second receipt is a PDF, which the dialog shows in an iframe and not in an img.
            app.FindAll(".mud-dialog button[title='View Receipt']")[1].Click();
            app.WaitForAssertion(() => Assert.Equal("/receipts/receipt-1003.pdf", app.Find(".mud-dialog iframe").GetAttribute("src")));

            // Requests the same paths from the test server to check that each file is served with
            // the content type matching its extension.
            var client = Server.CreateClient();
            Assert.Equal("image/png", (await client.GetAsync("/receipts/receipt-1001.png")).Content.Headers.ContentType.MediaType);
            Assert.Equal("application/pdf", (await client.GetAsync("/receipts/receipt-1003.pdf")).Content.Headers.ContentType.MediaType);
        }

        [Fact]
        public async Task The_approver_approves_a_pending_request_and_the_list_shows_it_approved_and_paid()
        {
            var app = await OpenList("approver", "Approver@123");
            OpenRequest(app, "M0001", 15000m);

            Confirm(app, "Approve", "Do You Want to Approve?", "Confirm");

            app.WaitForAssertion(() => Assert.Contains("Successfully Approved", app.Markup));
            app.WaitForAssertion(() => Assert.Empty(app.FindAll(".mud-dialog")));
            // The list refreshes after the dialog closes; the status column now joins Approved
            // with Paid.
            app.WaitForAssertion(() => Assert.Contains("M0001 15,000.00 Approved / Paid", Listed(app)));
            var request = Store.LoanPaymentRequests.Requests.Single(r => r.Id == 1);
            // Across these tests the stored StatusId is 1 for pending, 2 for approved and 3 for
            // rejected, and approving also stores a voucher number.
            Assert.Equal(2, request.StatusId);
            Assert.Equal("LPV-0002", request.VoucherNo);
        }

        [Fact]
        public async Task Cancelling_a_confirmation_changes_nothing_and_a_confirmed_reject_rejects()
        {
            var app = await OpenList("approver", "Approver@123");
            OpenRequest(app, "M0002", 8000m);

            // Cancelling either question has to leave the dialog open, since the Reject button is
            // pressed straight after.
            Confirm(app, "Approve", "Do You Want to Approve?", "Cancel");
            Confirm(app, "Reject", "Do You Want to Reject?", "Cancel");
            app.WaitForAssertion(() => Assert.DoesNotContain("Do You Want to", app.Markup));
            // Request 2 is still pending after both cancellations.
            Assert.Equal(1, Store.LoanPaymentRequests.Requests.Single(r => r.Id == 2).StatusId);

            Confirm(app, "Reject", "Do You Want to Reject?", "Confirm");
            app.WaitForAssertion(() => Assert.Contains("Loan Payment Rejected Successfully", app.Markup));
            app.WaitForAssertion(() => Assert.Contains("M0002 8,000.00 Rejected / UnPaid", Listed(app)));
            Assert.Equal(3, Store.LoanPaymentRequests.Requests.Single(r => r.Id == 2).StatusId);
        }

        [Fact]
        public async Task Approving_a_request_that_is_no_longer_pending_shows_the_server_message_and_keeps_the_dialog()
        {
            var app = await OpenList("approver", "Approver@123");
            OpenRequest(app, "M0003", 4500m);
            // Marking request 6 rejected after its dialog has opened makes the server refuse the
            // approval that follows.
            Store.LoanPaymentRequests.Requests.Single(r => r.Id == 6).StatusId = 3;

            Confirm(app, "Approve", "Do You Want to Approve?", "Confirm");

            app.WaitForAssertion(() => Assert.Contains("Request is not pending", app.Markup));
            Assert.DoesNotContain("Successfully Approved", app.Markup);
            // On a refusal the dialog stays open with its contents, and no voucher is stored.
            Assert.Contains("Current Installments", app.Find(".mud-dialog").TextContent);
            Assert.Null(Store.LoanPaymentRequests.Requests.Single(r => r.Id == 6).VoucherNo);
        }

        [Fact]
        public async Task Staff_see_only_their_branch_even_after_the_menu_is_toggled_and_may_not_approve_or_reject()
        {
            var app = await OpenList("staff", "Staff@123");
            // Staff see only their own branch's requests, and the branch filter is disabled.
            Assert.Equal(new[] { "M0004", "M0004", "M0005", "M0006" }, Rows(app).Select(r => r.Children[1].TextContent));
            Assert.True(app.FindAll(".mud-select input")[1].HasAttribute("disabled"));
            // After the header button is pressed, the next View must still return only that
            // branch: M0005 drops out because its request is not pending.
            app.Find("header button").Click();
            Pick(app, 0, "Pending");
            Click(app, "button", "View");
            app.WaitForAssertion(() => Assert.Equal(new[] { "M0004", "M0004", "M0006" }, Rows(app).Select(r => r.Children[1].TextContent)));
            OpenRequest(app, "M0004", 12000m);
            // Staff may view a request but get neither an Approve nor a Reject button.
            Assert.DoesNotContain(app.FindAll(".mud-dialog button"), b => b.TextContent.Trim() is "Approve" or "Reject");
        }

        [Fact]
        public async Task Members_see_only_their_own_requests_without_branch_or_member_filters_and_may_not_approve()
        {
            var app = await OpenList("M0001", "Member@123");
            Assert.Equal(new[] { "M0001", "M0001" }, Rows(app).Select(r => r.Children[1].TextContent));
            // Members get only the status filter: no branch select and no member autocomplete.
            Assert.Equal(new[] { "Status" }, app.FindAll(".mud-input-label").Select(l => l.TextContent));
            Assert.Empty(app.FindAll(".mud-autocomplete"));
            OpenRequest(app, "M0001", 15000m);
            Assert.DoesNotContain(app.FindAll(".mud-dialog button"), b => b.TextContent.Trim() is "Approve" or "Reject");
        }

        [Fact]
        public async Task A_day_close_date_other_than_the_operating_date_gives_the_sign_out_dialog_the_connection_and_the_user()
        {
            var app = await OpenList("approver", "Approver@123");
            // Sets the Store.DayClose entry keyed 1 to the day before Store.OperatingDate; opening
            // a request then brings up the sign-out dialog.
            Store.DayClose[1] = Store.OperatingDate.AddDays(-1);
            app.WaitForAssertion(() => Rows(app)[0].QuerySelector("button[title='View']").Click());
            SignOutShown(app);

            // Opening the page again after disposal checks that the same dialog appears on page
            // load, not only on a row action.
            DisposeComponents();
            SignOutShown(Open("/viewloanaccount"));
        }

        /// <summary>
        /// Besides the message, the dialog component must have received a hub connection and the
        /// signed-in user's id.
        /// </summary>
        private static void SignOutShown(IRenderedComponent<App> app)
        {
            app.WaitForAssertion(() => Assert.Contains("CBS and eBanking are not in Same Date", app.Markup));
            var signOut = app.FindComponent<SelviNex.Client.Shared.Dialogs.ValidateDayClose>().Instance;
            Assert.NotNull(signOut.HubConnection);
            Assert.Equal("U1", signOut.CurrentUserId);
        }
    }
}
