namespace SelviNex.Shared.Routes
{
    public static class OtpEndpoints
    {
        public const string CheckUserAvailability = "api/identity/user/check-availability";

        public static string RegistrationOtp(string otp) => $"api/identity/user/registration-otp?otp={otp}";

        public static string ForgotPasswordOtp(string otp) => $"api/identity/user/forgot-password-otp?otp={otp}";

        public const string VerifyOtp = "api/identity/user/verify-otp";

        public const string OtpCheck = "api/identity/user/otpcheck";

        public const string InsertUser = "api/identity/user/insert-user";

        public const string ForgotPasswordUser = "api/identity/user/forgot-password-user";
    }
}
