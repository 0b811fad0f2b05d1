/*
 * Checks shared client parts in three ways: the interest rate page through the full App, the
 * branch dropdown and the Nepali date box rendered on their own, and the static ConvertNE and
 * NumberToEnglish helpers with fixed inputs. The component tests record the values a part reports
 * through ValueChanged. This shows that a preset sent again does not undo a value the user picked
 * or typed.
 */
using Bunit;
using MudBlazor;
using SelviNex.Client.Shared.Components;
using SelviNex.Shared.Settings;

namespace SelviNex.Tests
{
    public class SharedPartsTests : PortalTest
    {
        [Fact]
        public async Task Interest_rate_lists_the_products_prints_and_exports_them()
        {
            await SignIn("M0001", "Member@123");
            var app = Open("/InterestRate");

            // Waits until the loan table shows a known product, since its rows arrive over HTTP.
            app.WaitForAssertion(() => Assert.Contains("Business Loan", app.Find("#PrintLoanAccount > table").TextContent));
            var rows = app.FindAll("#PrintLoanAccount > table tbody tr");
            Assert.Equal(4, rows.Count);
            Assert.Equal(new[] { "2", "Business Loan", "14.75", "1.5" }, rows[1].QuerySelectorAll("td").Select(c => c.TextContent));
            // The print section holds its own copy of the same four rows.
            Assert.Equal(4, app.FindAll("#PrintHeader tbody tr").Count);

            app.Find("button[title='Print']").Click();
            app.WaitForAssertion(() => Assert.Contains(Js.Calls, c => c.Identifier == "Print" && (string)c.Args[0] == "PrintHeader"));

            app.Find("button[title='Export To Excel']").Click();
            app.WaitForAssertion(() => Assert.Contains("Interest Rate Exported", app.Markup));
            var (fileName, sheet) = Downloads().Single();
            Assert.Matches(@"^interestrate_\d{14}\.xlsx$", fileName);
            // The sheet's ProductName column must match the product cells on the page, in order.
            Assert.Equal(rows.Select(r => r.QuerySelectorAll("td")[1].TextContent), sheet.Select(r => (string)r["ProductName"]));
        }

        [Fact]
        public async Task Branch_dropdown_lists_the_branches_and_reports_the_picked_id_which_the_unchanged_preset_does_not_undo()
        {
            await SignIn("approver", "Approver@123");
            string picked = null;
            // MudPopoverProvider is rendered alongside the dropdown so its list has somewhere to
            // open.
            var cut = Render(builder =>
            {
                builder.OpenComponent<MudPopoverProvider>(0);
                builder.CloseComponent();
                builder.OpenComponent<GenericSelectDropDown>(1);
                builder.AddAttribute(2, nameof(GenericSelectDropDown.TableName), "Branch");
                builder.AddAttribute(3, nameof(GenericSelectDropDown.All), true);
                builder.AddAttribute(4, nameof(GenericSelectDropDown.ValueChanged), Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, value => picked = value));
                builder.AddAttribute(5, nameof(GenericSelectDropDown.InitialValue), "1");
                builder.CloseComponent();
            });
            // The preset "1" is reported through ValueChanged without any user action.
            cut.WaitForAssertion(() => Assert.Equal("1", picked));

            cut.Find(".mud-input-control.mud-select").Click();
            cut.WaitForAssertion(() => Assert.Contains("Narayangarh Branch", cut.Markup));
            var items = cut.FindAll(".mud-list-item");
            // With All set, an All item comes before the branches; Take(3) ignores any further
            // branches.
            Assert.Equal(new[] { "All", "Head Office", "Narayangarh Branch" }, items.Select(i => i.TextContent.Trim()).Take(3));

            items[2].Click();
            cut.WaitForAssertion(() => Assert.Equal("2", picked));
            // The renders after the pick fetch the list again; the preset "1" stays applied once.
            await Task.Delay(1000);
            Assert.Equal("2", picked);
            // The component's BindingValue agrees with the value it reported.
            Assert.Equal("2", cut.FindComponent<GenericSelectDropDown>().Instance.BindingValue);
        }

        [Fact]
        public void Nepali_date_box_keeps_a_typed_date_while_the_parent_passes_the_same_preset()
        {
            var sent = new List<string>();
            // Rendered with a preset and a callback that records every value sent.
            var cut = RenderComponent<NepaliDate>(parameters => parameters
                .Add(p => p.LabelName, "From Date")
                .Add(p => p.InitialValue, "2081/01/01")
                .Add(p => p.ValueChanged, value => sent.Add(value)));
            cut.WaitForAssertion(() => Assert.Equal(new[] { "2081/01/01" }, sent));

            cut.Find("input").Change("2081/02/05");

            // The parent passes the same preset again; it must neither be sent anew nor overwrite
            // the typed date.
            cut.SetParametersAndRender(parameters => parameters.Add(p => p.InitialValue, "2081/01/01"));
            Assert.Equal(new[] { "2081/01/01", "2081/02/05" }, sent);
            Assert.Equal("2081/02/05", cut.Find("input").GetAttribute("value"));
        }

        /// <summary>
        /// AD and BS pairs at the first and last days of 2081's first month and at the change from
        /// 2081 to 2082.
        /// </summary>
        [Theory]
        [InlineData(2024, 4, 13, "2081-01-01")]
        [InlineData(2024, 5, 13, "2081-01-31")]
        [InlineData(2024, 5, 14, "2081-02-01")]
        [InlineData(2025, 4, 13, "2081-12-31")]
        [InlineData(2025, 4, 14, "2082-01-01")]
        public void ConvertNE_converts_both_ways_at_month_and_year_ends(int year, int month, int day, string bs)
        {
            var ad = new DateTime(year, month, day);
            Assert.Equal(bs, ConvertNE.ConvertEToNWithDash(ad));
            Assert.Equal(bs.Replace('-', '/'), ConvertNE.ConvertEToN(ad));
            // convertNepaliToEnglish reads the slash form back to the same AD date.
            Assert.Equal(ad, ConvertNE.convertNepaliToEnglish(bs.Replace('-', '/')));
        }

        [Fact]
        public void ConvertNE_reads_unpadded_text_gives_month_closings_and_refuses_days_a_month_lacks()
        {
            // A single-digit month is read without padding.
            Assert.Equal(new DateTime(2024, 8, 17), ConvertNE.convertNepaliToEnglish("2081/5/01"));
            // The closing is month 1's last day, 2081-01-31, which the theory above maps to 13 May
            // 2024, written M/d/yyyy.
            Assert.Equal("5/13/2024", ConvertNE.GetMonthClosing(2081, 1));
            Assert.Equal("4/13/2025", ConvertNE.GetMonthClosing(2081, 12));
            // 2081/01 has 31 days, so day 32 throws; an AD date outside the convertible range
            // throws too.
            Assert.Throws<ArgumentOutOfRangeException>(() => ConvertNE.convertNepaliToEnglish("2081/01/32"));
            Assert.Throws<ArgumentOutOfRangeException>(() => ConvertNE.ConvertEToN(new DateTime(1990, 1, 1)));
        }

        [Theory]
        [InlineData("0", "Zero Rupees Only")]
        [InlineData("0.00", "Zero Rupees Only")]
        [InlineData("105", "One Hundred Five Rupees Only")]
        [InlineData("123456.50", "One Lakh Twenty Three Thousand Four Hundred Fifty Six Rupees and Fifty Paisa Only")]
        [InlineData("12345678", "One Crore Twenty Three Lakh Forty Five Thousand Six Hundred Seventy Eight Rupees Only")]
        public void NumberToEnglish_words_amounts_in_lakh_and_crore(string amount, string words)
        {
            // Words use lakh and crore grouping, and paisa appear only when the decimals are not
            // zero, as the 0.00 case shows.
            Assert.Equal(words, new NumberToEnglish().changeCurrencyToWords(amount));
        }
    }
}
