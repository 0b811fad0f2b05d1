/*
 * Walks the registration and forgot-password flows. A form sends client id and phone; the server
 * stores an OTP in Store.Otp.Codes and queues its text in Store.Otp.Outbox. The OTP page then
 * verifies the code, and a password page completes the flow. Tests read the stored code through
 * KeptOtp so they can type the right value. They check navigation, markup and Store after each
 * step, including refusals that must leave both OTP stores empty.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using SelviNex.Application.Requests.Identity;
using SelviNex.Client;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;

namespace SelviNex.Tests
{
    public class OtpTests : PortalTest
    {
        /// <summary>
        /// Fills inputs by position, and a null skips that position: Type(app, null, null, code)
        /// writes only the third input, which is the OTP field on the OTP pages.
        /// </summary>
        private static void Type(IRenderedComponent<App> app, params string[] values)
        {
            var inputs = app.FindAll("input");
            for (var i = 0; i < values.Length; i++)
            {
                if (values[i] != null)
                {
                    inputs[i].Change(values[i]);
                }
            }
        }

        private static void Click(IRenderedComponent<App> app, string text) =>
            app.FindAll("button").First(b => b.TextContent.Trim() == text).Click();

        /// <summary>
        /// Single requires exactly one stored code per phone, so a resend must replace the code and
        /// not add a second one.
        /// </summary>
        private string KeptOtp(string phone) => Store.Otp.Codes.Single(c => c.PhoneNumber == phone).Otp;

        /// <summary>
        /// The first password input takes the new password and the second its confirmation; the
        /// form is submitted straight after.
        /// </summary>
        private static void SetPasswords(IRenderedComponent<App> app, string password, string confirm)
        {
            app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("input[type=password]").Count));
            var inputs = app.FindAll("input[type=password]");
            inputs[0].Change(password);
            inputs[1].Change(confirm);
            app.Find("form").Submit();
        }

        private IRenderedComponent<App> SendRegistration(string clientId, string phone)
        {
            var app = Open("/register");
            // The register form is ready once both of its inputs, client id and phone, are
            // rendered.
            app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("input").Count));
            Type(app, clientId, phone);
            app.Find("form").Submit();
            return app;
        }

        [Fact]
        public void Register_sends_an_otp_that_verifies_on_the_otp_page_and_resend_replaces_it()
        {
            var app = SendRegistration("M0002", "9800000002");

            app.WaitForAssertion(() => Assert.EndsWith("/Otpcheck/M0002/9800000002", Navigation.Uri));
            app.WaitForAssertion(() => Assert.Contains("OTP Verification (Register)", app.Markup));
            Assert.Contains("OTP SEND", app.Markup);
            var first = KeptOtp("9800000002");
            // The text sent is the fixed prefix followed by the stored code, addressed to the
            // registering phone.
            Assert.Equal("Your verification OTP code is : " + first, Store.Otp.Outbox.Single().Text);
            Assert.Equal("9800000002", Store.Otp.Outbox.Single().PhoneNumber);

            // Chooses a six-digit code that is always different from the stored one, so the check
            // must fail.
            Type(app, null, null, first == "000000" ? "111111" : "000000");
            Click(app, "Verify OTP");
            app.WaitForAssertion(() => Assert.Contains("Invalid OTP", app.Markup));

            Click(app, "Resend Otp");
            // A resend queues a second message, and KeptOtp still finds a single code, which is
            // the new one.
            app.WaitForAssertion(() => Assert.Equal(2, Store.Otp.Outbox.Count));
            var second = KeptOtp("9800000002");
            Assert.EndsWith(second, Store.Otp.Outbox[1].Text);

            Type(app, null, null, second);
            Click(app, "Verify OTP");
            app.WaitForAssertion(() => Assert.Contains("/InsertUser/TTAwMDI=/OTgwMDAwMDAwMg==", Navigation.Uri));
            Assert.Contains("OTP VERIFIED", app.Markup);
            // A verified code is removed from the store.
            Assert.Empty(Store.Otp.Codes);
        }

        [Theory]
        [InlineData("M0099", "9800000002", "Member Not Found")]
        [InlineData("M0003", "9800000002", "Phone Number Does Not Match")]
        [InlineData("M0001", "9800000001", "User Already Registered")]
        public void Register_refuses_unknown_mismatched_and_registered_members(string clientId, string phone, string message)
        {
            var app = SendRegistration(clientId, phone);

            app.WaitForAssertion(() => Assert.Contains(message, app.Markup));
            // A refused registration stays on the register page and neither stores a code nor
            // sends text.
            Assert.EndsWith("/register", Navigation.Uri);
            Assert.Empty(Store.Otp.Codes);
            Assert.Empty(Store.Otp.Outbox);
        }

        [Fact]
        public void Forgot_password_sends_an_otp_for_a_registered_user_and_refuses_others()
        {
            var app = Open("/ForgotPassword");
            app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("input").Count));
            Type(app, "M0002", "9800000002");
            app.Find("form").Submit();
            // M0002 is not registered yet, so the forgot-password flow refuses it before any code
            // is made.
            app.WaitForAssertion(() => Assert.Contains("User Not Found", app.Markup));
            Assert.Empty(Store.Otp.Codes);

            Type(app, "M0004", "9800000004");
            app.Find("form").Submit();

            app.WaitForAssertion(() => Assert.EndsWith("/ForgotPasswordOtpcheck/M0004/9800000004", Navigation.Uri));
            app.WaitForAssertion(() => Assert.Contains("OTP Verification (Forgot Password)", app.Markup));
            Assert.Contains("OTP SEND", app.Markup);
            Type(app, null, null, KeptOtp("9800000004"));
            Click(app, "Verify OTP");
            app.WaitForAssertion(() => Assert.EndsWith("/forgotPasswordUser/M0004", Navigation.Uri));
            Assert.Contains("OTP VERIFIED", app.Markup);
        }

        [Fact]
        public void Resend_on_the_forgot_password_page_gives_the_stand_in_message_for_a_wrong_phone()
        {
            // Opened directly with a phone the member does not have; the resend is refused and
            // nothing is sent.
            var app = Open("/ForgotPasswordOtpcheck/M0001/9800000009");
            app.WaitForAssertion(() => Assert.Equal(3, app.FindAll("input").Count));

            Click(app, "Resend Otp");

            app.WaitForAssertion(() => Assert.Contains("Phone Number Does Not Match", app.Markup));
            Assert.Empty(Store.Otp.Outbox);
        }

        [Fact]
        public async Task Member_registers_with_a_password_set_after_the_otp_and_signs_in_to_his_accounts()
        {
            var app = SendRegistration("M0002", "9800000002");
            app.WaitForAssertion(() => Assert.Contains("OTP Verification (Register)", app.Markup));
            Type(app, null, null, KeptOtp("9800000002"));
            Click(app, "Verify OTP");
            // After verification the password page is prefilled with the client id and phone.
            app.WaitForAssertion(() => Assert.Equal(new[] { "M0002", "9800000002" }, app.FindAll("input").Take(2).Select(i => i.GetAttribute("value"))));

            SetPasswords(app, "Ram@1234", "Ram@4321");
            app.WaitForAssertion(() => Assert.Contains("Please Enter Matching Passwords", app.Markup));
            // Passwords that differ are rejected without creating the user.
            Assert.DoesNotContain(Store.Users, u => u.ClientId == "M0002");
            SetPasswords(app, "Ram@1234", "Ram@1234");
            app.WaitForAssertion(() => Assert.EndsWith("/login", Navigation.Uri));
            Assert.Contains("User Registered", app.Markup);

            await SignIn("M0002", "Ram@1234");
            await app.InvokeAsync(() => Navigation.NavigateTo("/savingaccount"));
            // The new user signs in with the chosen password and sees only his own saving account.
            app.WaitForAssertion(() => Assert.Contains("VS-01-0002", app.Markup));
            Assert.DoesNotContain("VS-01-0001", app.Markup);
        }

        [Fact]
        public async Task Forgot_password_sets_a_new_password_only_after_the_otp()
        {
            var app = Open("/forgotPasswordUser/M0001");
            SetPasswords(app, "Sita@1234", "Sita@1234");
            // Opening the password page without a verified OTP is refused.
            app.WaitForAssertion(() => Assert.Contains("OTP Not Verified", app.Markup));

            await app.InvokeAsync(() => Navigation.NavigateTo("/ForgotPassword"));
            app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("input").Count));
            Type(app, "M0001", "9800000001");
            app.Find("form").Submit();
            app.WaitForAssertion(() => Assert.Contains("OTP Verification (Forgot Password)", app.Markup));
            Type(app, null, null, KeptOtp("9800000001"));
            Click(app, "Verify OTP");
            app.WaitForAssertion(() => Assert.EndsWith("/forgotPasswordUser/M0001", Navigation.Uri));

            SetPasswords(app, "Sita@1234", "Sita@4321");
            app.WaitForAssertion(() => Assert.Contains("Please Enter Matching Passwords", app.Markup));
            SetPasswords(app, "Sita@1234", "Sita@1234");
            app.WaitForAssertion(() => Assert.EndsWith("/login", Navigation.Uri));
            Assert.Contains("Password Changed", app.Markup);

            await SignIn("M0001", "Sita@1234");
            // The earlier password no longer signs in once the new one is set.
            Assert.False((await Services.GetRequiredService<IAuthenticationManager>().Login(new TokenRequest { UserName = "M0001", Password = "Member@123" })).Succeeded);
        }
    }
}
