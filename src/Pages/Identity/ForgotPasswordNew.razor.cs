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
            var response0 = await UserManager.CheckUserAvailability(_ForgotPasswordUserModel);
            if (response0.Message == "OK")
            {
                List<Jsondata> items1 = new List<Jsondata>();
                Jsondata item1 = new Jsondata();
                item1.COMPANYCODE = "eldania";
                item1.MEMBERNO = "";
                item1.PHONENO = _ForgotPasswordUserModel.PhoneNumber;
                // The server that sends the SMS adds the OTP it made for this phone.
                item1.SMS = "Your verification OTP code is : ";
                item1.MEETINGDATE = DateTime.Now.Date.ToShortDateString().ToString();
                item1.CREATEDDATE = DateTime.Now.Date.ToShortDateString().ToString();
                item1.BRANCH_ID = 0;
                item1.CENTERCODE = "";
                item1.STATUS = "false";
                items1.Add(item1);

                SmsOtpRequestModel model1 = new SmsOtpRequestModel
                {
                    jsondata = items1,
                    companycode = "31"
                };

                RegisterResponseModel response = await UserManager.ForgotPasswordOTP(_ForgotPasswordUserModel);
                if (response.Message == "Not Registered User")
                {
                    _snackBar.Add("Please Check Credentials Again.(User may not be registered)", Severity.Error);
                }
                else if (response.Message == "Phone Number Verified")
                {
                    var response1 = await UserManager.OTPCHECK(model1);
                    if (response1.Message == "SUCCESS")
                    {
                        _snackBar.Add("OTP SEND", Severity.Success);
                        _navigationManager.NavigateTo("ForgotPasswordOtpcheck/" + _ForgotPasswordUserModel.ClientId + "/" + _ForgotPasswordUserModel.PhoneNumber);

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
            else
            {
                _snackBar.Add("User Not Found", Severity.Error);
            }

        }
    }
}
