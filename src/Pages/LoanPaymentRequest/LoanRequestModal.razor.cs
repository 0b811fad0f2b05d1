/*
 * Declares a second authorization-gated component for the loan payment request area. It receives
 * the same fourteen injected services as LoanRequest but defines no output of its own. The class
 * is not partial and does not override BuildRenderTree, so ComponentBase's default render leaves
 * it empty.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Blazored.SessionStorage;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Shared.Constants.Application;
using SelviNex.Shared.Settings;
using System.Security.Claims;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using SelviNex.Application.Interfaces.Services;
using SelviNex.Shared.Constants.Localization;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.Interceptors;

namespace SelviNex.Client.Pages.LoanPaymentRequest
{
    /// <summary>
    /// The authorization attribute is inherited by neither base nor derived types here; it applies
    /// to this component alone.
    /// </summary>
    [Authorize]
    public class LoanRequestModal : ComponentBase
    {
        /// <summary>
        /// Each injected property is resolved per component instance, so scoped services are shared
        /// with LoanRequest within the same user circuit.
        /// </summary>
        [Inject] private GlobalVariable _globalVariable { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private ISessionStorageService _sessionStorage { get; set; }
        [Inject] private IUserManager _userManager { get; set; }
        [Inject] private ClientPreferenceManager _clientPreferenceManager { get; set; }
        [Inject] private IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private System.Net.Http.HttpClient _httpClient { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private HrStateProvider _stateProvider { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private IAccountManager _accountManager { get; set; }
        [Inject] private IAuthenticationManager _authenticationManager { get; set; }
    }
}
