/*
 * Registration and password-recovery calls: sending and checking one-time codes, checking whether
 * a user is available, and inserting or updating a user; each call answers with a
 * RegisterResponseModel rather than a Result wrapper.
 */
using SelviNex.Application.Requests.Identity;

namespace SelviNex.Client.Infrastructure.Managers.Identity.Users
{
    public interface IUserManager
    {
        Task<RegisterResponseModel> VerifyOTP(string phoneNumber, string otp);

        Task<RegisterResponseModel> RegistrationOTP(RegisterRequest request);

        Task<RegisterResponseModel> OTPCHECK(SmsOtpRequestModel model);

        Task<RegisterResponseModel> CheckUserAvailability(RegisterRequest request);

        Task<RegisterResponseModel> ForgotPasswordOTP(RegisterRequest request);

        Task<RegisterResponseModel> InsertUser(ForgotPasswordInsertUser request);

        Task<RegisterResponseModel> ForgotPasswordUser(ForgotPasswordInsertUser request);
    }
}
