/*
 * Blazor page that lists loan payment requests for a branch and lets the user narrow them by
 * status, branch, member and an optional date range, then open an approval dialog or print them.
 * Initialization reads the user's claims and checks the server's day-close date against the OPDate
 * claim. It then resolves permissions and the branch and member scope from the user type, connects
 * the cascaded hub and loads the first list. GetPaymentList is the single fetch path: it builds a
 * LoanPaymentRequestModel from the filter fields, asks the manager for matching rows, filters them
 * again locally and marks each row paid or unpaid. Filter controls only change fields; the list
 * reloads when View is clicked or an approval dialog closes. The markup is built by hand in
 * BuildRenderTree through helpers that each use a fixed block of sequence numbers.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using SelviNex.Application.Enums;
using SelviNex.Application.Requests;
using SelviNex.Application.Requests.LoanRequestModel;
using SelviNex.Application.Responses.ClientInfo;
using SelviNex.Application.Responses.LoanPaymentRequest;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Managers.ClientInfo;
using SelviNex.Client.Infrastructure.Managers.LoanPaymentRequest;
using SelviNex.Client.Infrastructure.Managers.ValidateDayClose;
using SelviNex.Client.Pages.RecentTransaction;
using SelviNex.Client.Shared.Components;
using SelviNex.Client.Shared.Dialogs;
using SelviNex.Shared.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;

namespace SelviNex.Client.Pages.LoanPaymentRequest
{
    /// <summary>
    /// Both attributes apply, so the user must be authenticated and must also satisfy the named
    /// policy. The two routes let BranchId come from the URL or, when it is absent, from the user's
    /// claims.
    /// </summary>
    [Authorize]
    [Authorize(Policy = "ViewLoanPaymentAccount.View")]
    [Route("/viewloanaccount/{BranchId}")]
    [Route("/viewloanaccount")]
    public class ViewLoanPaymentRequest : ComponentBase
    {
        #region Parameter
        /// <summary>
        /// Held as a string and converted to int for requests, with "-1" meaning every branch. An
        /// empty value makes initialization use the BranchId claim instead and widen the status
        /// filter to all statuses.
        /// </summary>
        [Parameter]
        public string BranchId { get; set; } = string.Empty;

        /// <summary>
        /// Supplied by an ancestor component. OnInitializedAsync replaces it with the result of
        /// TryInitialize, and the day-close dialog receives it.
        /// </summary>
        [CascadingParameter]
        private HubConnection HubConnection { get; set; }
        #endregion

        #region Inject
        [Inject] private IStringLocalizer<ViewLoanPaymentRequest> _localizer { get; set; }
        [Inject] private GlobalVariable _globalVariable { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] Blazored.SessionStorage.ISessionStorageService _sessionStorage { get; set; }
        [Inject] private ILoanPaymentRequestManager loanPaymentRequestManager { get; set; }
        [Inject] private SelviNex.Client.Infrastructure.Managers.Identity.Users.IUserManager _userManager { get; set; }
        [Inject] private SelviNex.Client.Infrastructure.Managers.Preferences.ClientPreferenceManager _clientPreferenceManager { get; set; }
        [Inject] private SelviNex.Client.Infrastructure.Managers.Interceptors.IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private SelviNex.Client.Infrastructure.Authentication.HrStateProvider _stateProvider { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private SelviNex.Client.Infrastructure.Managers.Identity.Account.IAccountManager _accountManager { get; set; }
        [Inject] private SelviNex.Client.Infrastructure.Managers.Identity.Authentication.IAuthenticationManager _authenticationManager { get; set; }

        [Inject] private IClientInfoManager clientInfoManager { get; set; }

        /// <summary>
        /// Source of the server's day-close date, which is compared with the OPDate claim before
        /// the page loads anything else.
        /// </summary>
        [Inject] private IValidateDayCloseLogsManager validateDayClose { get; set; }
        #endregion

        #region Variable Declaration
        bool _canCreateLoanAccount;
        bool _canEditLoanAccount;
        bool _canDeleteLoanAccount;
        bool _canExportLoanAccount;
        bool _canSearchLoanAccount;
        /// <summary>
        /// False before initialization finishes and while a fetch runs; BuildRenderTree then shows
        /// only the title and a spinner.
        /// </summary>
        bool _loaded;
        /// <summary>
        /// Rows currently shown. Each successful GetPaymentList replaces the whole list, and the
        /// table and the hidden print component both read it.
        /// </summary>
        private List<LoanPaymentResponseModel> _LoanPaymentRequestList { get; set; } = new List<LoanPaymentResponseModel>();
        /// <summary>
        /// Members of the selected branch, filled when the branch dropdown changes. The member
        /// autocomplete reads this list both to search and to display names.
        /// </summary>
        private List<MemberByBranchResponseModel> _memberListByBranch { get; set; } = new ();
        /// <summary>
        /// Column titles handed to PrintComponent, filled once at the end of initialization. They
        /// differ from the on-screen header, which also has Approved DateTime and Actions.
        /// </summary>
        public List<HeaderName> _headerNameList { get; set; } = new ();
        private MemberByBranchResponseModel _memberByBranch { get; set; } = new ();
        /// <summary>
        /// Status filter sent to the server and also applied locally; -1 means any status.
        /// </summary>
        private int FilterStatus = (int)Status.PENDING;
        /// <summary>
        /// Selected member id; null means all members, both in the request and in the local filter.
        /// </summary>
        private string MemberId;
        /// <summary>
        /// Last request sent to the manager. It is rebuilt on each fetch and passed to the approval
        /// dialog.
        /// </summary>
        private LoanPaymentRequestModel _loanPaymentRequest = new LoanPaymentRequestModel();
        private string ClientId;
        private string UserTypeId;
        private bool DisableDropdown;
        private bool DisableTextBox;
        private int StatusId;
        private string PaidUnpaid;

        /// <summary>
        /// While this is false, GetPaymentList overwrites FromDate and ToDate with wide fixed
        /// bounds, so the date filter keeps every row.
        /// </summary>
        private bool IsDateRange;
        private DateTime FromDate;

        private DateTime ToDate;
        private ClaimsPrincipal _currentUser;
        private HubConnection hubConnection;
        #endregion

        /// <summary>
        /// Order matters: claims are read first, the day-close check can end initialization early,
        /// and only then are permissions, scope, hub and data loaded. On the early return _loaded
        /// stays false, so the page keeps showing the spinner behind the sign-out dialog.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _currentUser = await _authenticationManager.CurrentUser();
            CurrentUserId = _currentUser.GetUserId();
            UserTypeId = _currentUser.Claims.Where(c => c.Type == "UserTypeId").Select(c => c.Value).SingleOrDefault();
            OPDate = _currentUser.Claims.Where(c => c.Type == "OPDate").Select(c => c.Value).SingleOrDefault();
            FilterStatus = (int)Status.PENDING;
            // With no branch in the route, the user's own branch claim is used and the status
            // filter opens on all statuses. A routed branch keeps the filter at pending.
            if (string.IsNullOrEmpty(BranchId))
            {
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
                FilterStatus = -1;
            }
            var result = await validateDayClose.GetDayCloseLogs(BranchId);
            // Any difference between the server's day-close date and the OPDate claim shows the
            // sign-out dialog and stops here, so no list is loaded for a mismatched date.
            if (result.Data != DateTime.Parse(OPDate))
            {
                ValidateDayCloseSignOut();
                return;
            }

            _currentUser = await _authenticationManager.CurrentUser();
            // Permission flags are resolved once per page load from policies; a change in the
            // user's rights shows only after the next initialization.
            _canCreateLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Create")).Succeeded;
            _canEditLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Edit")).Succeeded;
            _canDeleteLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Delete")).Succeeded;
            _canExportLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Export")).Succeeded;
            _canSearchLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Search")).Succeeded;
            
            StatusId = (int)Status.PENDING;
            ToDate = DateTime.Now;
            // GetPaymentList overwrites these values while IsDateRange is false, and SetDateRange
            // overwrites them when the range is turned on.
            FromDate = DateTime.Parse(ToDate.ToString()).AddDays(-1);
            // User type 3 is pinned to its own branch and to its ClientId claim as member. Both
            // branch and member controls are disabled and the list is fetched here; the common
            // fetch further down runs for this type as well.
            if (int.Parse(UserTypeId) == 3)
            {
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
                MemberId=_currentUser.Claims.Where(c => c.Type == "ClientId").Select(c => c.Value).SingleOrDefault();
                DisableDropdown = true;
                DisableTextBox = true;
                await GetPaymentList();
            }
            else if (int.Parse(UserTypeId) == 2)
            {
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
                DisableDropdown = true;
            }
            else
            {
                // Any other user type keeps the routed or claimed branch, falling back to "-1"
                // (all branches) when neither gave one. These users can change both filters.
                if (string.IsNullOrEmpty(BranchId))
                {
                    BranchId = "-1";
                }
                DisableDropdown = false;
                DisableTextBox = false;
            }
            // TryInitialize supplies the connection, which is started only when it is
            // disconnected, so a connection that is already running is not restarted.
            HubConnection = HubConnection.TryInitialize(_navigationManager);
            if (HubConnection.State == HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }
            // First load, using the scope and filters set above.
            await GetPaymentList();
            _headerNameList.AddRange(new List<HeaderName>()
            {
                new HeaderName()
                {
                    Name = "SN",
                },
                new HeaderName()
                {
                    Name = "Client_Id",
                },
               new HeaderName()
                {
                    Name = "Branch",
                },
               new HeaderName()
                {
                    Name = "Name",
                },
               new HeaderName()
                {
                    Name = "Requested Date",
                },
               new HeaderName()
                {
                    Name = "Requested Amount",
                },
              new HeaderName()
                {
                    Name = "Purpose",
                },
              new HeaderName()
                {
                    Name = "Status",
                },
            });
            _loaded = true;
            StateHasChanged();
        }

        /// <summary>
        /// Shows a modal that closes neither on a backdrop click nor through a close button. The
        /// modal carries the user id and the hub connection, and the ValidateDayClose component
        /// handles what follows OK.
        /// </summary>
        private void ValidateDayCloseSignOut()
        {
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "CBS and eBanking are not in Same Date.Please Login Again...");
            parameters.Add("ButtonText", $@"OK");
            parameters.Add("Color", Color.Error);
            parameters.Add("CurrentUserId", CurrentUserId);
            parameters.Add("HubConnection", HubConnection);
            var options = new DialogOptions { BackdropClick = false, CloseButton = false, MaxWidth = MaxWidth.Small, FullWidth = false };
            _dialogService.Show<ValidateDayClose>("OK", parameters, options);
        }

        /// <summary>
        /// Called by the status dropdown with the parsed id; 0 maps to -1, so it also means any
        /// status. Only the filter fields change here, and the list refreshes on the next View
        /// click.
        /// </summary>
        private async Task CatchStatusId(int Id)
        {
            if (Id == 0)
            {
                Id = -1;
            }
            FilterStatus = Id;
            _loanPaymentRequest.StatusId = Id;
        }

        /// <summary>
        /// Sets _loaded to false first. When a button triggers the fetch, Blazor re-renders after
        /// the first await, so the spinner shows during the call.
        /// </summary>
        private async Task GetPaymentList()
        {
            _loaded = false;
            // Without a date range the bounds become 1971-01-01 to 2050-01-01, wide enough that
            // the DepositDate check below keeps every returned row.
            if (!IsDateRange)
            {
                FromDate = new DateTime(1971, 1, 1);
                ToDate = new DateTime(2050, 1, 1);
            }
            Console.WriteLine(FilterStatus);
            // Convert.ToInt32 turns "-1" into -1 and a null string into 0.
            _loanPaymentRequest = new()
            {
                StatusId = FilterStatus,
                BranchId = Convert.ToInt32(BranchId),
                MemberId=MemberId,
                FromDate = FromDate,
                ToDate = ToDate
            };
            Console.WriteLine(FromDate.ToString() + " " + ToDate.ToString());
            var response = await loanPaymentRequestManager.GetAllLoanPaymentRequest(_loanPaymentRequest);
            if (response.Succeeded)
            {
                _LoanPaymentRequestList = response.Data.ToList();
                // The server result is filtered again locally with the same rules. Example: with
                // MemberId null, BranchId "-1", FilterStatus -1 and no range, every returned row
                // is kept. With BranchId "5" and FilterStatus 1, only rows with BranchId 5 and
                // StatusId 1 whose DepositDate falls inside the bounds remain.
                _LoanPaymentRequestList = _LoanPaymentRequestList
                    .Where(x =>
                        (MemberId == null || x.MemberId == MemberId) &&
                        (BranchId == null || BranchId == "-1" || x.BranchId == Int32.Parse(BranchId)) &&
                        (FilterStatus == -1 || x.StatusId == FilterStatus) &&
                        (x.DepositDate >= FromDate) && (x.DepositDate <= ToDate)

                    )
                    .ToList();
                // Paid or UnPaid depends only on whether the row has a voucher number; the table
                // shows it after the status text.
                _LoanPaymentRequestList.ForEach(x =>
                {
                    if (x.VoucherNo != null)
                    {
                        x.PaidUnPaid = "Paid";
                    }
                    else
                    {
                        x.PaidUnPaid = "UnPaid";
                    }
                });
            }
            // Also reached when the call fails, which leaves the previous rows in place.
            _loaded = true;
        }

        /// <summary>
        /// The parameter shadows the field; the caller assigns the field in the same expression
        /// before passing it. The member list is replaced only on success, so on failure the
        /// previous branch's members remain.
        /// </summary>
        private async Task GetMemberbyBranch(string BranchId)
        {
            var response = await clientInfoManager.GetMemberBranchId(Int32.Parse(BranchId));
            if (response.Succeeded)
            {
                _memberListByBranch = response.Data.ToList();
            }
        }

        /// <summary>
        /// Returns member ids, not names. An empty query lists every loaded member; otherwise the
        /// query is matched case-insensitively anywhere in each name. Example: "an" matches a name
        /// containing "AN" and yields that member's id, which ToStringFunc turns back into the
        /// name.
        /// </summary>
        private async Task<IEnumerable<string>> SearchMembers(string value, CancellationToken token)
        {
            await Task.Delay(5);
            if (string.IsNullOrEmpty(value))
                return _memberListByBranch.Select(x => x.MemberId);
            return _memberListByBranch.Where(x => x.MemberName.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                .Select(x => x.MemberId);
        }

        /// <summary>
        /// A null bill number shows an error snackbar instead of a dialog. Otherwise the
        /// transaction details dialog opens and the method waits until it closes.
        /// </summary>
        public async Task ViewSlip(string BillNo)
        {
            if (BillNo != null)
            {
                var parameters = new DialogParameters();
                parameters.Add(nameof(RecentTransactionDetails.BillNo), BillNo);
                var options = new DialogOptions() { CloseButton = false, MaxWidth = MaxWidth.Large, FullWidth = false, BackdropClick = false, Position = DialogPosition.Center};

                await _dialogService.Show<RecentTransactionDetails>(_localizer[""], parameters, options).Result;
            }
            else
            {
                _snackBar.Add("Bill Number is not Found", Severity.Error);
            }
        }

        /// <summary>
        /// Passes the row id as a string together with the last request model and waits for the
        /// dialog to close, however it is closed. It then reloads the list so any approval shows
        /// up.
        /// </summary>
        private async Task LoanPaymentApproveDialog(int Id)
        {
            var options = new DialogOptions { MaxWidth = MaxWidth.Large, CloseButton = true, CloseOnEscapeKey = true };

            var paramaters = new DialogParameters { { "Id", Id.ToString() }, { "RequestModel", _loanPaymentRequest } };

            await _dialogService.Show<LoanPaymentApproveDialog>("", paramaters, options).Result;


            await GetPaymentList();
        }
        /// <summary>
        /// Calls a page-level JavaScript function named Print with the id of the hidden print
        /// block. Any exception from the call is swallowed, so a failed print shows no message.
        /// </summary>
        public async Task Print()
        {
            try
            {
                await JSRuntime.InvokeVoidAsync("Print", "PrintHeader");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turning the range on or off both reset the dates to now. When the range is off,
        /// GetPaymentList replaces them again with the wide bounds, and either change takes effect
        /// on the next View.
        /// </summary>
        private async Task SetDateRange(bool check)
        {
            IsDateRange = check;
            FromDate = DateTime.Now;
            ToDate = DateTime.Now;
        }

        /// <summary>
        /// Group sizes {3, 2} put three digits in the first group and two in each later group, so
        /// 1234567.891 becomes "12,34,567.89". A new culture is built on each call because a
        /// culture created this way has a writable NumberFormat, which the next two lines change.
        /// </summary>
        string getNepaliFormat(decimal value)
        {
            CultureInfo ci = new CultureInfo("ne-NP", false);
            NumberFormatInfo nfi = ci.NumberFormat;
            nfi.NumberGroupSizes = new[] { 3, 2 };
            nfi.CurrencyGroupSizes = new[] { 3, 2 };
            return value.ToString("#,##,##0.00", nfi);
        }

        /// <summary>
        /// Sequence numbers are hard-coded and must keep increasing through the method, with each
        /// helper call using a block of them; reused or overlapping numbers confuse Blazor's
        /// diffing between renders. The title renders even while loading. When _loaded is false the
        /// method returns after the spinner, with every opened element already closed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "margin-top:3%");
            builder.OpenComponent<MudText>(2);
            builder.AddAttribute(3, "Style", "font-family:'Nunito'; color:grey;font-size:18px;");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenElement(0, "b");
                title.AddContent(1, _localizer["View Loan Payment Requests."]);
                title.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(5, "<br>");
            if (!_loaded)
            {
                AddProgressIndicator(builder, 6);
                return;
            }
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "style", "width:100%;float:left");
            builder.OpenComponent<MudItem>(14);
            builder.AddAttribute(15, "Class", "col-12");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)BuildFilters);
            builder.CloseComponent();
            builder.CloseElement();
            // Empty spacer div followed by a line break.
            builder.AddMarkupContent(17, "<div style=\"width:70%;float:right;margin-top:1%\"></div>\r\n    <br>");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "id", "PrintLoanAccount");
            builder.AddAttribute(20, "class", "PrintLoanAccount");
            builder.AddAttribute(21, "style", "width:100%");
            // Hides the print block on screen and styles the Header and Row classes used by the
            // table cells.
            builder.AddMarkupContent(22,
                "<style>" +
                "table { border-collapse: collapse; } " +
                "#PrintHeader { display: none; } " +
                ".Header { background-color: #2B6777 !important; border: 0.1px solid #b1afaf !important; color: white !important; padding: 0.5rem !important; } " +
                ".Row { border: 0.1px solid #b1afaf !important; border-collapse: collapse !important; padding: 0.5rem !important; }" +
                "</style>");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "id", "PrintHeader");
            // The print component gets the same list as the table, so printing reflects the
            // current filters and rows.
            builder.OpenComponent<PrintComponent>(25);
            builder.AddAttribute(26, "HeaderNameList", _headerNameList);
            builder.AddAttribute(27, "loanPaymentRequestModel", _LoanPaymentRequestList);
            builder.AddAttribute(28, "ReportName", "Loan Payment Report");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenComponent<MudTable<LoanPaymentResponseModel>>(29);
            builder.AddAttribute(30, "Items", _LoanPaymentRequestList);
            builder.AddAttribute(31, "Hover", true);
            builder.AddAttribute(32, "Bordered", true);
            builder.AddAttribute(33, "Striped", true);
            builder.AddAttribute(34, "Dense", true);
            builder.AddAttribute(35, "Outlined", true);
            builder.AddAttribute(36, "HeaderContent", (RenderFragment)BuildTableHeader);
            // BuildTableRow renders each row from that row's model.
            builder.AddAttribute(37, "RowTemplate", (RenderFragment<LoanPaymentResponseModel>)(context => row => BuildTableRow(row, context)));
            builder.AddAttribute(38, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudTablePager>(0);
                pager.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Two rows of controls: filters in the first, View and Print in the second. For user type
        /// 3 the branch and member columns are left out entirely.
        /// </summary>
        private void BuildFilters(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            AddColumn(builder, 2, "col-lg-2 col-md-4 col-sm-6 px-2 py-1", status =>
            {
                status.OpenComponent<GenericSelectDropDown>(0);
                status.AddAttribute(1, "Margin", Margin.Dense);
                status.AddAttribute(2, "Variant", Variant.Outlined);
                // Dropdown values arrive as strings and are parsed to int before CatchStatusId
                // maps 0 to -1.
                status.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, (string id) => CatchStatusId(int.Parse(id))));
                status.AddAttribute(4, "LabelName", "Status");
                status.AddAttribute(5, "All", true);
                status.AddAttribute(6, "TableName", "tblStatus");
                // Taken from FilterStatus so the dropdown opens on the status chosen during
                // initialization.
                status.AddAttribute(7, "InitialValue", FilterStatus.ToString());
                status.CloseComponent();
            });
            if (int.Parse(UserTypeId) != 3)
            {
                AddColumn(builder, 5, "col-lg-2 col-md-4 col-sm-6 px-2 py-1", branch =>
                {
                    branch.OpenComponent<GenericSelectDropDown>(0);
                    branch.AddAttribute(1, "Margin", Margin.Dense);
                    branch.AddAttribute(2, "Disabled", DisableDropdown);
                    branch.AddAttribute(3, "Variant", Variant.Outlined);
                    // The lambda assigns the new id to the BranchId field and then loads that
                    // branch's members; the list itself reloads only when View is clicked.
                    branch.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, (string id) => GetMemberbyBranch(BranchId = id)));
                    branch.AddAttribute(5, "LabelName", "Branch");
                    branch.AddAttribute(6, "All", true);
                    branch.AddAttribute(7, "TableName", "Branch");
                    branch.AddAttribute(8, "InitialValue", BranchId);
                    branch.CloseComponent();
                });
                AddColumn(builder, 8, "col-lg-2 col-md-4 col-sm-6 px-2 py-1", member =>
                {
                    member.OpenComponent<MudAutocomplete<string>>(0);
                    member.AddAttribute(1, "Label", "Member");
                    member.AddAttribute(2, "Disabled", DisableTextBox);
                    member.AddAttribute(3, "ResetValueOnEmptyText", true);
                    member.AddAttribute(4, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<string>>>(SearchMembers));
                    member.AddAttribute(5, "Margin", Margin.Dense);
                    member.AddAttribute(6, "Variant", Variant.Outlined);
                    // The autocomplete holds member ids. This maps an id back to its name for
                    // display, and an id missing from the loaded list shows as empty text.
                    member.AddAttribute(7, "ToStringFunc", new Func<string, string>(i => _memberListByBranch.FirstOrDefault(b => b.MemberId == i)?.MemberName ?? string.Empty));
                    member.AddAttribute(8, "CoerceText", true);
                    member.AddAttribute(9, "Value", MemberId);
                    member.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { MemberId = value; }));
                    member.CloseComponent();
                });
            }
            AddColumn(builder, 11, "col-lg-2 col-md-4 col-sm-6 px-2 py-1", dateRange =>
            {
                dateRange.OpenComponent<MudCheckBox<bool>>(0);
                dateRange.AddAttribute(1, "Value", IsDateRange);
                // Toggling the checkbox re-renders this fragment, which shows or hides the two
                // date pickers below.
                dateRange.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Func<bool, Task>(SetDateRange)));
                dateRange.AddAttribute(3, "ChildContent", (RenderFragment)(label => label.AddContent(0, "Date Range")));
                dateRange.CloseComponent();
            });
            if (IsDateRange)
            {
                AddColumn(builder, 14, "col-lg-2 col-md-4 col-sm-6 px-2 py-1", from =>
                {
                    from.OpenComponent<NepaliDate>(0);
                    // Dates are held as DateTime and converted through ConvertNE for the Nepali
                    // date picker, both for its initial value and on every change.
                    from.AddAttribute(1, "InitialValue", ConvertNE.ConvertEToN(FromDate).ToString());
                    from.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<string>(this, (string date) => { FromDate = ConvertNE.convertNepaliToEnglish(date); }));
                    from.AddAttribute(3, "LabelName", "From Date");
                    from.CloseComponent();
                });
                AddColumn(builder, 17, "col-lg-2 col-md-4 col-sm-6 px-2 py-1", to =>
                {
                    to.OpenComponent<NepaliDate>(0);
                    to.AddAttribute(1, "InitialValue", ConvertNE.ConvertEToN(ToDate).ToString());
                    to.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<string>(this, (string date) => { ToDate = ConvertNE.convertNepaliToEnglish(date); }));
                    to.AddAttribute(3, "LabelName", "To Date");
                    to.CloseComponent();
                });
            }
            if (!_loaded)
            {
                AddProgressIndicator(builder, 20);
            }
            // Closes the filter row. Sequence 26 starts the button row, after the 20 to 25 block
            // the spinner may use.
            builder.CloseElement();
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "row");
            AddColumn(builder, 28, "col-lg-1 col-md-4 col-sm-6 px-2 py-1", view =>
            {
                view.OpenComponent<MudButton>(0);
                view.AddAttribute(1, "Variant", Variant.Filled);
                view.AddAttribute(2, "StartIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M19,3H5C3.89,3,3,3.9,3,5v14c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.11,3,19,3z M19,19H5V7h14V19z M13.5,13 c0,0.83-0.67,1.5-1.5,1.5s-1.5-0.67-1.5-1.5c0-0.83,0.67-1.5,1.5-1.5S13.5,12.17,13.5,13z M12,9c-2.73,0-5.06,1.66-6,4 c0.94,2.34,3.27,4,6,4s5.06-1.66,6-4C17.06,10.66,14.73,9,12,9z M12,15.5c-1.38,0-2.5-1.12-2.5-2.5c0-1.38,1.12-2.5,2.5-2.5 c1.38,0,2.5,1.12,2.5,2.5C14.5,14.38,13.38,15.5,12,15.5z\"/></g>");
                // View is the only control that reloads the list from the chosen filters.
                view.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(GetPaymentList)));
                view.AddAttribute(4, "Style", "background-color:#52AB98; color:white");
                view.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, _localizer["View"])));
                view.CloseComponent();
            });
            builder.OpenComponent<MudIconButton>(31);
            builder.AddAttribute(32, "Class", "col-lg-1 col-md-4 col-sm-6 px-2 py-1");
            builder.AddAttribute(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Print)));
            builder.AddAttribute(34, "Color", Color.Primary);
            builder.AddAttribute(35, "Title", "Print");
            builder.AddAttribute(36, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>");
            builder.AddAttribute(37, "Size", Size.Medium);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Each header cell uses four sequence numbers, hence the steps of four. The order must
        /// match the cells in BuildTableRow.
        /// </summary>
        private void BuildTableHeader(RenderTreeBuilder builder)
        {
            AddHeaderCell(builder, 0, "SN");
            AddHeaderCell(builder, 4, "Client_Id");
            AddHeaderCell(builder, 8, "Branch");
            AddHeaderCell(builder, 12, "Name");
            AddHeaderCell(builder, 16, "Requested DateTime");
            AddHeaderCell(builder, 20, "Approved DateTime");
            AddHeaderCell(builder, 24, "Requested Amount");
            AddHeaderCell(builder, 28, "Purpose");
            AddHeaderCell(builder, 32, "Status");
            AddHeaderCell(builder, 36, "Actions");
        }

        /// <summary>
        /// Cells follow the header order. DataLabel is the label MudBlazor shows next to a cell
        /// when the table collapses on narrow screens.
        /// </summary>
        private void BuildTableRow(RenderTreeBuilder builder, LoanPaymentResponseModel context)
        {
            AddRowCell(builder, 0, "SN", cell => cell.AddContent(0, context.SN));
            AddRowCell(builder, 4, "Client_Id", cell => cell.AddContent(0, context.MemberId));
            AddRowCell(builder, 8, "Branch Name", cell => cell.AddContent(0, context.BranchName));
            AddRowCell(builder, 12, "Member Name", cell => cell.AddContent(0, context.MemberName));
            AddRowCell(builder, 16, "Date", cell => cell.AddContent(0, context.RequestedDateTime));
            AddRowCell(builder, 20, "Date", cell => cell.AddContent(0, context.ApprovedDate));
            // Rounded to two places, then grouped by getNepaliFormat; for example 150000.456 shows
            // as "1,50,000.46".
            AddRowCell(builder, 24, "Requested Amount", cell => cell.AddContent(0, getNepaliFormat(Math.Round(context.RequestedAmount, 2))));
            AddRowCell(builder, 28, "Purpose", cell => cell.AddContent(0, context.DepositPurpose));
            AddRowCell(builder, 32, "Status", cell =>
            {
                // Shows the status text, a slash, then Paid or UnPaid.
                cell.AddContent(0, context.Status);
                cell.AddContent(1, " / ");
                cell.AddContent(2, context.PaidUnPaid);
            });
            AddRowCell(builder, 36, "View", cell =>
            {
                cell.OpenComponent<MudIconButton>(0);
                cell.AddAttribute(1, "Icon", "fas fa-eye");
                cell.AddAttribute(2, "Size", Size.Small);
                // Each button captures its own row, so the dialog opens for that row's Id.
                cell.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LoanPaymentApproveDialog(context.Id)));
                cell.AddAttribute(4, "Color", Color.Primary);
                cell.AddAttribute(5, "title", "View");
                cell.CloseComponent();
            });
        }

        /// <summary>
        /// Uses three sequence numbers starting at sequence, so callers space their calls by three.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, string cssClass, RenderFragment content)
        {
            builder.OpenComponent<MudItem>(sequence);
            builder.AddAttribute(sequence + 1, "Class", cssClass);
            builder.AddAttribute(sequence + 2, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses six sequence numbers, sequence through sequence + 5, so the next number a caller
        /// uses must be at least sequence + 6, as with 6 then 12 and 20 then 26.
        /// </summary>
        private static void AddProgressIndicator(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenComponent<MudProgressCircular>(sequence);
            builder.AddAttribute(sequence + 1, "Size", Size.Large);
            builder.AddAttribute(sequence + 2, "style", "height:70px;width:70px;margin-top:22%;margin-left:38%");
            builder.AddAttribute(sequence + 3, "Class", "align-content-center");
            builder.AddAttribute(sequence + 4, "Color", Color.Primary);
            builder.AddAttribute(sequence + 5, "Indeterminate", true);
            builder.CloseComponent();
        }

        /// <summary>
        /// The text is looked up in the localizer when the header renders. Each call uses four
        /// sequence numbers.
        /// </summary>
        private void AddHeaderCell(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenComponent<MudTh>(sequence);
            builder.AddAttribute(sequence + 1, "Class", "Header");
            builder.AddAttribute(sequence + 2, "style", "font-size:small");
            builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, _localizer[text])));
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses four sequence numbers, matching the steps used by the header cells.
        /// </summary>
        private static void AddRowCell(RenderTreeBuilder builder, int sequence, string dataLabel, RenderFragment content)
        {
            builder.OpenComponent<MudTd>(sequence);
            builder.AddAttribute(sequence + 1, "Class", "Row");
            builder.AddAttribute(sequence + 2, "DataLabel", dataLabel);
            builder.AddAttribute(sequence + 3, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Claim value kept as a string and parsed with DateTime.Parse for the day-close
        /// comparison.
        /// </summary>
        private string OPDate { get; set; }
        /// <summary>
        /// User id taken from the claims and passed to the day-close dialog.
        /// </summary>
        private string CurrentUserId { get; set; }
    }
}
