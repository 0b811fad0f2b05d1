/*
 * Runs a routed page's forgot-password flow. SubmitAsync checks that the account exists, asks the
 * server to confirm the phone number for a reset, and only then requests an SMS OTP for that
 * phone. Each step continues only on an exact message string returned by the user manager; any
 * other result ends the flow with a snackbar error. On success the user goes to the OTP check page
 * with the client id and phone number in the route.
 */
#pragma warning disable CS1591

using System.Net.Http;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using Blazored.FluentValidation;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using System.Linq.Expressions;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Application.Requests.Identity;
using SelviNex.Shared.Settings;
using SelviNex.Client.Pages.Authentication;

namespace SelviNex.Client.Pages.Identity
{
    [Authorize]
    [AllowAnonymous]
    [Layout(typeof(Shared.MainLayout))]
    [Route("/ForgotPassword")]
    public partial class ForgotPasswordNew
    {
        [Inject] IStringLocalizer<Register> _localizer { get; set; }
        [Inject] private GlobalVariable _globalVariable { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private ISessionStorageService _sessionStorage { get; set; }
        [Inject] private IUserManager _userManager { get; set; }
        [Inject] private ClientPreferenceManager _clientPreferenceManager { get; set; }
        [Inject] private IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private HrStateProvider _stateProvider { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private IAccountManager _accountManager { get; set; }
        [Inject] private IAuthenticationManager _authenticationManager { get; set; }
        [Inject] private IUserManager UserManager { get; set; }



        /// <summary>
        /// SubmitAsync does not call this validator or read Validated, so submitting here runs no
        /// validation of its own.
        /// </summary>
        FluentValidationValidator _fluentValidationValidator;
        bool Validated = true;

        /// <summary>
        /// Model ForgotPassword USER
        /// </summary>
        private RegisterRequest _ForgotPasswordUserModel = new RegisterRequest();


        /// <summary>
        /// Forgot PasswordOTP
        /// </summary>
        private async Task SubmitAsync()
        {
            // Only the exact message "OK" continues. Any other value shows "User Not Found" and
            // makes no further server calls.
            var availability = await UserManager.CheckUserAvailability(_ForgotPasswordUserModel);
            if (availability.Message == "OK")
            {
                // The SMS payload is a one-item list. Only the phone number comes from the form;
                // the other fields are fixed values plus today's date, formatted with the current
                // culture's short date pattern.
                List<Jsondata> items = new List<Jsondata>();
                Jsondata item = new Jsondata();
                item.COMPANYCODE = "eldania";
                item.MEMBERNO = "";
                item.PHONENO = _ForgotPasswordUserModel.PhoneNumber;
                // The server that sends the SMS adds the OTP it made for this phone.
                item.SMS = "Your verification OTP code is : ";
                item.MEETINGDATE = DateTime.Now.Date.ToShortDateString();
                item.CREATEDDATE = DateTime.Now.Date.ToShortDateString();
                item.BRANCH_ID = 0;
                item.CENTERCODE = "";
                item.STATUS = "false";
                items.Add(item);

                // Built before the reset check but sent only in the "Phone Number Verified"
                // branch, so no SMS request goes out for an unregistered user.
                SmsOtpRequestModel otpRequest = new SmsOtpRequestModel
                {
                    jsondata = items,
                    companycode = "31"
                };

                // Messages are compared exactly and case-sensitively. A message that matches
                // neither known case is shown to the user unchanged in the last branch.
                RegisterResponseModel response = await UserManager.ForgotPasswordOTP(_ForgotPasswordUserModel);
                if (response.Message == "Not Registered User")
                {
                    _snackBar.Add("Please Check Credentials Again.(User may not be registered)", Severity.Error);
                }
                else if (response.Message == "Phone Number Verified")
                {
                    // This third call is the one that triggers the SMS. Its result alone decides
                    // between navigating away and staying on the page.
                    var otpResult = await UserManager.OTPCHECK(otpRequest);
                    if (otpResult.Message == "SUCCESS")
                    {
                        _snackBar.Add("OTP SEND", Severity.Success);
                        // The route is built by plain concatenation, so the values appear
                        // unencoded in the path. For example, client 7 and phone 5551234 give
                        // ForgotPasswordOtpcheck/7/5551234.
                        _navigationManager.NavigateTo("ForgotPasswordOtpcheck/" + _ForgotPasswordUserModel.ClientId + "/" + _ForgotPasswordUserModel.PhoneNumber);

                    }
                    else
                    {
                        // The user stays on this page, and submitting again repeats all three
                        // server calls from the start.
                        _snackBar.Add("Could Not Send OTP", Severity.Error);
                    }
                }
                else
                {
                    _snackBar.Add(response.Message, Severity.Error);
                }
            }
            else
            {
                _snackBar.Add("User Not Found", Severity.Error);
            }

        }
    }
}
