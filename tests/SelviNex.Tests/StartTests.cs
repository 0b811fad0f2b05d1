/*
 * Tests drive the rendered client app through its start flow: redirect to login when signed out,
 * signing in through the form, a menu that depends on the user's role, and signing out through a
 * confirmation. Each test either types credentials into the login form or calls the base class's
 * SignIn first, then opens a page. Rendering finishes asynchronously, so checks wait on the markup
 * or the navigation URI. Session storage is checked to tell a signed-in state from a signed-out
 * one.
 */
using Bunit;
using SelviNex.Shared.Constants.Storage;

namespace SelviNex.Tests
{
    public class StartTests : PortalTest
    {
        /// <summary>
        /// Relies on the login form's first input being the user name and the second the password,
        /// and submits the form itself instead of clicking a button.
        /// </summary>
        private void TypeCredentials(IRenderedComponent<SelviNex.Client.App> app, string userName, string password)
        {
            var inputs = app.FindAll("input");
            inputs[0].Change(userName);
            inputs[1].Change(password);
            app.Find("form").Submit();
        }

        [Fact]
        public void Signed_out_user_lands_on_login_and_a_right_password_opens_home()
        {
            var app = Open("/");
            app.WaitForAssertion(() => Assert.EndsWith("/login", Navigation.Uri));
            // Waiting for exactly two inputs makes sure the form has rendered before
            // TypeCredentials indexes into them.
            app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("input").Count));

            TypeCredentials(app, "M0001", "Member@123");

            app.WaitForAssertion(() => Assert.Contains("Sahakari Bachat Tatha Rin Sahakari Sanstha Limited", app.Markup));
            // After a successful login the URI equals the base URI, meaning the app went back to
            // the root page.
            Assert.Equal(Navigation.BaseUri, Navigation.Uri);
            Assert.Contains("Bharatpur-10, Chitwan", app.Markup);
            Assert.True(Js.SessionStorage.ContainsKey(StorageConstants.AuthToken));
        }

        [Fact]
        public void Wrong_password_shows_the_server_message_and_stays_on_login()
        {
            var app = Open("/login");
            app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("input").Count));

            TypeCredentials(app, "M0001", "wrong");

            app.WaitForAssertion(() => Assert.Contains("Invalid user name or password.", app.Markup));
            Assert.EndsWith("/login", Navigation.Uri);
            // A failed login must leave no token or other entry in session storage.
            Assert.Empty(Js.SessionStorage);
        }

        [Fact]
        public async Task Staff_see_their_name_and_email_and_their_menu_with_groups()
        {
            await SignIn("staff", "Staff@123");
            var app = Open("/");

            app.WaitForAssertion(() => Assert.Contains("binita@sahakari.example", app.Markup));
            Assert.Contains("Binita Rai", app.Markup);
            // The menu is waited on separately from the user details because it can render later.
            app.WaitForAssertion(() => Assert.Contains("Manual Activation", app.Markup));
            Assert.Contains("Home", app.Markup);
            Assert.Contains("mud-nav-group", app.Markup);
            Assert.Contains("Saving Accounts", app.Markup);
        }

        [Fact]
        public async Task A_member_menu_has_no_staff_pages()
        {
            await SignIn("M0001", "Member@123");
            var app = Open("/");

            app.WaitForAssertion(() => Assert.Contains("Saving Accounts", app.Markup));
            Assert.Contains("mud-nav-group", app.Markup);
            Assert.DoesNotContain("Manual Activation", app.Markup);
        }

        /// <summary>
        /// Each case is a page plus text that appears only while that page is shown, so its
        /// disappearance shows the page was left.
        /// </summary>
        [Theory]
        [InlineData("/", "Anil Shrestha")]
        [InlineData("/loanaccount", "Loan Account")]
        public async Task Sign_out_asks_then_returns_to_login(string page, string shown)
        {
            await SignIn("approver", "Approver@123");
            var app = Open(page);
            app.WaitForAssertion(() => Assert.Contains(shown, app.Markup));

            app.Find("button[title='Sign Out']").Click();
            app.WaitForAssertion(() => Assert.Contains("Do you want to sign out?", app.Markup));
            // Single throws unless exactly one button's trimmed text is "Sign Out", which checks
            // that the dialog shows one confirm button.
            app.FindAll("button").Single(b => b.TextContent.Trim() == "Sign Out").Click();

            app.WaitForAssertion(() => Assert.EndsWith("/login", Navigation.Uri));
            Assert.Empty(Js.SessionStorage);
            app.WaitForAssertion(() => Assert.DoesNotContain(shown, app.Markup));
            app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("input").Count));
            // The page left behind is not set up again once its user's claims are gone.
            Assert.False(Renderer.UnhandledException.IsCompleted, Renderer.UnhandledException.IsCompleted ? Renderer.UnhandledException.Result.ToString() : null);
        }
    }
}
