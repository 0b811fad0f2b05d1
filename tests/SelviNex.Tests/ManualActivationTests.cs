/*
 * Checks the manual activation page: an approver's branch picker filters the listed activations,
 * staff without the search permission stay on their own branch, and Save posts a member id and
 * phone whose server reply is shown and whose record the tests read from Store.
 */
using Bunit;

namespace SelviNex.Tests
{
    public class ManualActivationTests : PortalTest
    {

        /// <summary>
        /// Reads the third column of each body row, which holds the member name these tests
        /// compare.
        /// </summary>
        private static List<string> Names(IRenderedComponent<SelviNex.Client.App> app) =>
            app.FindAll("tbody tr td:nth-child(3)").Select(c => c.TextContent.Trim()).ToList();

        [Fact]
        public async Task Branch_picker_lists_the_activations_of_that_branch_and_All_lists_every_branch()
        {
            await SignIn("approver", "Approver@123");
            var app = Open("/MannualActivationPost");

            // With no branch chosen, the approver sees the activations of every branch.
            app.WaitForAssertion(() => Assert.Equal(new[] { "Sita Sharma", "Gita Adhikari", "Kamala Gurung" }, Names(app)));
            Assert.Contains("Mannual Activation", app.Markup);

            app.Find(".mud-select .mud-input-control").Click();
            app.WaitForAssertion(() => app.FindAll(".mud-list-item").Single(i => i.TextContent.Contains("Narayangarh Branch")).Click());

            app.WaitForAssertion(() => Assert.Equal(new[] { "Kamala Gurung" }, Names(app)));
        }

        [Fact]
        public async Task Without_the_search_permission_the_branch_is_fixed_to_the_users_own()
        {
            await SignIn("staff", "Staff@123");
            var app = Open("/MannualActivationPost");

            app.WaitForAssertion(() => Assert.Equal(new[] { "Kamala Gurung" }, Names(app)));
            // The staff user's branch select is rendered disabled.
            Assert.NotNull(app.Find(".mud-select .mud-disabled"));
        }

        [Fact]
        public async Task Save_shows_the_reply_and_the_new_activation_is_listed_on_reload()
        {
            await SignIn("staff", "Staff@123");
            var app = Open("/MannualActivationPost");
            app.WaitForAssertion(() => Assert.Single(Names(app)));

            var inputs = app.FindAll("input");
            inputs[0].Change("M0006");
            // The inputs are looked up again after the first change, because a render may replace
            // the elements found earlier.
            app.FindAll("input")[1].Change("9811000006");
            app.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();

            app.WaitForAssertion(() => Assert.Contains("Activated Successfully", app.Markup));
            // The new activation is appended to the end of Store's list.
            var saved = Store.ManualActivation.Activations.Last();
            Assert.Equal(("M0006", "9811000006"), (saved.MemberId, saved.PhoneNumber));

            // Disposing and opening again reloads the list from the server, where the new member
            // now appears after the existing one.
            DisposeComponents();
            app = Open("/MannualActivationPost");
            app.WaitForAssertion(() => Assert.Equal(new[] { "Kamala Gurung", "Bishnu Karki" }, Names(app)));
        }

        [Theory]
        [InlineData("M9999", "9811000000", "Member Not Found")]
        [InlineData("M0006", "", "Member Id and Phone Number are required")]
        public async Task An_unknown_member_or_an_empty_field_gives_the_servers_message_and_stores_nothing(string memberId, string phone, string message)
        {
            await SignIn("approver", "Approver@123");
            var app = Open("/MannualActivationPost");
            app.WaitForAssertion(() => Assert.Equal(3, Names(app).Count));

            app.FindAll("input")[0].Change(memberId);
            app.FindAll("input")[1].Change(phone);
            app.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();

            app.WaitForAssertion(() => Assert.Contains(message, app.Markup));
            // Three is the count of stored activations before Save, so nothing was added.
            Assert.Equal(3, Store.ManualActivation.Activations.Count);
        }
    }
}
