/*
 * Backs a page, reachable without sign-in, that sets a new password for the client ID in its
 * route. SubmitAsync checks that the two password fields match and sends them through
 * IUserManager.ForgotPasswordUser. It goes to the login route only when the reply is exactly
 * Password Changed.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using SelviNex.Application.Requests.Identity;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using System.Threading.Tasks;

namespace SelviNex.Client.Pages.Identity
{
    [AllowAnonymous]
    [Layout(typeof(Shared.MainLayout))]
    [Route("/forgotPasswordUser/{ClientId}")]
    public partial class ForgotPasswordUser
    {
        [Inject] private IStringLocalizer<ForgotPasswordUser> _localizer { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private IUserManager UserManager { get; set; }

        [Parameter] public string ClientId { get; set; }

        private ForgotPasswordInsertUser _forgotPasswordInsertUser = new ForgotPasswordInsertUser();

        private async Task SubmitAsync()
        {
            // A blank or mismatched password stops here with a snackbar, and no request is made.
            if (string.IsNullOrEmpty(_forgotPasswordInsertUser.Password) || _forgotPasswordInsertUser.Password != _forgotPasswordInsertUser.ConfirmPassword)
            {
                _snackBar.Add("Please Enter Matching Passwords", Severity.Error);
                return;
            }
            // Unlike InsertUser, the route value is copied as is, with no Base64 decoding, and
            // only at submit time.
            _forgotPasswordInsertUser.ClientId = ClientId;
            var response = await UserManager.ForgotPasswordUser(_forgotPasswordInsertUser);
            if (response.Message == "Password Changed")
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
