/*
 * Code-behind for a Blazor component that, for a signed-in user, checks permissions and claims and
 * then fills a header with either personal or organisation details. Initialization gets the
 * principal from the authentication manager, evaluates five Home policies, reads the UserTypeId
 * and BranchId claims, and then calls LoadDataAsync. That method reads the principal again from
 * the state provider. If the client id claim is blank, it shows the user's own name, email and
 * phone; otherwise it fetches organisation details for that client.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using SelviNex.Application.Requests.Identity;
using SelviNex.Application.Responses.Identity;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using System;
using System.Linq;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Threading.Tasks;
using static MudBlazor.CategoryTypes;
using SelviNex.Client.Infrastructure.Managers.OrgFullDetails;
using SelviNex.Application.Responses.OrgFullDetails;
using Microsoft.AspNetCore.Components.Forms;
using Blazored.SessionStorage;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Shared.Settings;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using System.Net.Http;
using Microsoft.AspNetCore.Components.Web;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;

namespace SelviNex.Client.Shared.Components
{
    [Authorize]
    public partial class OrgFullName
    {

        private ClaimsPrincipal _currentUser;

        /// <summary>
        /// Starts as an empty model so the markup has something to bind before the fetch in
        /// LoadDataAsync replaces it. It stays empty for users without a client id.
        /// </summary>
        private OrgDetailsModel _orgDetailsModel { get; set; } = new OrgDetailsModel();

        [Parameter]
        public string Class { get; set; }

        string UserTypeId;

        int UserType;

        /// <summary>
        /// Each flag records whether the current principal satisfies the matching Home policy. All
        /// five stay false until OnInitializedAsync has awaited every check.
        /// </summary>
        private bool _canCreateHome;
        private bool _canEditHome;
        private bool _canDeleteHome;
        private bool _canExportHome;
        private bool _canSearchHome;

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

        private bool Visible = false;

        [Inject]
        private HttpClient _httpClient { get; set; }

        [Inject] private IDialogService _dialogService { get; set; }

        [Inject] private ISnackbar _snackBar { get; set; }

        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private HrStateProvider _stateProvider { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }

        [Inject] private IAccountManager _accountManager { get; set; }

        [Inject] private IAuthenticationManager _authenticationManager { get; set; }
        [Inject] SelviNex.Client.Infrastructure.Managers.OrgFullDetails.IOrgDetailsManager orgDetailsManager { get; set; }

        private string BranchId;

        private string OrgnFullName { get; set; }
        /// <summary>
        /// Name, Email and Phone are only set on the branch where ClientId is blank; for
        /// organisation users they remain null and the org details model is filled instead.
        /// </summary>
        private string Name { get; set; }

        private string Email { get; set; }

        private string Phone { get; set; }

        private string ClientId { get; set; }

        /// <summary>
        /// Reads the user's claims and permissions, then loads the header data. The claim reads and
        /// the load both use the principal from the authentication manager, so they must come after
        /// the CurrentUser call.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Visible = false;
            _currentUser = await _authenticationManager.CurrentUser();
            // The policies are awaited one after another against the same principal. A policy that
            // fails gives Succeeded false, so its flag stays false.
            _canCreateHome = (await _authorizationService.AuthorizeAsync(_currentUser, "Home.Create")).Succeeded;
            _canEditHome = (await _authorizationService.AuthorizeAsync(_currentUser, "Home.Edit")).Succeeded;
            _canDeleteHome = (await _authorizationService.AuthorizeAsync(_currentUser, "Home.Delete")).Succeeded;
            _canExportHome = (await _authorizationService.AuthorizeAsync(_currentUser, "Home.Export")).Succeeded;
            _canSearchHome = (await _authorizationService.AuthorizeAsync(_currentUser, "Home.Search")).Succeeded;

            // SingleOrDefault returns null when the claim is absent and throws if the principal
            // carries more than one UserTypeId claim.
            UserTypeId = _currentUser.Claims
            .Where(x => x.Type == "UserTypeId")
            .Select(x => x.Value)
            .SingleOrDefault();
            UserType = int.Parse(UserTypeId);

            // The same single-claim rule applies here: a missing BranchId gives null, and
            // duplicates throw.
            BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId")
                 .Select(c => c.Value).SingleOrDefault();


            await LoadDataAsync();

        }

        private async Task LoadDataAsync()
        {
            // This principal comes from the state provider, not from the authentication manager
            // used during initialization, so the claims read below reflect that provider's current
            // state.
            var authState = await _stateProvider.GetAuthenticationStateAsync();
            var user = authState.User;
            ClientId = user.GetClientId();
            var userId = user.GetUserId();
            await _accountManager.GetProfilePictureAsync(userId);

            // Blank means null, empty or whitespace only. A client id of "   " therefore takes the
            // personal-details branch, while any other text goes to the organisation fetch.
            if (string.IsNullOrWhiteSpace(ClientId))
            {
                Name = user.GetFirstName();
                Email = user.GetEmail();
                Phone = user.GetPhoneNumber();
            }
            else
            {
                // The returned model replaces the default instance outright, so the markup sees
                // whatever the manager returns for this client id.
                _orgDetailsModel = await orgDetailsManager.getOrgDetails(ClientId);
            }
        }


    }
}
