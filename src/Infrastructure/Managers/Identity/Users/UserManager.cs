/*
 * Posts registration and forgot-password requests to the OTP endpoints and binds each reply body
 * to RegisterResponseModel. Each method takes the same two steps, a JSON post and then a JSON read
 * of the body, without inspecting the status code, so callers learn the outcome only from the
 * fields of that model.
 */
using SelviNex.Application.Requests.Identity;
using SelviNex.Shared.Routes;
using System.Net.Http.Json;

namespace SelviNex.Client.Infrastructure.Managers.Identity.Users
{
    public class UserManager : IUserManager
    {
        private readonly HttpClient _httpClient;

        public UserManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<RegisterResponseModel> VerifyOTP(string phoneNumber, string otp)
        {
            // The phone number and code are sent as an anonymous object whose two properties form
            // the whole request body.
            var response = await _httpClient.PostAsJsonAsync(OtpEndpoints.VerifyOtp, new { PhoneNumber = phoneNumber, Otp = otp });
            return await response.Content.ReadFromJsonAsync<RegisterResponseModel>();
        }

        public async Task<RegisterResponseModel> RegistrationOTP(RegisterRequest request)
        {
            // RegistrationOTP, CheckUserAvailability and ForgotPasswordOTP all post the same
            // RegisterRequest shape; only the endpoint differs.
            var response = await _httpClient.PostAsJsonAsync(OtpEndpoints.RegistrationOtp, request);
            return await response.Content.ReadFromJsonAsync<RegisterResponseModel>();
        }

        public async Task<RegisterResponseModel> OTPCHECK(SmsOtpRequestModel model)
        {
            // Takes a SmsOtpRequestModel instead of a phone number and code pair, and posts it to
            // a different endpoint from VerifyOTP.
            var response = await _httpClient.PostAsJsonAsync(OtpEndpoints.OtpCheck, model);
            return await response.Content.ReadFromJsonAsync<RegisterResponseModel>();
        }

        public async Task<RegisterResponseModel> CheckUserAvailability(RegisterRequest request)
        {
            var response = await _httpClient.PostAsJsonAsync(OtpEndpoints.CheckUserAvailability, request);
            return await response.Content.ReadFromJsonAsync<RegisterResponseModel>();
        }

        public async Task<RegisterResponseModel> ForgotPasswordOTP(RegisterRequest request)
        {
            var response = await _httpClient.PostAsJsonAsync(OtpEndpoints.ForgotPasswordOtp, request);
            return await response.Content.ReadFromJsonAsync<RegisterResponseModel>();
        }

        public async Task<RegisterResponseModel> InsertUser(ForgotPasswordInsertUser request)
        {
            // InsertUser and ForgotPasswordUser share the ForgotPasswordInsertUser body and differ
            // only in the endpoint they post to.
            var response = await _httpClient.PostAsJsonAsync(OtpEndpoints.InsertUser, request);
            return await response.Content.ReadFromJsonAsync<RegisterResponseModel>();
        }

        public async Task<RegisterResponseModel> ForgotPasswordUser(ForgotPasswordInsertUser request)
        {
            var response = await _httpClient.PostAsJsonAsync(OtpEndpoints.ForgotPasswordUser, request);
            return await response.Content.ReadFromJsonAsync<RegisterResponseModel>();
        }
    }
}
