/*
 * Backs a page, reachable without sign-in, that registers a user from values in its address.
 * OnParametersSet decodes the Base64 client ID and phone number. SubmitAsync checks the passwords
 * and sends the model through IUserManager.InsertUser. Only the exact reply message counts as
 * success, and then the page moves to the login route.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using SelviNex.Application.Requests.Identity;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using System;
using System.Text;
using System.Threading.Tasks;

namespace SelviNex.Client.Pages.Authentication
{
    [AllowAnonymous]
    [Layout(typeof(Shared.MainLayout))]
    [Route("/InsertUser/{ClientId}/{PhoneNumber}")]
    public partial class InsertUser
    {
        [Inject] private IStringLocalizer<InsertUser> _localizer { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private IUserManager UserManager { get; set; }

        /// <summary>Base64 of the client ID, as OTPCheck puts it in the address.</summary>
        [Parameter] public string ClientId { get; set; }

        /// <summary>Base64 of the phone number, as OTPCheck puts it in the address.</summary>
        [Parameter] public string PhoneNumber { get; set; }

        /// <summary>
        /// Created once per component instance, so passwords the user has typed survive
        /// OnParametersSet, which only overwrites ClientId.
        /// </summary>
        private ForgotPasswordInsertUser _insertUserModel = new ForgotPasswordInsertUser();
        private string _phoneNumber;

        protected override void OnParametersSet()
        {
            // Convert.FromBase64String throws FormatException on text that is not valid Base64, so
            // a malformed address fails while the parameters are being set.
            _insertUserModel.ClientId = Encoding.UTF8.GetString(Convert.FromBase64String(ClientId));
            _phoneNumber = Encoding.UTF8.GetString(Convert.FromBase64String(PhoneNumber));
        }

        private async Task SubmitAsync()
        {
            // An empty or mismatched password stops here with an error snackbar, and no request is
            // sent.
            if (string.IsNullOrEmpty(_insertUserModel.Password) || _insertUserModel.Password != _insertUserModel.ConfirmPassword)
            {
                _snackBar.Add("Please Enter Matching Passwords", Severity.Error);
                return;
            }
            var response = await UserManager.InsertUser(_insertUserModel);
            // The whole message is compared exactly; any other text is shown as an error and the
            // page stays open.
            if (response.Message == "User Registered")
            {
                _snackBar.Add(response.Message, Severity.Success);
                _navigationManager.NavigateTo("/login");
            }
            else
            {
                _snackBar.Add(response.Message, Severity.Error);
            }
        }
    }
}
