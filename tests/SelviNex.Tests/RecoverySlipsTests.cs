/*
 * Drives the recovery slip list and its bill details page through the rendered client App, signed
 * in as staff, an approver or a member, and checks what shows against the bills held in the
 * server's Store. Each test signs in, opens a page, waits on the markup for the HTTP answers, then
 * clicks, types or changes inputs. BillsFrom works out the expected bill numbers from Store, using
 * the same range and order the table is checked in, so the tests follow whatever bills Store
 * holds. BillNumbers reads the same numbers back from the table. Print and export are checked
 * through the calls the recording JS runtime kept.
 */
using AngleSharp.Dom;
using Bunit;
using SelviNex.Client;
using SelviNex.Shared.Settings;
using System.Globalization;

namespace SelviNex.Tests
{
    public class RecoverySlipsTests : PortalTest
    {

        /// <summary>
        /// Reads the first link's text in each table row, in the order shown; a row without a link
        /// would throw here.
        /// </summary>
        private static string[] BillNumbers(IRenderedComponent<App> app) =>
            app.FindAll(".mud-table-body tr").Select(r => r.QuerySelector("a").TextContent.Trim()).ToArray();

        /// <summary>
        /// Bills whose day falls from the given date up to the operating date (Store.Day(0)),
        /// newest first; a null memberId keeps every member. Both ends are inclusive, so a bill on
        /// the from date itself counts.
        /// </summary>
        private string[] BillsFrom(DateTime from, string memberId = null) => Store.RecoverySlips.Bills
            .Where(b => Store.Day(b.Day) >= from && Store.Day(b.Day) <= Store.Day(0) && (memberId == null || b.MemberId == memberId))
            .OrderByDescending(b => b.Day).Select(b => b.BillNo).ToArray();

        /// <summary>
        /// Single throws when no button, or more than one, has exactly that trimmed text, so a
        /// duplicated label fails the test here.
        /// </summary>
        private static IElement Button(IRenderedComponent<App> app, string text) =>
            app.FindAll("button").Single(b => b.TextContent.Trim() == text);

        /// <summary>
        /// Waits until the open popover offers an item with exactly that text before clicking it,
        /// since the list may fill only after an HTTP answer.
        /// </summary>
        private static void Pick(IRenderedComponent<App> app, string text)
        {
            app.WaitForAssertion(() => Assert.Contains(app.FindAll(".mud-popover-open .mud-list-item"), i => i.TextContent.Trim() == text));
            app.FindAll(".mud-popover-open .mud-list-item").Single(i => i.TextContent.Trim() == text).Click();
        }

        [Fact]
        public async Task Staff_view_a_members_bills_in_the_range_then_print_and_export()
        {
            await SignIn("staff", "Staff@123");
            var app = Open("/RecoverySlip");
            // Four inputs mark the form as rendered for staff; a member's page shows only two.
            app.WaitForAssertion(() => Assert.Equal(4, app.FindAll("input").Count));

            // TypeUntil types again until the offered list includes the name.
            TypeUntil(app, ".mud-autocomplete input", "hari", () => Assert.Contains(app.FindAll(".mud-popover-open .mud-list-item"), i => i.TextContent.Trim() == "Hari Prasad Poudel"));
            Pick(app, "Hari Prasad Poudel");
            Button(app, "View").Click();

            // Thirty days back to the operating date, for M0004. NotEmpty stops the equality below
            // from passing on two empty lists.
            var expected = BillsFrom(Store.Day(-30), "M0004");
            Assert.NotEmpty(expected);
            app.WaitForAssertion(() => Assert.Equal(expected, BillNumbers(app)));
            // Find takes the first row, which is the newest bill, expected[0].
            var row = app.Find(".mud-table-body tr").TextContent;
            Assert.Contains("M0004", row);
            Assert.Contains("Hari Prasad Poudel", row);
            // The row shows the bill's day as a BS date with dashes.
            Assert.Contains(ConvertNE.ConvertEToNWithDash(Store.Day(Store.RecoverySlips.Bills.Single(b => b.BillNo == expected[0]).Day)), row);
            Assert.Equal("/RecentTransactionDetails/" + expected[0], app.Find(".mud-table-body a").GetAttribute("href"));

            // Print is a JS call whose first argument is the id of the section to print.
            app.Find("button[title='Print']").Click();
            app.WaitForAssertion(() => Assert.Contains(Js.Calls, c => c.Identifier == "Print" && (string)c.Args[0] == "PrintHeader"));

            // The export shows a notice and makes one Download call; its base64 workbook is read
            // back, and its BillNo column must list the same bills in the same order.
            app.Find("button[title='Export To Excel']").Click();
            app.WaitForAssertion(() => Assert.Contains("Recent Transaction Exported", app.Markup));
            var (fileName, rows) = Downloads().Single();
            Assert.Matches(@"^recenttransactionlist_\d{14}\.xlsx$", fileName);
            Assert.Equal(expected, rows.Select(r => (string)r["BillNo"]).ToArray());
        }

        [Fact]
        public async Task A_members_list_loads_at_once_for_the_dates_shown_and_a_bill_number_opens_its_details()
        {
            await SignIn("M0001", "Member@123");
            var app = Open("/RecoverySlip");

            // A member gets the list without pressing View, covering the last 30 days of their own
            // bills only.
            var expected = BillsFrom(Store.Day(-30), "M0001");
            app.WaitForAssertion(() => Assert.Equal(expected, BillNumbers(app)));
            // The only two inputs are the date boxes, preset to 30 days back and today, as BS
            // dates with slashes taken from DateTime.Now.
            Assert.Equal(2, app.FindAll("input").Count);
            app.WaitForAssertion(() => Assert.Equal(new[] { ConvertNE.ConvertEToN(DateTime.Now.AddDays(-30)), ConvertNE.ConvertEToN(DateTime.Now) }, app.FindAll("input").Select(i => i.GetAttribute("value"))));

            // B-0010 must be among M0001's bills in that range, or the link lookup below throws.
            var bill = Store.RecoverySlips.Bills.Single(b => b.BillNo == "B-0010");
            var link = app.FindAll(".mud-table-body a").Single(a => a.TextContent.Trim() == "B-0010").GetAttribute("href");
            // Navigating through app.InvokeAsync runs on the renderer's dispatcher, as a click on
            // the link would.
            await app.InvokeAsync(() => Navigation.NavigateTo(link));

            app.WaitForAssertion(() => Assert.Contains("Recovery Slip Details.", app.Markup));
            app.WaitForAssertion(() => Assert.Contains("Payment Mode: Cash", app.Markup));
            // The amount uses the current culture's default format, not the lakh grouping.
            Assert.Contains("Amount:Rs." + bill.Amount.ToString(CultureInfo.CurrentCulture), app.Markup);
            Assert.Contains("Receipt Date: " + ConvertNE.ConvertEToNWithDash(Store.Day(bill.Day)), app.Markup);
            // Tables in the print section are taken by position: the first holds the loans and the
            // third the deposits.
            var loans = app.FindAll("#PrintRecentTransactionDetils > table")[0].QuerySelectorAll("tbody tr");
            Assert.Equal(new[] { "L-01-0001", "L-01-0002" }, loans.Select(r => r.Children[0].TextContent));
            // Cells 2 and 8 show amounts in lakh grouping; cell 11 shows the next payment date in
            // BS.
            Assert.Equal("1,68,000.00", loans[0].Children[2].TextContent);
            Assert.Equal("1,62,000.00", loans[0].Children[8].TextContent);
            Assert.Equal(ConvertNE.ConvertEToNWithDash(Store.Day(bill.Loans[0].NextPaymentDay)), loans[0].Children[11].TextContent);
            var deposits = app.FindAll("#PrintRecentTransactionDetils > table")[2].QuerySelectorAll("tbody tr");
            // Each deposit row's first two cells are joined with a space: account number, then
            // amount.
            Assert.Equal(new[] { "CS-01-0001 2,000.00", "VS-01-0001 500.00" }, deposits.Select(r => r.Children[0].TextContent + " " + r.Children[1].TextContent));

            app.Find("button[title='Print']").Click();
            app.WaitForAssertion(() => Assert.Contains(Js.Calls, c => c.Identifier == "Print" && (string)c.Args[0] == "PrintHeader"));
        }

        [Fact]
        public async Task The_list_opens_from_a_BS_day_that_no_Gregorian_month_has()
        {
            // The latest day, a month back or more, whose BS date (e.g. the 32nd of a month, or
            // 2081/02/30) is no Gregorian date.
            var day = Enumerable.Range(30, 400).Select(i => Store.Day(-i))
                .First(d => !DateTime.TryParseExact(ConvertNE.ConvertEToNWithSlash(d), "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _));
            await SignIn("approver", "Approver@123");
            var app = Open("/RecoverySlip");
            app.WaitForAssertion(() => Assert.Equal(4, app.FindAll("input").Count));

            // The third input takes the from date in BS with slashes.
            app.FindAll("input")[2].Change(ConvertNE.ConvertEToN(day));
            Button(app, "View").Click();

            // The range from that day must hold bills, or an empty table would match an empty
            // expectation.
            Assert.NotEmpty(BillsFrom(day));
            app.WaitForAssertion(() => Assert.Equal(BillsFrom(day), BillNumbers(app)));
            // The page must not show the fetch error, which would mean the date failed to load.
            Assert.DoesNotContain("Error While Fetching The Data", app.Markup);
        }

        [Fact]
        public async Task An_approver_is_offered_only_the_picked_branchs_members()
        {
            await SignIn("approver", "Approver@123");
            var app = Open("/RecoverySlip");
            app.WaitForAssertion(() => Assert.Equal(4, app.FindAll("input").Count));

            // Clicking the select's input control opens the branch list.
            app.Find(".mud-select > .mud-input-control").Click();
            Pick(app, "Narayangarh Branch");
            // Clicking the second input opens the member list, which must hold exactly these three
            // names, in order.
            app.FindAll("input")[1].Click();

            app.WaitForAssertion(() => Assert.Equal(new[] { "Hari Prasad Poudel", "Kamala Gurung", "Bishnu Karki" },
                app.FindAll(".mud-popover-open .mud-list-item").Select(i => i.TextContent.Trim())));
        }

        [Fact]
        public async Task An_unknown_bill_number_shows_the_fetch_error_and_an_empty_slip()
        {
            await SignIn("M0001", "Member@123");
            var app = Open("/RecentTransactionDetails/B-9999");

            // An unknown bill still renders the slip: the error notice, an empty Receipt Date
            // label and no loan numbers.
            app.WaitForAssertion(() => Assert.Contains("Error While Fetching The Data", app.Markup));
            app.WaitForAssertion(() => Assert.Contains("Receipt Date:", app.Markup));
            Assert.DoesNotContain("L-01-", app.Markup);
        }
    }
}
