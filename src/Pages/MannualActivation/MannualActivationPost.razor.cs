/*
 * Renders a page that records a manual activation by member id and phone number and lists existing
 * activations for the members of one branch. On initialization it resolves the current user,
 * checks two authorization policies, and picks a branch id from the user's BranchId claim or sets
 * it to -1. GetValuesbyBranch uses that id to load the branch's members into _memberList.
 * GetALlData then fetches every activation and inner-joins it with those members into
 * mannualActivationView, which the table shows. Changing the branch dropdown rewrites BranchId and
 * repeats the same load, so _memberList must be filled before the join can yield rows.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using SelviNex.Application.Requests.Identity;
using SelviNex.Application.Requests.MannualActivation;
using SelviNex.Application.Responses.ClientInfo;
using SelviNex.Application.Responses.MannualActivation;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.ClientInfo;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.MannualActivation;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Client.Shared.Components;
using SelviNex.Shared.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;

namespace SelviNex.Client.Pages.MannualActivation
{
    /// <summary>
    /// The page is reachable only by authenticated users at /MannualActivationPost and renders
    /// inside MainLayout; finer access is decided by the policy checks in OnInitializedAsync.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Components.Layout(typeof(Shared.MainLayout))]
    [Microsoft.AspNetCore.Components.Route("/MannualActivationPost")]
    public class MannualActivationPost : ComponentBase
    {
        #region Properties
        [Inject]
        private IStringLocalizer<MannualActivationPost> _localizer { get; set; }

        [Inject]
        private GlobalVariable _globalVariable { get; set; }

        [Inject]
        private IJSRuntime _jsRuntime { get; set; }

        [Inject]
        private ISessionStorageService _sessionStorage { get; set; }

        [Inject]
        private IUserManager _userManager { get; set; }

        [Inject]
        private IMannualActivationManager mannualActivationManager { get; set; }

        [Inject]
        private IClientInfoManager clientInfo { get; set; }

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
        /// Bound two-way to the Member Id and Phone Number text fields and sent as-is by SaveData;
        /// it is not reset after a save.
        /// </summary>
        private MannualActivationRequestModel model = new();
        /// <summary>
        /// Rows shown by the table, replaced wholesale by GetALlData with the joined and numbered
        /// result.
        /// </summary>
        List<MannualActivationResponseModel> mannualActivationView = new();

        /// <summary>
        /// Shared between the dropdown's initial value and the member load; it must hold an integer
        /// string because GetValuesbyBranch parses it with int.Parse.
        /// </summary>
        string BranchId;

        /// <summary>
        /// Members of the selected branch; acts as the filter side of the join in GetALlData, so
        /// while it is empty the table is empty.
        /// </summary>
        List<MemberByBranchResponseModel> _memberList { get; set; } = new();

        private ClaimsPrincipal _currentUser;
        private bool _canCreateMannual;
        private bool _canSearchMannual;
        /// <summary>
        /// True only for users without the search policy, who are locked to their own branch.
        /// </summary>
        private bool _disableBranch = false;

        /// <summary>
        /// SVG path markup handed to the Save button's StartIcon parameter.
        /// </summary>
        private const string SaveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>";

        #endregion
        #region Overrides

        /// <summary>
        /// Order matters: the user and permissions must be known before BranchId is chosen, and
        /// BranchId must be set before the first load.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _currentUser = await _authenticationManager.CurrentUser();
            // The two flags gate different things: the create flag hides or shows the entry row,
            // and the search flag decides whether the branch can be changed.
            _canCreateMannual = (await _authorizationService.AuthorizeAsync(_currentUser, "MannualActivation.Create")).Succeeded;
            _canSearchMannual = (await _authorizationService.AuthorizeAsync(_currentUser, "MannualActivaion.Search")).Succeeded;

            if (!_canSearchMannual)
            {
                _disableBranch = true;
                // Takes the user's BranchId claim; SingleOrDefault yields null when the claim is
                // absent and throws when there is more than one, and a null or non-numeric value
                // makes int.Parse in GetValuesbyBranch throw.
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
            }
            else
            {
                // -1 is both the initial dropdown value, which has All enabled, and the id passed
                // to GetMemberBranchId for searching users.
                BranchId = "-1";
            }
            await GetValuesbyBranch(BranchId);
            // Runs the join a second time after a successful member load; if that load failed,
            // _memberList is still empty and this call produces an empty table.
            await GetALlData();
        }

        /// <summary>
        /// Each builder or fragment has its own fixed sequence numbers, which Blazor uses to match
        /// frames between renders; keep them literal and unique within each builder when editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "margin-top:3%");
            builder.OpenComponent<MudText>(2);
            builder.AddAttribute(3, "Style", "font-family:'Nunito'; color:grey;font-size:20px;font-weight:bold");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(title => title.AddContent(5, _localizer["Mannual Activation"].Value)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(6, "<br>");

            // Without the create policy the whole input row, including the Save button, is left
            // out of the tree.
            if (_canCreateMannual)
            {
                builder.OpenComponent<MudGrid>(7);
                builder.AddAttribute(8, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(9);
                    grid.AddAttribute(10, "xs", 3);
                    grid.AddAttribute(11, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudTextField<string>>(12);
                        item.AddAttribute(13, "Label", "Member Id");
                        item.AddAttribute(14, "Variant", Variant.Outlined);
                        item.AddAttribute(15, "Margin", Margin.Dense);
                        item.AddAttribute(16, "Value", model.MemberId);
                        item.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.MemberId = value));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(18);
                    grid.AddAttribute(19, "xs", 3);
                    grid.AddAttribute(20, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudTextField<string>>(21);
                        item.AddAttribute(22, "Label", "Phone Number");
                        item.AddAttribute(23, "Variant", Variant.Outlined);
                        item.AddAttribute(24, "Margin", Margin.Dense);
                        item.AddAttribute(25, "Value", model.MobileNo);
                        item.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.MobileNo = value));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(27);
                    grid.AddAttribute(28, "xs", 2);
                    grid.AddAttribute(29, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudButton>(30);
                        item.AddAttribute(31, "Style", "margin-top:1%");
                        item.AddAttribute(32, "Variant", Variant.Filled);
                        item.AddAttribute(33, "StartIcon", SaveIcon);
                        // The callback is created against this component, so after SaveData
                        // completes the component re-renders.
                        item.AddAttribute(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveData));
                        item.AddAttribute(35, "Color", Color.Primary);
                        item.AddAttribute(36, "ChildContent", (RenderFragment)(button => button.AddContent(37, _localizer["Save"].Value)));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudGrid>(38);
            builder.AddAttribute(39, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(40);
                grid.AddAttribute(41, "xs", 3);
                grid.AddAttribute(42, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<GenericSelectDropDown>(43);
                    item.AddAttribute(44, "Disabled", _disableBranch);
                    item.AddAttribute(45, "All", true);
                    item.AddAttribute(46, "Margin", Margin.Dense);
                    item.AddAttribute(47, "Variant", Variant.Outlined);
                    // The lambda assigns the new id to the BranchId field before loading; the
                    // returned task is awaited by the EventCallback, so the table re-renders after
                    // the members and activations are refreshed.
                    item.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, id => GetValuesbyBranch(BranchId = id)));
                    item.AddAttribute(49, "LabelName", "Branch");
                    item.AddAttribute(50, "TableName", "Branch");
                    // Passed only as the starting value; later selections come back through
                    // ValueChanged rather than through this parameter.
                    item.AddAttribute(51, "InitialValue", BranchId);
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            builder.CloseComponent();

            RenderFragment headerContent = header =>
            {
                header.OpenComponent<MudTh>(60);
                header.AddAttribute(61, "Class", "Header");
                header.AddAttribute(62, "style", "font-size:small");
                header.AddAttribute(63, "ChildContent", (RenderFragment)(cell => cell.AddContent(64, _localizer["SN"].Value)));
                header.CloseComponent();

                header.OpenComponent<MudTh>(65);
                header.AddAttribute(66, "Class", "Header");
                header.AddAttribute(67, "style", "font-size:small");
                header.AddAttribute(68, "ChildContent", (RenderFragment)(cell => cell.AddContent(69, _localizer["Member Id"].Value)));
                header.CloseComponent();

                header.OpenComponent<MudTh>(70);
                header.AddAttribute(71, "Class", "Header");
                header.AddAttribute(72, "style", "font-size:small");
                header.AddAttribute(73, "ChildContent", (RenderFragment)(cell => cell.AddContent(74, _localizer["Member Name"].Value)));
                header.CloseComponent();

                header.OpenComponent<MudTh>(75);
                header.AddAttribute(76, "Class", "Header");
                header.AddAttribute(77, "style", "font-size:small");
                header.AddAttribute(78, "ChildContent", (RenderFragment)(cell => cell.AddContent(79, _localizer["Phone Number"].Value)));
                header.CloseComponent();
            };

            // Builds one row per joined item in SN, member id, name and phone order, matching the
            // four header cells above.
            RenderFragment<MannualActivationResponseModel> rowTemplate = context => row =>
            {
                row.OpenComponent<MudTd>(80);
                row.AddAttribute(81, "Class", "Row");
                row.AddAttribute(82, "DataLabel", "ACC_Head");
                row.AddAttribute(83, "ChildContent", (RenderFragment)(cell => cell.AddContent(84, context.SN)));
                row.CloseComponent();

                row.OpenComponent<MudTd>(85);
                row.AddAttribute(86, "Class", "Row");
                row.AddAttribute(87, "DataLabel", "ACC_Head");
                row.AddAttribute(88, "ChildContent", (RenderFragment)(cell => cell.AddContent(89, context.MemberId)));
                row.CloseComponent();

                row.OpenComponent<MudTd>(90);
                row.AddAttribute(91, "Class", "Row");
                row.AddAttribute(92, "DataLabel", "ACC_Head");
                row.AddAttribute(93, "ChildContent", (RenderFragment)(cell => cell.AddContent(94, context.MemberName)));
                row.CloseComponent();

                row.OpenComponent<MudTd>(95);
                row.AddAttribute(96, "Class", "Row");
                row.AddAttribute(97, "DataLabel", "ACC_Head");
                row.AddAttribute(98, "ChildContent", (RenderFragment)(cell => cell.AddContent(99, context.PhoneNumber)));
                row.CloseComponent();
            };

            RenderFragment pagerContent = pager =>
            {
                pager.OpenComponent<MudTablePager>(100);
                // Only 50 or 100 rows per page can be selected.
                pager.AddAttribute(101, "PageSizeOptions", new int[] { 50, 100 });
                pager.CloseComponent();
            };

            builder.OpenComponent<MudTable<MannualActivationResponseModel>>(52);
            builder.AddAttribute(53, "Items", mannualActivationView);
            builder.AddAttribute(54, "HeaderContent", headerContent);
            builder.AddAttribute(55, "RowTemplate", rowTemplate);
            builder.AddAttribute(56, "PagerContent", pagerContent);
            builder.CloseComponent();
        }
        #endregion

        #region Method
        /// <summary>
        /// Sends the bound model and shows whatever string the manager returns in a snackbar; the
        /// table is not reloaded here.
        /// </summary>
        async Task SaveData()
        {
            string response = await mannualActivationManager.AddMannualActivation(model);
            _snackBar.Add(response, Severity.Normal);
        }

        /// <summary>
        /// The parameter shadows the BranchId field, so the value used is the one passed in, which
        /// the dropdown callback has already stored in the field.
        /// </summary>
        private async Task GetValuesbyBranch(string BranchId)
        {
            // For example, "7" is parsed to 7 and "-1" to -1; an empty or non-numeric string
            // throws before any request is made.
            var response = await clientInfo.GetMemberBranchId(int.Parse(BranchId));
            if (response.Succeeded)
            {
                _memberList = response.Data.ToList();
                // Refreshes the activation view only when the member list was replaced; on failure
                // the previous members and rows stay in place.
                await GetALlData();
            }
        }

        /// <summary>
        /// The counter lives per call and is captured by the join's selector; ToList runs the join
        /// immediately, so numbering always starts at 1.
        /// </summary>
        private async Task GetALlData()
        {
            int serialNumber = 0;
            // Fetches activations without a branch filter; branch filtering happens only through
            // the join below.
            mannualActivationView = await mannualActivationManager.GetMannualActivation();

            // Inner join on MemberId, keeping activation order. For example, with activations for
            // members A, B and C and a member list holding A and C, the result is A with SN 1 and
            // C with SN 2. Activations whose member is not listed are dropped, and a member id
            // that appears twice in _memberList duplicates its activation rows. The member name
            // comes from the member list, and the other fields come from the activation.
            mannualActivationView = mannualActivationView.Join(_memberList, 
                mannual => mannual.MemberId,
                member => member.MemberId,
                (mannual, member) => new MannualActivationResponseModel
                {
                    SN = ++serialNumber,
                    Id = mannual.Id,
                    MemberId = mannual.MemberId,
                    PhoneNumber = mannual.PhoneNumber,
                    MemberName = member.MemberName,
                    BranchName = mannual.BranchName
                }).ToList();
        }

        #endregion
    }
}
