/*
 * Renders a fixed heading for the loan payment request area by building its render tree by hand:
 * one legend element, placed with inline margins, wrapping bold text. The framework fills the
 * fourteen injected services when it creates the component, before the first render. The output
 * takes no parameters or state, so every render emits the same markup.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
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
    /// Marks the component as needing an authorized user; whether this blocks rendering depends on
    /// the host using an authorizing route view.
    /// </summary>
    [Authorize]
    public class LoanRequest : ComponentBase
    {
        /// <summary>
        /// Injected properties are set from the dependency container when the component is created;
        /// a missing registration throws at that point.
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

        /// <summary>
        /// The literal sequence numbers 0, 1, 2 let Blazor's diffing match frames between renders,
        /// so they must stay constants rather than computed values.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "Legend");
            // Attributes must be added right after OpenElement and before any content, or the
            // builder rejects them.
            builder.AddAttribute(1, "style", "margin-left: 40%;margin-top:6%");
            // Markup content is inserted as raw HTML without encoding, so the bold tag renders as
            // formatting.
            builder.AddMarkupContent(2, "<b>More Pay Details</b>");
            builder.CloseElement();
        }
    }
}
