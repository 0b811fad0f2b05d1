/*
 * Defines the registration, OTP and password-reset paths, all under "api/identity/user/". Each is
 * a fixed constant with no parameters.
 */
namespace SelviNex.Shared.Routes
{
    public static class OtpEndpoints
    {
        public const string CheckUserAvailability = "api/identity/user/check-availability";

        public const string RegistrationOtp = "api/identity/user/registration-otp";

        public const string ForgotPasswordOtp = "api/identity/user/forgot-password-otp";

        public const string VerifyOtp = "api/identity/user/verify-otp";

        public const string OtpCheck = "api/identity/user/otpcheck";

        public const string InsertUser = "api/identity/user/insert-user";

        public const string ForgotPasswordUser = "api/identity/user/forgot-password-user";
    }
}
