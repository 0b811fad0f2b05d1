/*
 * Renders a MudBlazor select whose options come from TableSetupManager.GetAllAsync for the table
 * named by TableName. Each option's value is the row Id as a string, and its text is the row Name.
 * The list is fetched in OnInitializedAsync and again after every render, and LoadDropDown can put
 * a "Select" (Id 0) and an "All" (Id -1) entry at the top. The chosen value lives in BindingValue,
 * which both the inner select and the InitialValue parameter write to. Each real change is
 * reported to the parent through ValueChanged and triggers a re-render.
 */
using System.Collections.Generic;
using System.Linq;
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
using SelviNex.Client.Infrastructure.Managers.Settings.TableSetup;

namespace SelviNex.Client.Shared.Components
{
    [Authorize]
    public class GenericSelectDropDown : ComponentBase
    {
        [Parameter]
        public string TableName { get; set; }

        [Parameter]
        public string LabelName { get; set; }

        [Parameter]
        public Margin Margin { get; set; }

        [Parameter]
        public Variant Variant { get; set; }

        [Parameter]
        public string InitialValue { get; set; }

        [Parameter]
        public bool All { get; set; }

        [Parameter]
        public bool Select { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Inject] private ITableSetupManager TableSetupManager { get; set; }

        [Inject] private IStringLocalizer<GenericSelectDropDown> _localizer { get; set; }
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
        /// Current selection as the string form of an item Id, or null before anything is chosen or
        /// applied.
        /// </summary>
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
                // This guard keeps the callback silent when the value is unchanged.
                if (_value == value) { return; }
                _value = value;
                // The parent callback is started but not awaited, so the setter stays synchronous
                // and StateHasChanged runs before the parent finishes handling the value.
                ValueChanged.InvokeAsync(value);
                StateHasChanged();
            }
        }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        /// <summary>
        /// Options shown in the select; a successful load replaces the whole list with a new one,
        /// so All and Select entries are inserted into a fresh list each time rather than piling
        /// up.
        /// </summary>
        private List<GetAllTableSetupResponse> _items = new List<GetAllTableSetupResponse>();

        private GetAllTableSetupResponse _tablesetup = new GetAllTableSetupResponse();

        protected override async Task OnInitializedAsync()
        {
            // LabelName falls back to TableName before the first render, because the label text is
            // looked up in the localizer by this key.
            if (string.IsNullOrEmpty(LabelName))
            {
                LabelName = TableName;
            }
            await LoadDropDown();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The list is fetched again after each render; _items is replaced, but no re-render is
            // requested here, so a changed list shows only on the next render, such as one caused
            // by a selection.
            await LoadDropDown();
            if (string.IsNullOrEmpty(LabelName))
            {
                LabelName = TableName;
            }

            // An empty InitialValue, or one already applied, leaves the current selection as it is,
            // so a parent passing the same value again does not undo the user's pick.
            if (!string.IsNullOrEmpty(InitialValue) && InitialValue != _initialValue)
            {
                BindingValue = _initialValue = InitialValue;
            }
        }

        private async Task LoadDropDown()
        {
            var response = await TableSetupManager.GetAllAsync(TableName);
            // On failure _items keeps what it held before, with its All and Select entries, and each
            // server message is shown as an error toast.
            if (response.Succeeded)
            {
                _items = response.Data.ToList();
            }
            else
            {
                foreach (var message in response.Messages)
                {
                    _snackBar.Add(message, Severity.Error);
                }
            }

            // Both inserts go to index 0, so Select ends up above All: with both flags set and a
            // server list of [5 A], the result is [Select 0, All -1, A 5], rendered with values
            // "0", "-1" and "5".
            if (All && response.Succeeded)
            {
                _items.Insert(0, new GetAllTableSetupResponse() { Id = -1, Name = "All" });
            }

            if (Select && response.Succeeded)
            {
                _items.Insert(0, new GetAllTableSetupResponse() { Id = 0, Name = "Select" });
            }
        }

        /// <summary>
        /// Builds the markup by hand with fixed sequence numbers so Blazor's diffing lines
        /// attributes up across renders; the items loop reuses 11 to 14 for every item.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSelect<string>>(0);
            builder.AddAttribute(1, "Label", (string)_localizer[LabelName]);
            builder.AddAttribute(2, "Disabled", Disabled);
            builder.AddAttribute(3, "Format", "F2");
            builder.AddAttribute(4, "Variant", Variant);
            builder.AddAttribute(5, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(6, "Margin", Margin);
            builder.AddAttribute(7, "OffsetY", true);
            builder.AddAttribute(8, "Value", BindingValue);
            // A pick in the select goes through the BindingValue setter, which notifies the parent
            // and re-renders, giving two-way binding.
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => BindingValue = value));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(itemsBuilder =>
            {
                foreach (var item in _items)
                {
                    itemsBuilder.OpenComponent<MudSelectItem<string>>(11);
                    // Option values are Id strings, so a parent's InitialValue must equal one of
                    // them, such as "5", to preselect an item.
                    itemsBuilder.AddAttribute(12, "Value", item.Id.ToString());
                    itemsBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(14, item.Name);
                    }));
                    itemsBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
}
