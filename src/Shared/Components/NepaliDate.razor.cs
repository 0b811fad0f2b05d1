/*
 * Renders a MudBlazor text field for a date typed as YY/MM/DD and hands its input element's id to
 * the JavaScript function LoadDatePicker once the element is in the page. Each component instance
 * gives its input a fresh GUID as id through InputAttributes, and that id is the one sent to the
 * script. The text lives in BindingValue, which is written both by the field's TextChanged and by
 * the InitialValue parameter after rendering. Each real change goes to the parent through
 * ValueChanged and re-renders the field.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using Blazored.FluentValidation;
using Blazored.SessionStorage;
using MudBlazor;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Shared.Constants.Permission;
using SelviNex.Shared.Settings;
using Microsoft.JSInterop;
using SelviNex.Application.Features.TableSetup.Queries.GetAll;
using SelviNex.Application.Requests.Identity;
using SelviNex.Shared.Constants.Localization;

namespace SelviNex.Client.Shared.Components
{
    [Authorize]
    public class NepaliDate : ComponentBase
    {
        [Parameter]
        public string LabelName { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public string InitialValue { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject] private IStringLocalizer<NepaliDate> _localizer { get; set; }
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

        /// <summary>
        /// The GUID is created once per instance and passed to the text field as UserAttributes, so
        /// the rendered input carries it and LoadDatePicker receives this instance's element id
        /// rather than another's.
        /// </summary>
        private Dictionary<string, object> InputAttributes { get; set; } = new Dictionary<string, object>()
        {
            { "id", Guid.NewGuid().ToString() }
        };

        private string _value;
        /// <summary>
        /// Last InitialValue copied into BindingValue, compared against InitialValue after each
        /// render.
        /// </summary>
        private string _initialValue;

        public string BindingValue
        {
            get { return _value; }
            set
            {
                // Equal values return early, so a TextChanged that repeats the current text sends
                // nothing to the parent.
                if (_value == value) { return; }
                _value = value;
                // The parent callback is not awaited; the setter stays synchronous and queues the
                // re-render right away.
                ValueChanged.InvokeAsync(value);
                StateHasChanged();
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstrender)
        {
            // The id is read back from InputAttributes by key; it stays empty only if the
            // dictionary has no "id" entry.
            string id = "";
            foreach (var attr in InputAttributes)
            {
                if (attr.Key == "id")
                {
                    id = attr.Value.ToString();
                }
            }

            // The script is called only after the first render, once the input element exists in
            // the page, and not again on later renders.
            if (firstrender)
            {
                await JSRuntime.InvokeVoidAsync("LoadDatePicker", id);
            }

            // A non-empty InitialValue is applied when it differs from the one applied before, so
            // a parent passing the same value again does not undo the user's edit.
            if (!string.IsNullOrEmpty(InitialValue) && InitialValue != _initialValue)
            {
                BindingValue = _initialValue = InitialValue;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddAttribute(1, "Style", "font-size:small;");
            builder.AddAttribute(2, "Placeholder", "YY/MM/DD");
            builder.AddAttribute(3, "UserAttributes", InputAttributes);
            builder.AddAttribute(4, "Label", (string)_localizer[LabelName]);
            builder.AddAttribute(5, "Variant", Variant.Outlined);
            builder.AddAttribute(6, "Margin", Margin.Dense);
            builder.AddAttribute(7, "Text", BindingValue);
            // Typing updates the value through the BindingValue setter, which reports the new text
            // to the parent.
            builder.AddAttribute(8, "TextChanged", EventCallback.Factory.Create<string>(this, value => BindingValue = value));
            builder.CloseComponent();
        }
    }
}
