/*
 * Blazor page, built by hand in BuildRenderTree, that lets the user pick a branch, member, year
 * and month and then shows that member's loan, saving, bank and loan-receipt rows for the chosen
 * month. OnInitializedAsync reads branch, operating date and user type from the current user's
 * claims. If the day-close log date differs from the operating date, it opens a blocking dialog
 * and stops; otherwise it loads the year list and preselects the current year and month. Pressing
 * View runs GetUnifiedLoan, which turns the chosen year and month into a date range, fetches the
 * statement into unifiedLoan, and lets the next render draw one MudTable per non-empty list. The
 * _loaded flag switches the page between a spinner and the full content, and a hidden PrintHeader
 * block passes the same data to PrintComponent for the Print button.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using SelviNex.Application.Features.TableSetup.Queries.GetAll;
using SelviNex.Application.Requests;
using SelviNex.Application.Responses.ClientInfo;
using SelviNex.Application.Responses.LoanList;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.ClientInfo;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.LoanList;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Client.Infrastructure.Managers.Settings.TableSetup;
using SelviNex.Client.Infrastructure.Managers.ValidateDayClose;
using SelviNex.Client.Shared.Components;
using SelviNex.Client.Shared.Dialogs;
using SelviNex.Shared.Settings;

namespace SelviNex.Client.Pages.MonthlyLoanStatement
{
    /// <summary>
    /// Both attributes must pass. The policy prefix used here is also the prefix of the Create,
    /// Edit, Delete, Export and Search checks in OnInitializedAsync, so renaming one without the
    /// others splits the permissions.
    /// </summary>
    [Authorize]
    [Authorize(Policy = "MongthlyLoanStatement.View")]
    [Route("/MonthlyLoanStatement")]

    public class MonthlyLoanStatement : ComponentBase
    {
        [Inject] private IStringLocalizer<MonthlyLoanStatement> _localizer { get; set; }
        [Inject] private GlobalVariable _globalVariable { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private ISessionStorageService _sessionStorage { get; set; }
        [Inject] private IUserManager _userManager { get; set; }
        [Inject] private ClientPreferenceManager _clientPreferenceManager { get; set; }
        [Inject] private ITableSetupManager tableSetupManager { get; set; }
        [Inject] private IClientInfoManager ClientInfoManager { get; set; }
        [Inject] private ILoanListManager LoanListManager { get; set; }
        [Inject] IJSRuntime JSRuntime { get; set; }
        [Inject] private IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private HrStateProvider _stateProvider { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private IAccountManager _accountManager { get; set; }
        [Inject] private IAuthenticationManager _authenticationManager { get; set; }
        [Inject] private IValidateDayCloseLogsManager validateDayClose { get; set; }

        private bool _canCreateMonthlyLoanStatement;
        private bool _canEditMonthlyLoanStatement;
        private bool _canDeleteMonthlyLoanStatement;
        private bool _canExportMonthlyLoanStatement;
        private bool _canSearchMonthlyLoanStatement;
        /// <summary>
        /// Rows for the member autocomplete. GetMemberbyBranch fills it. SearchMembers filters it
        /// by name, and the autocomplete's ToStringFunc maps a chosen member id back to a name
        /// through it.
        /// </summary>
        private List<MemberByBranchResponseModel> _memberListByBranch = new();
        /// <summary>
        /// Starts from the BranchId claim and is overwritten when the branch dropdown reports a new
        /// value.
        /// </summary>
        private string BranchId;
        /// <summary>
        /// Name of the selected year row, looked up from YearId in GetUnifiedLoan and parsed as a
        /// number there, so year names must be numeric.
        /// </summary>
        private string Year;
        /// <summary>
        /// Comes from the ClientId claim for user type 3 and from the member autocomplete for
        /// everyone else. It is sent to the statement query and shown by PrintComponent.
        /// </summary>
        private string MemberId;
        private string UserTypeId;
        /// <summary>
        /// MonthId and YearId hold dropdown ids as strings. YearId is an Id from _YearList, not the
        /// year itself; GetUnifiedLoan translates it back through _YearList.
        /// </summary>
        private string MonthId;
        private string YearId;
        private List<GetAllTableSetupResponse> _YearList = new();
        /// <summary>
        /// Starts as an empty response so BuildRenderTree can read its lists before any query has
        /// run. It is replaced only when a query succeeds.
        /// </summary>
        private UnifiedLoanPaymentStatementResponse unifiedLoan = new();
        /// <summary>
        /// These four header lists are passed only to PrintComponent. The on-screen tables build
        /// their own headers through AddSortHeader, so editing these lists changes only the printed
        /// output.
        /// </summary>
        public List<HeaderName> _headerNameList { get; set; } = new();
        public List<Header1> _headerNameList1 { get; set; } = new();
        public List<Header2> _headerNameList2 { get; set; } = new();
        public List<Header3> _headerNameList3 { get; set; } = new();
        /// <summary>
        /// Parsed copy of UserTypeId. BuildRenderTree parses UserTypeId again rather than reading
        /// this field.
        /// </summary>
        private int UserType;
        /// <summary>
        /// True only for user type 2, which locks the branch dropdown to the claim's branch.
        /// </summary>
        private bool DisableDropdown = false;
        /// <summary>
        /// FromDate and ToDate keep their initial text until a query builds real bounds. After that
        /// they hold strings in M/dd/yyyy form, which PrintComponent receives as text.
        /// </summary>
        private string FromDate = "01/01/1753";
        private string ToDate = "01/01/1753";
        /// <summary>
        /// While false, BuildRenderTree draws only the title and a spinner. It stays false for good
        /// when the day-close check fails, because OnInitializedAsync returns early.
        /// </summary>
        private bool _loaded = false;
        private ClaimsPrincipal _currentUser;
        /// <summary>
        /// Supplied by a cascading value and replaced in OnInitializedAsync by the result of
        /// TryInitialize. The same instance is handed to the day-close dialog.
        /// </summary>
        [CascadingParameter] private HubConnection HubConnection { get; set; }
        private string OPDate { get; set; }
        private string CurrentUserId { get; set; }
        protected override async Task OnInitializedAsync()
        {
            _currentUser = await _authenticationManager.CurrentUser();
            CurrentUserId = _currentUser.GetUserId();
            // SingleOrDefault gives null when the claim is absent and throws when the claim
            // appears more than once.
            BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId")
                                 .Select(c => c.Value).SingleOrDefault();
            OPDate = _currentUser.Claims.Where(c => c.Type == "OPDate")
                                .Select(c => c.Value).SingleOrDefault();
            // The operating date claim must parse with DateTime.Parse, since a missing claim or
            // unreadable text throws here. A mismatch with the day-close log opens the sign-out
            // dialog and skips the rest of initialisation, so the page never leaves the spinner.
            if ((await validateDayClose.GetDayCloseLogs(BranchId)).Data != DateTime.Parse(OPDate))
            {
                ValidateDayCloseSignOut();
                return;
            }
            _currentUser = await _authenticationManager.CurrentUser();
            _canCreateMonthlyLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "MongthlyLoanStatement.Create")).Succeeded;
            _canEditMonthlyLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "MongthlyLoanStatement.Edit")).Succeeded;
            _canDeleteMonthlyLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "MongthlyLoanStatement.Delete")).Succeeded;
            _canExportMonthlyLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "MongthlyLoanStatement.Export")).Succeeded;
            _canSearchMonthlyLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "MongthlyLoanStatement.Search")).Succeeded;
            // UserTypeId must be present and numeric, since int.Parse throws otherwise. Only the
            // values 3 and 2 get special handling below; any other value keeps the claim's branch
            // and an enabled branch dropdown.
            UserTypeId = _currentUser.Claims.Where(c => c.Type == "UserTypeId")
                                .Select(c => c.Value).SingleOrDefault();
            UserType = int.Parse(UserTypeId);
            // For user type 3, the member is fixed from the ClientId claim. BuildRenderTree hides
            // the branch and member pickers for this type, so these claims are the only source of
            // BranchId and MemberId.
            if (int.Parse(UserTypeId) == 3)
            {
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId")
                                    .Select(c => c.Value).SingleOrDefault();
                MemberId = _currentUser.Claims.Where(c => c.Type == "ClientId")
                                    .Select(c => c.Value).SingleOrDefault();
            }
            else if (int.Parse(UserTypeId) == 2)
            {
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId")
                                       .Select(c => c.Value).SingleOrDefault();
                // User type 2 keeps the branch from its claim but may still pick a member from
                // that branch.
                DisableDropdown = true;
            }
            // The connection is started only when it reports Disconnected, so a connection already
            // running or reconnecting is left alone.
            HubConnection = HubConnection.TryInitialize(_navigationManager);
            if (HubConnection.State == HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }
            // If the year table fails to load, _YearList stays empty and YearId and MonthId stay
            // null. The year and month dropdowns then start without a value.
            var yearResponse = await tableSetupManager.GetAllAsync("tblYear");
            if (yearResponse.Succeeded)
            {
                _YearList = yearResponse.Data.ToList();
                // The ConvertNE result is split on dashes: its first part is matched against year
                // names and its second part is taken as the month. For example, a second part of
                // "07" goes through int.Parse to become MonthId "7", which drops the leading zero.
                var currentYear = ConvertNE.ConvertEToNWithDash(DateTime.Now).Split('-')[0];
                var month = ConvertNE.ConvertEToNWithDash(DateTime.Now).Split('-')[1];
                // If no year name matches, FirstOrDefault on the int Id yields 0, so YearId
                // becomes "0" rather than null.
                YearId = _YearList.Where(x => x.Name == currentYear).Select(x => x.Id).FirstOrDefault().ToString();
                MonthId = int.Parse(month).ToString();
            }
            // Column titles for the printed receipt table, in the same order as the on-screen
            // receipt columns.
            _headerNameList = new List<HeaderName>()
            {
                 new HeaderName() {Name="SN" },
                new HeaderName() {Name="Loan Number" },
                 new HeaderName() {Name="Loan Type" },
                 new HeaderName() {Name="Previous Balance" },
                 new HeaderName() {Name="Rate" },
                 new HeaderName() {Name="Principle" },
                 new HeaderName() {Name="Interest" },
                 new HeaderName() {Name="Fine" },
                 new HeaderName() {Name="Rebate" },
                new HeaderName() {Name="Net Total" },
                new HeaderName() {Name="Remaining Balance" },
                 new HeaderName() {Name="Next Principal" },
                 new HeaderName() {Name="Next Interest" },
                new HeaderName() {Name="Next Payment Date" },
            };
            _headerNameList1 = new List<Header1>()
            {
                 new Header1() {Name="Bank Details" },
                 new Header1() {Name="Amount" },
            };
            _headerNameList2 = new List<Header2>()
            {
                 new Header2() {Name="Saving Deposit" },
                 new Header2() {Name="Amount" },
                 new Header2() {Name="Balance" },
            };
            _headerNameList3 = new List<Header3>()
            {
                 new Header3() {Name="Sn" },
                 new Header3() {Name="Loan Type" },
                 new Header3() {Name="Loan Number" },
                 new Header3() {Name="Payment Date" },
                 new Header3() {Name="Amount" },
            };
            // Set only after every step above has succeeded. An exception earlier leaves the
            // spinner showing.
            _loaded = true;
        }
        /// <summary>
        /// Opens the ValidateDayClose dialog with an error message, an OK button, and the current
        /// user id and hub connection as parameters. The dialog's own code decides what happens
        /// next.
        /// </summary>
        private void ValidateDayCloseSignOut()
        {
            var parameters = new DialogParameters();
            parameters.Add(nameof(ValidateDayClose.ContentText), $"CBS and eBanking are not in Same Date.Please Login Again...");
            parameters.Add(nameof(ValidateDayClose.ButtonText), "OK");
            parameters.Add(nameof(ValidateDayClose.Color), Color.Error);
            parameters.Add(nameof(ValidateDayClose.CurrentUserId), CurrentUserId);
            parameters.Add(nameof(ValidateDayClose.HubConnection), HubConnection);

            // With backdrop clicks and the close button turned off, the dialog's own button is the
            // only way out of it.
            var options = new DialogOptions
            {
                BackdropClick = false,
                CloseButton = false,
                MaxWidth = MaxWidth.Small,
                FullWidth = false
            };
            _dialogService.Show<ValidateDayClose>("OK", parameters, options);
        }
        /// <summary>
        /// Builds the date range from the chosen year and month, then asks LoanListManager for the
        /// member's unified statement. A failed response keeps the previous unifiedLoan, so the
        /// tables still show the last successful result.
        /// </summary>
        public async Task GetUnifiedLoan()
        {
            // Clearing _loaded makes BuildRenderTree show only the spinner while the statement is
            // fetched. It is set back whether or not the call succeeds, and also when it throws.
            _loaded = false;

            try
            {
                Year = _YearList.Where(x => x.Id == int.Parse(YearId)).Select(x => x.Name).FirstOrDefault();
                // Both bounds are reset before the conversion. If a conversion below throws, the
                // print block shows the initial values rather than the bounds of an earlier query.
                FromDate = "01/01/1753";
                ToDate = "01/01/1753";
                // The start bound is the first day of the chosen month, joined as year/month/01.
                // For example, year "2080" and MonthId "4" give "2080/4/01", which
                // convertNepaliToEnglish turns into a DateTime formatted as M/dd/yyyy.
                FromDate = ConvertNE.convertNepaliToEnglish(Year.ToString() + "/" + MonthId.ToString() + "/" + "01").ToString("M/dd/yyyy");
                // The end bound comes as a ready string from GetMonthClosing for the same year and
                // month numbers, so its format is whatever that helper returns.
                ToDate = ConvertNE.GetMonthClosing(int.Parse(Year), int.Parse(MonthId));
                // MemberId may still be null for users who have not picked a member; it is passed
                // as it stands.
                var response = await LoanListManager.GetUnifiedLoanPaymentStatement(MemberId, FromDate, ToDate);
                if (response.Succeeded)
                {
                    unifiedLoan = response.Data;
                }
            }
            finally
            {
                _loaded = true;
            }
        }
        /// <summary>
        /// Loads the members of one branch into _memberListByBranch. The parameter shadows the
        /// field of the same name. BranchId must parse as an int. On a failed response the previous
        /// list stays in place.
        /// </summary>
        private async Task GetMemberbyBranch(string BranchId)
        {
            var response = await ClientInfoManager.GetMemberBranchId(int.Parse(BranchId));
            if (response.Succeeded)
            {
                _memberListByBranch = response.Data.ToList();
            }
        }

        /// <summary>
        /// Returns member ids, not names, so the autocomplete's value is the id and its
        /// ToStringFunc shows the matching name. An empty or null query returns every member of the
        /// loaded branch.
        /// </summary>
        private async Task<IEnumerable<string>> SearchMembers(string value, CancellationToken token)
        {
            // Awaited before filtering, so the method always completes asynchronously.
            await Task.Delay(5);

            // if text is null or empty, show complete list
            if (string.IsNullOrEmpty(value))
                return _memberListByBranch.Select(x => x.MemberId);
            // Matches any part of the member name, ignoring case under the invariant culture. For
            // example, "ram" matches "Ramesh" and "Sriram".
            return _memberListByBranch.Where(x => x.MemberName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).Select(x => x.MemberId);
        }
        /// <summary>
        /// Calls the page's JavaScript Print function with the id of the hidden PrintHeader block.
        /// Any exception from the interop call is caught and dropped, so a failure shows nothing to
        /// the user.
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
        private async Task ExportToExcel()
        {

        }
        /// <summary>
        /// Formats an amount with Indian-style digit grouping and two decimals. For example,
        /// 1234567.891 gives 12,34,567.89, using the group and decimal symbols of the ne-NP
        /// culture.
        /// </summary>
        private string getNepaliFormat(decimal value)
        {
            // A new culture is created on each call, so its NumberFormat is writable and the
            // changed group sizes affect no other code. Passing false ignores user overrides of
            // the culture.
            var nepaliFormat = new CultureInfo("ne-NP", false).NumberFormat;
            // The sizes {3, 2} mean the first group has three digits and every group after it has
            // two. The custom format string below only turns grouping on.
            nepaliFormat.CurrencyGroupSizes = new int[] { 3, 2 };
            nepaliFormat.NumberGroupSizes = new int[] { 3, 2 };
            return value.ToString("#,##,##0.00", nepaliFormat);
        }

        /// <summary>
        /// Adds one sortable MudTh header cell. styleName is the attribute name used as given, so
        /// callers pass "style" or "Style". The title is localised before display.
        /// </summary>
        private void AddSortHeader<T>(RenderTreeBuilder builder, int sequence, string cssClass, string styleName, string style, Func<T, object> sortBy, string title)
        {
            // The region gives each header its own range of sequence numbers, so the fixed numbers
            // 0 to 3 inside can repeat across calls without confusing the diff.
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTh>(0);
            // Class is added only when a CSS class is given. Its sequence number 1 is then
            // skipped, which Blazor allows as long as the numbers still increase.
            if (cssClass != null)
                builder.AddAttribute(1, "Class", cssClass);
            builder.AddAttribute(2, styleName, style);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(th =>
            {
                th.OpenComponent<MudTableSortLabel<T>>(0);
                th.AddAttribute(1, "SortBy", sortBy);
                // The title is a localiser key. When the key has no entry, the key text itself is
                // shown, so the English titles passed by callers also serve as default labels.
                th.AddAttribute(2, "ChildContent", (RenderFragment)(label => label.AddContent(0, _localizer[title].Value)));
                th.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds one MudTd cell whose content is added as an object and shown in its string form.
        /// DataLabel sets the label MudTable shows for the cell.
        /// </summary>
        private void AddCell(RenderTreeBuilder builder, int sequence, string cssClass, string dataLabel, object content)
        {
            // Same region scheme as AddSortHeader, so the fixed numbers inside are unique only
            // within this cell.
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            if (cssClass != null)
                builder.AddAttribute(1, "Class", cssClass);
            builder.AddAttribute(2, "DataLabel", dataLabel);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(td => td.AddContent(0, content)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Hand-written render tree. Each sequence number must stay fixed to its position in this
        /// code and increase through it, because Blazor diffs renders by these numbers. Reusing a
        /// number or making it depend on data breaks incremental updates.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<style>\r\n    .mud-table-container {\r\n        overflow: auto;\r\n    }\r\n</style>\r\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "style", "margin-top:3%");
            builder.OpenComponent<MudText>(3);
            builder.AddAttribute(4, "Style", "font-family:'Nunito'; color:grey;font-size:18px;");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenElement(0, "b");
                title.AddContent(1, _localizer["Monthly Loan Statement"].Value);
                title.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            // Until loading finishes, only the heading and a spinner are drawn, and the method
            // returns before any picker or table.
            if (!_loaded)
            {
                builder.OpenComponent<MudProgressCircular>(6);
                builder.AddAttribute(7, "Color", Color.Primary);
                builder.AddAttribute(8, "Indeterminate", true);
                builder.CloseComponent();
                return;
            }

            // The col-12 div and the row div inside it are closed together after the View button.
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "col-12");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row");
            // User type 3 never sees the branch and member pickers, because its branch and member
            // come from claims.
            if (int.Parse(UserTypeId) != 3)
            {
                builder.OpenComponent<MudItem>(13);
                builder.AddAttribute(14, "Class", "col-lg-2 col-md-3 col-sm-6 mx-2 my-1");
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<GenericSelectDropDown>(0);
                    item.AddAttribute(1, "Margin", Margin.Dense);
                    item.AddAttribute(2, "Disabled", DisableDropdown);
                    item.AddAttribute(3, "Variant", Variant.Outlined);
                    // The assignment inside the argument stores the picked branch in the field and
                    // passes the same value to GetMemberbyBranch. This callback is the only place
                    // in the page that loads the member list.
                    item.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, id => GetMemberbyBranch(BranchId = id)));
                    item.AddAttribute(5, "LabelName", "Branch");
                    item.AddAttribute(6, "TableName", "Branch");
                    item.AddAttribute(7, "InitialValue", BranchId);
                    item.CloseComponent();
                }));
                builder.CloseComponent();
                builder.OpenComponent<MudItem>(16);
                builder.AddAttribute(17, "Class", "col-lg-2 col-md-3 col-sm-6 mx-2 my-1");
                builder.AddAttribute(18, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudAutocomplete<string>>(0);
                    item.AddAttribute(1, "Label", "Member");
                    item.AddAttribute(2, "Dense", true);
                    // The search result gives the autocomplete's candidate values, which are
                    // member ids.
                    item.AddAttribute(3, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<string>>>(SearchMembers));
                    item.AddAttribute(4, "Margin", Margin.Dense);
                    item.AddAttribute(5, "Variant", Variant.Outlined);
                    // Shows the member's name for an id. It falls back to an empty string when the
                    // id is not in the loaded list, for example after the branch changes.
                    item.AddAttribute(6, "ToStringFunc", new Func<string, string>(i => _memberListByBranch.FirstOrDefault(b => b.MemberId == i)?.MemberName ?? string.Empty));
                    // With this set, clearing the text also clears MemberId through ValueChanged.
                    item.AddAttribute(7, "ResetValueOnEmptyText", true);
                    item.AddAttribute(8, "Value", MemberId);
                    item.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { MemberId = value; }));
                    item.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.OpenComponent<MudItem>(19);
            builder.AddAttribute(20, "Class", "col-lg-2 col-md-3 col-sm-6 mx-2 my-1");
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<GenericSelectDropDown>(0);
                item.AddAttribute(1, "Margin", Margin.Dense);
                item.AddAttribute(2, "Variant", Variant.Outlined);
                // The year and month selections are only stored; nothing is fetched until View is
                // pressed.
                item.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, id => { YearId = id; }));
                item.AddAttribute(4, "InitialValue", YearId);
                item.AddAttribute(5, "LabelName", "Year");
                item.AddAttribute(6, "TableName", "tblYear");
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.OpenComponent<MudItem>(22);
            builder.AddAttribute(23, "Class", "col-lg-2 col-md-3 col-sm-6 mx-2 my-1");
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<GenericSelectDropDown>(0);
                item.AddAttribute(1, "Margin", Margin.Dense);
                item.AddAttribute(2, "Variant", Variant.Outlined);
                item.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, id => { MonthId = id; }));
                item.AddAttribute(4, "LabelName", "Month");
                item.AddAttribute(5, "TableName", "tblMonthNepali");
                item.AddAttribute(6, "InitialValue", MonthId);
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.OpenComponent<MudItem>(25);
            builder.AddAttribute(26, "Class", "col-lg-2 col-md-3 col-sm-6 mx-2 my-1");
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudButton>(0);
                item.AddAttribute(1, "Style", "height:45px;background-color:#2B6777;color:white;");
                item.AddAttribute(2, "Variant", Variant.Filled);
                item.AddAttribute(3, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
                // View triggers GetUnifiedLoan. Because this is an EventCallback, the component
                // renders again when the handler awaits and when it finishes, so the spinner and
                // then the result both appear.
                item.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GetUnifiedLoan));
                item.AddAttribute(5, "ChildContent", (RenderFragment)(button => button.AddContent(0, _localizer["View"].Value)));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            if (!_loaded)
            {
                builder.OpenComponent<MudProgressCircular>(28);
                builder.AddAttribute(29, "Size", Size.Large);
                builder.AddAttribute(30, "style", "height:70px;width:70px;margin-top:22%;margin-left:38%");
                builder.AddAttribute(31, "Class", "align-content-center");
                builder.AddAttribute(32, "Color", Color.Primary);
                builder.AddAttribute(33, "Indeterminate", true);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "d-flex justify-content-end");
            builder.OpenComponent<MudChip<string>>(36);
            builder.AddAttribute(37, "ChildContent", (RenderFragment)(chip =>
            {
                chip.OpenComponent<MudIconButton>(0);
                chip.AddAttribute(1, "class", "button");
                // Print prints the hidden PrintHeader block rather than the visible tables.
                chip.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Print));
                chip.AddAttribute(3, "Color", Color.Primary);
                chip.AddAttribute(4, "Title", "Print");
                chip.AddAttribute(5, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>");
                chip.AddAttribute(6, "Size", Size.Medium);
                chip.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(38, "<br>");
            // The PrintHeader id is hidden on screen by this style. The tables' sticky thead and
            // tfoot rules come from here too.
            builder.AddMarkupContent(39, "<style>\r\n        table {\r\n            border-collapse: collapse;\r\n        }\r\n\r\n        .Header {\r\n            border: 1px solid #b1afaf !important;\r\n            background-color: #2B6777 !important;\r\n            color: white !important;\r\n        }\r\n\r\n        #PrintHeader {\r\n            display: none;\r\n        }\r\n\r\n        .Row {\r\n            border: 1px solid #b1afaf !important;\r\n            border-collapse: collapse !important;\r\n        }\r\n\r\n        th,\r\n        td {\r\n            padding: 0.5rem;\r\n        }\r\n\r\n        tfoot {\r\n            background: #eee;\r\n        }\r\n\r\n        thead {\r\n            position: sticky;\r\n            top: 0;\r\n            border-bottom: 2px solid #ccc;\r\n        }\r\n\r\n        tfoot {\r\n            position: sticky;\r\n            bottom: 0;\r\n            border-top: 2px solid #ccc;\r\n        }\r\n    </style>\r\n    ");

            // PrintComponent receives the same statement, member and date range as the screen. Its
            // headers come from the _headerNameList fields.
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "id", "PrintHeader");
            builder.OpenComponent<PrintComponent>(42);
            builder.AddAttribute(43, "HeaderNameList", _headerNameList);
            builder.AddAttribute(44, "Member", MemberId);
            builder.AddAttribute(45, "FromDate", FromDate.ToString());
            builder.AddAttribute(46, "ToDate", ToDate.ToString());
            builder.AddAttribute(47, "HeaderNameList1", _headerNameList1);
            builder.AddAttribute(48, "HeaderNameList2", _headerNameList2);
            builder.AddAttribute(49, "HeaderNameList3", _headerNameList3);
            builder.AddAttribute(50, "UnifiedLoanStatement", unifiedLoan);
            builder.AddAttribute(51, "ReportName", "Loan Collection Receipt");
            builder.CloseComponent();
            builder.CloseElement();

            // Each table below is drawn only when its list has at least one row, so an empty
            // result shows no table at all.
            if (unifiedLoan.ReceiptDetails.Count > 0)
            {
                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "style", "width:100%;font-size:small");
                builder.OpenComponent<MudTable<ReceiptDetails>>(54);
                builder.AddAttribute(55, "Dense", true);
                builder.AddAttribute(56, "Hover", true);
                builder.AddAttribute(57, "Bordered", true);
                builder.AddAttribute(58, "FixedHeader", true);
                builder.AddAttribute(59, "Height", "400px");
                builder.AddAttribute(60, "Striped", true);
                builder.AddAttribute(61, "Items", unifiedLoan.ReceiptDetails);
                builder.AddAttribute(62, "HeaderContent", (RenderFragment)(header =>
                {
                    // Header titles are localiser keys and must match the keys in the resources.
                    // The sort selectors use the raw field values, so sorting follows the numbers,
                    // not the formatted text.
                    AddSortHeader<ReceiptDetails>(header, 0, "Header", "style", "font-size:small", x => x.SNO, "SN");
                    AddSortHeader<ReceiptDetails>(header, 1, "Header", "style", "font-size:small", x => x.LoanNo, "Loan Number");
                    AddSortHeader<ReceiptDetails>(header, 2, "Header", "style", "font-size:small", x => x.LoanType, "Loan Type");
                    AddSortHeader<ReceiptDetails>(header, 3, "Header", "style", "font-size:small", x => x.PreviousBalance, "Previous Balance");
                    AddSortHeader<ReceiptDetails>(header, 4, "Header", "style", "font-size:small", x => x.Rate, "Rate");
                    AddSortHeader<ReceiptDetails>(header, 5, "Header", "style", "font-size:small", x => x.Principal, "Principal");
                    AddSortHeader<ReceiptDetails>(header, 6, "Header", "style", "font-size:small", x => x.Interest, "Interest");
                    AddSortHeader<ReceiptDetails>(header, 7, "Header", "style", "font-size:small", x => x.Fine, "Fine");
                    AddSortHeader<ReceiptDetails>(header, 8, "Header", "style", "font-size:small", x => x.rebate, "Rebate");
                    AddSortHeader<ReceiptDetails>(header, 9, "Header", "style", "font-size:small", x => x.TotalCollected, "Net Total");
                    AddSortHeader<ReceiptDetails>(header, 10, "Header", "style", "font-size:small", x => x.RemainingBalance, "Remaining Balance");
                    AddSortHeader<ReceiptDetails>(header, 11, "Header", "style", "font-size:small", x => x.NextPrincipal, "Next Principal");
                    AddSortHeader<ReceiptDetails>(header, 12, "Header", "style", "font-size:small", x => x.NextInterest, "Next Interest");
                    AddSortHeader<ReceiptDetails>(header, 13, "Header", "style", "font-size:small", x => x.NextpayMentDate, "NextpayMent Date");
                }));
                // Each row template reads one ReceiptDetails item through context. The cells keep
                // the same column order as the headers above.
                builder.AddAttribute(63, "RowTemplate", (RenderFragment<ReceiptDetails>)(context => row =>
                {
                    AddCell(row, 0, "Row", "SNO", context.SNO);
                    AddCell(row, 1, "Row", "LoanNo", context.LoanNo);
                    AddCell(row, 2, "Row", "LoanType", context.LoanType);
                    // Amounts are rounded to two places before formatting. Rate and rebate skip
                    // Math.Round, but the format string still shows two decimals.
                    AddCell(row, 3, "Row", "PreviousBalance", getNepaliFormat(Math.Round(context.PreviousBalance, 2)));
                    AddCell(row, 4, "Row", "Rate", getNepaliFormat(context.Rate));
                    AddCell(row, 5, "Row", "Principal", getNepaliFormat(Math.Round(context.Principal, 2)));
                    AddCell(row, 6, "Row", "Interest", getNepaliFormat(Math.Round(context.Interest, 2)));
                    AddCell(row, 7, "Row", "Fine", getNepaliFormat(Math.Round(context.Fine, 2)));
                    AddCell(row, 8, "Row", "Rebate", getNepaliFormat(context.rebate));
                    AddCell(row, 9, "Row", "NetTotal", getNepaliFormat(Math.Round(context.TotalCollected, 2)));
                    AddCell(row, 10, "Row", "RemainingBalance", getNepaliFormat(Math.Round(context.RemainingBalance, 2)));
                    AddCell(row, 11, "Row", "NextPrincipal", getNepaliFormat(Math.Round(context.NextPrincipal, 2)));
                    AddCell(row, 12, "Row", "NextInterest", getNepaliFormat(Math.Round(context.NextInterest, 2)));
                    AddCell(row, 13, "Row", "NextpayMentDate", context.NextpayMentDate);
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.AddMarkupContent(64, "<br>");
            if (unifiedLoan.SavingDetails.Count > 0)
            {
                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "class", " my-2");
                // The saving and bank tables each take 49% of the width and float left and right,
                // so they sit side by side when both are present.
                builder.AddAttribute(67, "style", "width:49%;float:left");
                builder.OpenComponent<MudTable<SavingDetails>>(68);
                builder.AddAttribute(69, "Dense", true);
                builder.AddAttribute(70, "Hover", true);
                builder.AddAttribute(71, "Bordered", true);
                builder.AddAttribute(72, "Items", unifiedLoan.SavingDetails);
                builder.AddAttribute(73, "HeaderContent", (RenderFragment)(header =>
                {
                    AddSortHeader<SavingDetails>(header, 0, null, "Style", "background-color:#2B6777;font-size:small;", x => x.PaymentMode, "Bank Details");
                    AddSortHeader<SavingDetails>(header, 1, null, "Style", "background-color:#2B6777;font-size:small;", x => x.Amount, "Amount");
                }));
                builder.AddAttribute(74, "RowTemplate", (RenderFragment<SavingDetails>)(context => row =>
                {
                    AddCell(row, 0, null, "PaymentMode", context.PaymentMode);
                    AddCell(row, 1, null, "Amount", getNepaliFormat(context.Amount));
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            // Balance is a string here and goes through decimal.Parse under the current culture,
            // which throws on text that is not a number.
            if (unifiedLoan.BankDetails.Count > 0)
            {
                builder.OpenElement(75, "div");
                builder.AddAttribute(76, "class", " my-2");
                builder.AddAttribute(77, "style", "width:49%;float:right");
                builder.OpenComponent<MudTable<BankDetails>>(78);
                builder.AddAttribute(79, "Dense", true);
                builder.AddAttribute(80, "Hover", true);
                builder.AddAttribute(81, "Bordered", true);
                builder.AddAttribute(82, "Items", unifiedLoan.BankDetails);
                builder.AddAttribute(83, "HeaderContent", (RenderFragment)(header =>
                {
                    AddSortHeader<BankDetails>(header, 0, "Header", "Style", "background-color:#2B6777;font-size:small;", x => x.PaymentMode, "Saving Details");
                    AddSortHeader<BankDetails>(header, 1, "Header", "Style", "background-color:#2B6777;font-size:small;", x => x.Amount, "Amount");
                    AddSortHeader<BankDetails>(header, 2, "Header", "Style", "background-color:#2B6777;font-size:small;", x => x.Balance, "Balance");
                }));
                builder.AddAttribute(84, "RowTemplate", (RenderFragment<BankDetails>)(context => row =>
                {
                    AddCell(row, 0, "Row", "PaymentMode", context.PaymentMode);
                    AddCell(row, 1, "Row", "Amount", getNepaliFormat(context.Amount));
                    AddCell(row, 2, "Row", "Balance", getNepaliFormat(decimal.Parse(context.Balance)));
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            // The loan-receipt table is fixed at 300px with a sticky header and footer, so the
            // total stays visible while the rows scroll.
            if (unifiedLoan.LoanReceipt.Count > 0)
            {
                builder.OpenComponent<MudTable<LoanReceipt>>(85);
                builder.AddAttribute(86, "Dense", true);
                builder.AddAttribute(87, "FixedHeader", true);
                builder.AddAttribute(88, "Height", "300px");
                builder.AddAttribute(89, "FixedFooter", true);
                builder.AddAttribute(90, "Hover", true);
                builder.AddAttribute(91, "Items", unifiedLoan.LoanReceipt);
                builder.AddAttribute(92, "HeaderContent", (RenderFragment)(header =>
                {
                    AddSortHeader<LoanReceipt>(header, 0, "Header", "Style", "background-color:#2B6777;font-size:small", x => x.SNO, "Sn");
                    AddSortHeader<LoanReceipt>(header, 1, "Header", "Style", "background-color:#2B6777;font-size:small", x => x.LoanType, "Loan Type");
                    AddSortHeader<LoanReceipt>(header, 2, "Header", "Style", "background-color:#2B6777;font-size:small", x => x.LoanNo, "Loan Number");
                    AddSortHeader<LoanReceipt>(header, 3, "Header", "Style", "background-color:#2B6777;font-size:small", x => x.PaymentDate, "Payment Date");
                    AddSortHeader<LoanReceipt>(header, 4, "Header", "Style", "background-color:#2B6777;font-size:small", x => x.Amount, "Amount");
                }));
                builder.AddAttribute(93, "RowTemplate", (RenderFragment<LoanReceipt>)(context => row =>
                {
                    AddCell(row, 0, "Row", "SNO", context.SNO);
                    AddCell(row, 1, "Row", "LoanType", context.LoanType);
                    AddCell(row, 2, "Row", "LoanNo", context.LoanNo);
                    AddCell(row, 3, "Row", "PaymentDate", context.PaymentDate);
                    AddCell(row, 4, "Row", "Amount", getNepaliFormat(context.Amount));
                }));
                // The footer has five cells to line up with the five columns. The label goes under
                // Sn, the next three cells are empty, and the sum goes under Amount.
                builder.AddAttribute(94, "FooterContent", (RenderFragment)(footer =>
                {
                    footer.OpenComponent<MudTd>(0);
                    footer.AddAttribute(1, "ChildContent", (RenderFragment)(td =>
                    {
                        td.OpenElement(0, "b");
                        td.AddContent(1, _localizer["Total"].Value);
                        td.AddContent(2, ":");
                        td.CloseElement();
                    }));
                    footer.CloseComponent();
                    footer.OpenComponent<MudTd>(2);
                    footer.CloseComponent();
                    footer.OpenComponent<MudTd>(3);
                    footer.CloseComponent();
                    footer.OpenComponent<MudTd>(4);
                    footer.AddAttribute(5, "ChildContent", (RenderFragment)(td => td.AddMarkupContent(0, "<b></b>")));
                    footer.CloseComponent();
                    footer.OpenComponent<MudTd>(6);
                    footer.AddAttribute(7, "ChildContent", (RenderFragment)(td =>
                    {
                        td.OpenElement(0, "b");
                        td.AddContent(1, _localizer["Rs"].Value);
                        td.AddContent(2, ".");
                        // The sum is taken over all receipt rows, not just the visible ones. For
                        // example, amounts 1200.5 and 99500 total 100700.5, which is shown as
                        // 1,00,700.50 after "Rs.".
                        td.AddContent(3, getNepaliFormat(Math.Round(unifiedLoan.LoanReceipt.Sum(x => x.Amount), 2)));
                        td.CloseElement();
                    }));
                    footer.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
    }
}
