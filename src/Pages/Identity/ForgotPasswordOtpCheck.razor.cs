/*
 * Provides a Blazor page, reached with a client id and phone number in its route, where a user
 * either checks a typed OTP or asks for a new one. VerifyOtp sends the phone number and code to
 * the user manager and, on success, moves on to the forgot-password user page with the same client
 * id. ResendOTP first has the phone number checked and only then sends a one-entry SMS request.
 * Both methods judge the outcome by the exact response message text and report it in a snackbar.
 */
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using SelviNex.Application.Requests.Identity;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelviNex.Client.Pages.Identity
{
    [Authorize]
    [AllowAnonymous]
    [Layout(typeof(Shared.MainLayout))]
    [Route("/ForgotPasswordOtpcheck/{ClientId}/{PhoneNumber}")]
    public partial class ForgotPasswordOtpCheck
    {
        /// <summary>
        /// Both values come from the route; PhoneNumber is used for checking and resending, while
        /// ClientId is only passed on.
        /// </summary>
        [Parameter] public string ClientId { get; set; }
        [Parameter] public string PhoneNumber { get; set; }
        string OTPValue;

        FluentValidationValidator _fluentValidationValidator;

        [Inject]
        IUserManager UserManager { get; set; }

        protected override async Task OnInitializedAsync()
        {
        }

        public async Task  VerifyOtp()
        {
            var response = await UserManager.VerifyOTP(PhoneNumber, OTPValue);
            // Success needs this exact text, case included; any other message is shown as an error
            // and the page stays.
            if(response.Message == "OTP VERIFIED")
            {
                _snackBar.Add(response.Message, Severity.Success);
                // forceLoad and replace are both false, so navigation stays client-side and adds a
                // history entry.
                _navigationManager.NavigateTo($"/forgotPasswordUser/{ClientId}",false,false);
            }
            else
            {
                _snackBar.Add(response.Message, Severity.Error);
            }
        }

        public async Task ResendOTP()
        {
            RegisterRequest request = new RegisterRequest();
            request.ClientId = ClientId;
            request.PhoneNumber = PhoneNumber;

            List<Jsondata> items = new List<Jsondata>();
            Jsondata smsRequest = new Jsondata();
            smsRequest.COMPANYCODE = "eldania";
            smsRequest.MEMBERNO = "";
            smsRequest.PHONENO = PhoneNumber;
            // The server that sends the SMS adds the OTP it made for this phone.
            smsRequest.SMS = "Your verification OTP code is : ";
            // Both dates use today's date in the current culture's short date format, so the text
            // varies by culture.
            smsRequest.MEETINGDATE = DateTime.Now.Date.ToShortDateString();
            smsRequest.CREATEDDATE = DateTime.Now.Date.ToShortDateString();
            smsRequest.BRANCH_ID = 0;
            smsRequest.CENTERCODE = "";
            smsRequest.STATUS = "false";
            items.Add(smsRequest);


            SmsOtpRequestModel model = new SmsOtpRequestModel();
            model.jsondata = items;
            model.companycode = "31";

            // The SMS model built above is sent only if this check returns "Phone Number
            // Verified"; otherwise no SMS request is made.
            var response = await UserManager.ForgotPasswordOTP(request);
            if (response.Message == "Phone Number Verified")
            {
                var otpResult = await UserManager.OTPCHECK(model);
                if (otpResult.Message == "SUCCESS")
                {
                    _snackBar.Add("OTP SEND", Severity.Success);
                }
                else
                {
                    _snackBar.Add("Could Not Send OTP", Severity.Error);
                }
            }
            else
            {
                _snackBar.Add(response.Message, Severity.Error);
            }
        }

    }
}
