using SelviNex.Application.Requests.Identity;
using SelviNex.Server.Data;
using SelviNex.Shared.Routes;
using System.Security.Cryptography;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of identity: OTP.</summary>
    public static class OtpApi
    {
        private static readonly TimeSpan OtpLifetime = TimeSpan.FromMinutes(5);

        public static void Map(RouteGroupBuilder api)
        {
            api.MapPost(OtpEndpoints.CheckUserAvailability.Substring(4), (RegisterRequest request, Store store) =>
                Answer(store.Users.Any(u => u.ClientId != null && u.ClientId == request.ClientId && u.Phone == request.PhoneNumber) ? "OK" : "User Not Found"));
            api.MapPost(OtpEndpoints.RegistrationOtp.Substring(4), (RegisterRequest request, Store store) =>
            {
                lock (store.Sync)
                {
                    var member = store.Member(request.ClientId);
                    if (member == null)
                    {
                        return Answer("Member Not Found");
                    }
                    if (member.PhoneNumber != request.PhoneNumber)
                    {
                        return Answer("Phone Number Does Not Match");
                    }
                    if (store.Users.Any(u => u.ClientId == member.MemberId))
                    {
                        return Answer("User Already Registered");
                    }
                    Keep(store, request.PhoneNumber);
                    return Answer("Phone Number Verified");
                }
            });
            api.MapPost(OtpEndpoints.ForgotPasswordOtp.Substring(4), (RegisterRequest request, Store store) =>
            {
                lock (store.Sync)
                {
                    var user = store.Users.FirstOrDefault(u => u.ClientId != null && u.ClientId == request.ClientId);
                    if (user == null)
                    {
                        return Answer("Not Registered User");
                    }
                    if (user.Phone != request.PhoneNumber)
                    {
                        return Answer("Phone Number Does Not Match");
                    }
                    Keep(store, request.PhoneNumber);
                    return Answer("Phone Number Verified");
                }
            });
            api.MapPost(OtpEndpoints.VerifyOtp.Substring(4), (VerifyOtpRequest request, Store store) =>
            {
                lock (store.Sync)
                {
                    var code = store.Otp.Codes.FirstOrDefault(c => c.PhoneNumber == request.PhoneNumber);
                    if (code == null || code.Otp != request.Otp)
                    {
                        return Answer("Invalid OTP");
                    }
                    if (DateTime.Now - code.CreatedAt > OtpLifetime)
                    {
                        return Answer("OTP Expired");
                    }
                    store.Otp.Codes.Remove(code);
                    store.Otp.Verified[request.PhoneNumber] = DateTime.Now;
                    return Answer("OTP VERIFIED");
                }
            });
            // Each SMS ends with the OTP kept for its phone, which only the server knows; in place of
            // the SMS gateway (whose credentials stay on the server) nothing is sent, it is printed here.
            api.MapPost(OtpEndpoints.OtpCheck.Substring(4), (SmsOtpRequestModel model, Store store) =>
            {
                if (model.jsondata == null || model.jsondata.Count == 0)
                {
                    return Answer("FAILED");
                }
                lock (store.Sync)
                {
                    var codes = model.jsondata.Select(item => store.Otp.Codes.FirstOrDefault(c => c.PhoneNumber == item.PHONENO)).ToList();
                    if (codes.Contains(null))
                    {
                        return Answer("FAILED");
                    }
                    foreach (var (item, code) in model.jsondata.Zip(codes))
                    {
                        var sms = new SmsRow { PhoneNumber = item.PHONENO, Text = item.SMS + code.Otp, SentAt = DateTime.Now };
                        store.Otp.Outbox.Add(sms);
                        Console.WriteLine($"SMS to {sms.PhoneNumber} at {sms.SentAt:yyyy-MM-dd HH:mm:ss}: {sms.Text}");
                    }
                }
                return Answer("SUCCESS");
            });
            api.MapPost(OtpEndpoints.InsertUser.Substring(4), (ForgotPasswordInsertUser request, Store store) =>
            {
                lock (store.Sync)
                {
                    if (store.Users.Any(u => u.ClientId != null && u.ClientId == request.ClientId))
                    {
                        return Answer("User Already Registered");
                    }
                    var member = store.Member(request.ClientId);
                    if (member == null || !Verified(store, member.PhoneNumber))
                    {
                        return Answer("OTP Not Verified");
                    }
                    store.Users.Add(new UserRow
                    {
                        UserId = "U" + (store.Users.Count + 1),
                        UserName = member.MemberId,
                        Password = request.Password,
                        UserTypeId = 3,
                        BranchId = member.BranchId,
                        ClientId = member.MemberId,
                        Name = member.MemberName,
                        Email = "",
                        Phone = member.PhoneNumber,
                    });
                    return Answer("User Registered");
                }
            });
            api.MapPost(OtpEndpoints.ForgotPasswordUser.Substring(4), (ForgotPasswordInsertUser request, Store store) =>
            {
                lock (store.Sync)
                {
                    var user = store.Users.FirstOrDefault(u => u.ClientId != null && u.ClientId == request.ClientId);
                    if (user == null)
                    {
                        return Answer("User Not Found");
                    }
                    if (!Verified(store, user.Phone))
                    {
                        return Answer("OTP Not Verified");
                    }
                    user.Password = request.Password;
                    return Answer("Password Changed");
                }
            });
        }

        private static bool Verified(Store store, string phoneNumber) =>
            store.Otp.Verified.TryGetValue(phoneNumber, out var verifiedAt) && DateTime.Now - verifiedAt <= OtpLifetime;

        /// <summary>Makes a new 6-digit OTP for the phone and keeps it in place of the last one.</summary>
        private static void Keep(Store store, string phoneNumber)
        {
            store.Otp.Codes.RemoveAll(c => c.PhoneNumber == phoneNumber);
            store.Otp.Codes.Add(new OtpRow { PhoneNumber = phoneNumber, Otp = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6"), CreatedAt = DateTime.Now });
        }

        private static RegisterResponseModel Answer(string message) => new RegisterResponseModel { Message = message };

        public class VerifyOtpRequest
        {
            public string PhoneNumber { get; set; }

            public string Otp { get; set; }
        }
    }
}
