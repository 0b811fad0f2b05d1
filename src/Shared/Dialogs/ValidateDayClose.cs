/*
 * Renders a MudBlazor dialog titled with an icon and the localized heading "Conflicting Operation
 * Dates.", a body with the caller's ContentText, and one filled button labelled ButtonText. The
 * tree is built by hand with RenderTreeBuilder, and each dialog slot is a RenderFragment lambda.
 * Clicking the button runs Submit, which awaits a logout through the authentication manager,
 * routes to the login page and closes the dialog through the cascaded MudDialogInstance with
 * Ok(true). The dialog must be shown via MudBlazor's dialog service so that instance is supplied.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Blazored.SessionStorage;
using SelviNex.Shared.Constants.Application;
using SelviNex.Shared.Settings;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Json;
using System;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;

namespace SelviNex.Client.Shared.Dialogs;

[Authorize]
public class ValidateDayClose : ComponentBase
{
    /// <summary>
    /// Each frame has a literal sequence number, from 0 to 21, rising in source order. Blazor
    /// matches frames between renders by these numbers, so reordering or computing them would break
    /// diffing.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        // Attributes for the MudDialog must be added right after this open and before any child
        // content. The final CloseComponent closes it.
        builder.OpenComponent<MudDialog>(0);
        // The title fragment is an h5 MudText containing the icon and then the bold heading.
        builder.AddAttribute(1, "TitleContent", (Microsoft.AspNetCore.Components.RenderFragment)((title) => {
            title.OpenComponent<MudText>(2);
            title.AddAttribute(3, "Typo", Typo.h5);
            title.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((text) => {
                text.OpenComponent<MudIcon>(5);
                // The Icon value is inline markup handed as-is to MudIcon.
                text.AddAttribute(6, "Icon", "<g><rect fill=\u0022none\u0022 height=\u002224\u0022 width=\u002224\u0022/></g><g><g><path d=\u0022M14.17,13.71l1.4-2.42c0.09-0.15,0.05-0.34-0.08-0.45l-1.48-1.16c0.03-0.22,0.05-0.45,0.05-0.68s-0.02-0.46-0.05-0.69 l1.48-1.16c0.13-0.11,0.17-0.3,0.08-0.45l-1.4-2.42c-0.09-0.15-0.27-0.21-0.43-0.15L12,4.83c-0.36-0.28-0.75-0.51-1.18-0.69 l-0.26-1.85C10.53,2.13,10.38,2,10.21,2h-2.8C7.24,2,7.09,2.13,7.06,2.3L6.8,4.15C6.38,4.33,5.98,4.56,5.62,4.84l-1.74-0.7 c-0.16-0.06-0.34,0-0.43,0.15l-1.4,2.42C1.96,6.86,2,7.05,2.13,7.16l1.48,1.16C3.58,8.54,3.56,8.77,3.56,9s0.02,0.46,0.05,0.69 l-1.48,1.16C2,10.96,1.96,11.15,2.05,11.3l1.4,2.42c0.09,0.15,0.27,0.21,0.43,0.15l1.74-0.7c0.36,0.28,0.75,0.51,1.18,0.69 l0.26,1.85C7.09,15.87,7.24,16,7.41,16h2.8c0.17,0,0.32-0.13,0.35-0.3l0.26-1.85c0.42-0.18,0.82-0.41,1.18-0.69l1.74,0.7 C13.9,13.92,14.08,13.86,14.17,13.71z M8.81,11c-1.1,0-2-0.9-2-2c0-1.1,0.9-2,2-2s2,0.9,2,2C10.81,10.1,9.91,11,8.81,11z\u0022/><path d=\u0022M21.92,18.67l-0.96-0.74c0.02-0.14,0.04-0.29,0.04-0.44c0-0.15-0.01-0.3-0.04-0.44l0.95-0.74 c0.08-0.07,0.11-0.19,0.05-0.29l-0.9-1.55c-0.05-0.1-0.17-0.13-0.28-0.1l-1.11,0.45c-0.23-0.18-0.48-0.33-0.76-0.44l-0.17-1.18 C18.73,13.08,18.63,13,18.53,13h-1.79c-0.11,0-0.21,0.08-0.22,0.19l-0.17,1.18c-0.27,0.12-0.53,0.26-0.76,0.44l-1.11-0.45 c-0.1-0.04-0.22,0-0.28,0.1l-0.9,1.55c-0.05,0.1-0.04,0.22,0.05,0.29l0.95,0.74c-0.02,0.14-0.03,0.29-0.03,0.44 c0,0.15,0.01,0.3,0.03,0.44l-0.95,0.74c-0.08,0.07-0.11,0.19-0.05,0.29l0.9,1.55c0.05,0.1,0.17,0.13,0.28,0.1l1.11-0.45 c0.23,0.18,0.48,0.33,0.76,0.44l0.17,1.18c0.02,0.11,0.11,0.19,0.22,0.19h1.79c0.11,0,0.21-0.08,0.22-0.19l0.17-1.18 c0.27-0.12,0.53-0.26,0.75-0.44l1.12,0.45c0.1,0.04,0.22,0,0.28-0.1l0.9-1.55C22.03,18.86,22,18.74,21.92,18.67z M17.63,18.83 c-0.74,0-1.35-0.6-1.35-1.35s0.6-1.35,1.35-1.35s1.35,0.6,1.35,1.35S18.37,18.83,17.63,18.83z\u0022/></g></g>");
                // The classes give the icon right margin and a negative bottom margin, spacing it
                // from the heading and lowering it slightly.
                text.AddAttribute(7, "Class", "mr-3 mb-n1");
                text.CloseComponent();
                // The newline and indentation collapse to one space between the icon and the
                // heading in the rendered HTML.
                text.AddMarkupContent(8, "\r\n            ");
                text.OpenElement(9, "b");
                // The localizer key includes the trailing period, so a resource entry must match
                // it exactly. When no entry exists, the key text itself is normally shown.
                text.AddContent(10, localizer["Conflicting Operation Dates."]);
                text.CloseElement();
            }));
            title.CloseComponent();
        }));
        builder.AddAttribute(11, "DialogContent", (Microsoft.AspNetCore.Components.RenderFragment)((content) => {
            content.OpenComponent<MudText>(12);
            content.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((text) => {
                // The body shows ContentText verbatim, with nothing localized here.
                text.AddContent(14, ContentText);
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(15, "DialogActions", (Microsoft.AspNetCore.Components.RenderFragment)((actions) => {
            actions.OpenComponent<MudButton>(16);
            // Color sets the button colour. Left unset, it is the enum's default value.
            actions.AddAttribute(17, "Color", Color);
            actions.AddAttribute(18, "Variant", Variant.Filled);
            // With this as the receiver, the click runs through this component's event handling,
            // and the component re-renders after Submit's Task finishes.
            actions.AddAttribute(19, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Func<Task>(Submit)));
            actions.AddAttribute(20, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((text) => {
                text.AddContent(21, ButtonText);
            }));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The cascaded instance is provided only when the dialog is opened through IDialogService.
    /// Without it this is null, and Close or Cancel would throw.
    /// </summary>
    [CascadingParameter]
    private MudDialogInstance MudDialog { get; set; }
    [Parameter]
    public HubConnection HubConnection { get; set; }
    /// <summary>
    /// ContentText, ButtonText and Color are expected from the opener, usually through
    /// DialogParameters using these property names.
    /// </summary>
    [Parameter]
    public string ContentText { get; set; }
    [Parameter]
    public string ButtonText { get; set; }
    [Parameter]
    public Color Color { get; set; }
    [Parameter]
    public string CurrentUserId { get; set; }

    /// <summary>
    /// Heading keys resolve against the Logout type's localization resources.
    /// </summary>
    [Inject]
    private IStringLocalizer<Logout> localizer { get; set; }
    [Inject]
    private GlobalVariable _globalVariable { get; set; }
    [Inject]
    private IJSRuntime _jsRuntime { get; set; }
    [Inject]
    private ISessionStorageService _sessionStorage { get; set; }
    [Inject]
    private IUserManager _userManager { get; set; }
    [Inject]
    private ClientPreferenceManager _clientPreferenceManager { get; set; }
    [Inject]
    private IHttpInterceptorManager _interceptor { get; set; }
    [Inject]
    private HttpClient _httpClient { get; set; }
    [Inject]
    private IDialogService _dialogService { get; set; }
    [Inject]
    private ISnackbar _snackBar { get; set; }
    [Inject]
    private IAuthorizationService _authorizationService { get; set; }
    [Inject]
    private HrStateProvider _stateProvider { get; set; }
    [Inject]
    private NavigationManager _navigationManager { get; set; }
    [Inject]
    private IAccountManager _accountManager { get; set; }
    [Inject]
    private IAuthenticationManager _authenticationManager { get; set; }

    /// <summary>
    /// The steps run in order: logout, then navigation, then close. Navigation and close happen
    /// only after Logout's Task completes; if Logout throws, the exception propagates out of Submit
    /// and the dialog stays open.
    /// </summary>
    private async Task Submit()
    {
        await _authenticationManager.Logout();
        // forceLoad false routes on the client without reloading the page. replace false adds a
        // history entry rather than replacing the current one.
        _navigationManager.NavigateTo("/login", false, false);
        // The awaiting caller gets a non-canceled result whose Data is true.
        MudDialog.Close(DialogResult.Ok(true));
    }

    /// <summary>
    /// Cancel closes the dialog as canceled, so the caller sees Canceled true.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();
}
