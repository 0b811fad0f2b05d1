/*
 * Shows the loan accounts of one member, with per-column totals, print and Excel export, and
 * dialogs for statement, projection and disbursement detail. OnInitializedAsync runs first: it
 * checks the user's OPDate claim against the branch's day-close date, reads permission and
 * user-type claims, and may load loans at once. Otherwise the branch dropdown fills the member
 * list, the autocomplete sets MemberId, and the View button calls GetLoanList. BuildRenderTree and
 * its Render helpers then draw the table from the shared fields _LoanList and the three totals.
 * The print view and the Excel export both work from the same MemberId and BranchId.
 */
using AutoMapper;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Microsoft.OData.Edm;
using MudBlazor;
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
using SelviNex.Client.Infrastructure.Managers.ValidateDayClose;
using SelviNex.Client.Shared.Components;
using SelviNex.Client.Shared.Dialogs;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Settings;
using SelviNex.Shared.Wrapper;
using System.Security.Claims;

namespace SelviNex.Client.Pages.LoanAccounts
{
    /// <summary>
    /// The page is built by hand in BuildRenderTree, not from markup, so every element and
    /// attribute is added there in order.
    /// </summary>
    [Authorize]
    [Route("/loanaccount")]
    public class LoanAccount : ComponentBase
    {
        /// <summary>
        /// SVG path markup passed as the Icon or StartIcon value of the MudBlazor buttons below.
        /// </summary>
        private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        private const string PrintIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>";
        private const string ExcelIcon = "<path d=\"M13.92 2.4h-7.68c-1.060 0-1.92 0.86-1.92 1.92v0 15.36c0 1.060 0.86 1.92 1.92 1.92v0h11.52c1.060 0 1.92-0.86 1.92-1.92v0-11.52l-5.76-5.76zM15.648 19.68h-1.728l-1.92-3.264-1.92 3.264h-1.728l2.784-4.32-2.784-4.32h1.728l1.92 3.264 1.92-3.264h1.728l-2.784 4.32 2.784 4.32zM12.96 9.12v-5.28l5.28 5.28h-5.28z\"/>";
        private const string DetailIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        /// <summary>
        /// Written into the printable wrapper before the table. The Header1 and Row classes match
        /// the Class values set in RenderHeaderCell and RenderRowCell. #PrintHeader is hidden on
        /// screen, so the PrintComponent block shows only in the output that the JS Print function
        /// produces.
        /// </summary>
        private const string PrintStyles =
            "<style>\r\n" +
            "                .Header1 {\r\n" +
            "                    border: 1px solid #b1afaf !important;\r\n" +
            "                    background-color: #2B6777 !important;\r\n" +
            "                    color: white !important;\r\n" +
            "                    position: -webkit-sticky;\r\n" +
            "                    position: sticky;\r\n" +
            "                    text-align: left;\r\n" +
            "                }\r\n\r\n" +
            "                #PrintHeader {\r\n" +
            "                    display: none;\r\n" +
            "                }\r\n\r\n" +
            "                .Row {\r\n" +
            "                    border: 1px solid #b1afaf !important;\r\n" +
            "                    border-collapse: collapse !important;\r\n" +
            "                    height: 35px !important;\r\n" +
            "                }\r\n\r\n" +
            "                th,\r\n" +
            "                td {\r\n" +
            "                    padding: 0.5rem;\r\n" +
            "                }\r\n" +
            "            </style>\r\n            ";

        [Inject] private IStringLocalizer<LoanAccount> _localizer { get; set; }
        [Inject] private GlobalVariable _globalVariable { get; set; }
        [Inject] IJSRuntime JSRuntime { get; set; }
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
        [Inject] private ILoanListManager loanListManager { get; set; }
        [Inject] private IClientInfoManager clientInfoManager { get; set; }
        [Inject] private IValidateDayCloseLogsManager validateDayClose { get; set; }

        /// <summary>
        /// Filled by GetMemberbyBranch. SearchMembers and the autocomplete's ToStringFunc read it
        /// to turn typed names into member ids and back.
        /// </summary>
        private List<MemberByBranchResponseModel> _memberListByBranch { get; set; } = new();
        [CascadingParameter]
        private HubConnection HubConnection { get; set; }
        /// <summary>
        /// Column titles for the printed report only. The on-screen table sets its own ten titles
        /// in RenderTableHeader, so changing one list does not change the other.
        /// </summary>
        public List<HeaderName> _headerNameList { get; set; } = new();
        bool _canCreateLoanAccount;
        bool _canEditLoanAccount;
        bool _canDeleteLoanAccount;
        bool _canExportLoanAccount;
        bool _canSearchLoanAccount;
        /// <summary>
        /// While false, BuildRenderTree draws only the title and a spinner. It is set true at the
        /// end of OnInitializedAsync and of each GetLoanList call.
        /// </summary>
        bool _loaded;
        private ClaimsPrincipal _currentUser;
        private Date Date;
        /// <summary>
        /// Holds only loans with a positive approved amount, numbered by GetLoanList. The table,
        /// the print block and the dialog lookups all read it.
        /// </summary>
        private List<LoanListResponse> _LoanList { get; set; } = new();
        private List<LoanDisbursmentHistory> _disbursmentList { get; set; } = new();
        /// <summary>
        /// Running sums built in GetLoanList and shown in the table footer. They are reset to zero
        /// on each fetch.
        /// </summary>
        private decimal TotalApproveAmount;
        private decimal TotalRemainingAmount;
        private decimal TotalRevolvingAmount;
        private decimal TotalAmount;
        /// <summary>
        /// Next SN to hand out. It restarts at 1 on every fetch, so rows are numbered 1..n in the
        /// order the manager returned them.
        /// </summary>
        public int serialNumber;
        /// <summary>
        /// Comes from the BranchId claim at start. The branch dropdown overwrites it, and
        /// GetMemberbyBranch parses it with int.Parse, so it must be numeric.
        /// </summary>
        private string BranchId;
        /// <summary>
        /// The member whose loans are listed. It is bound to the autocomplete and, for user type 3,
        /// taken from the ClientId claim.
        /// </summary>
        private string MemberId;
        private string ClientId;
        private string UserTypeId;
        /// <summary>
        /// Passed to the branch dropdown's Disabled parameter. Only user types other than 2 and 3
        /// can change the branch.
        /// </summary>
        private bool DisableDropdown;
        private bool DisableTextBox;
        private string OPDate { get; set; }
        private string CurrentUserId { get; set; }
        /// <summary>
        /// The claim checks run in a fixed order: the day-close date is compared before permissions
        /// and data are touched, and the method returns early on a mismatch.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _currentUser = await _authenticationManager.CurrentUser();
            CurrentUserId = _currentUser.GetUserId();
            // SingleOrDefault yields null when the claim is absent and throws when it appears more
            // than once.
            BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
            OPDate = _currentUser.Claims.Where(c => c.Type == "OPDate").Select(c => c.Value).SingleOrDefault();
            // Asks the server for the branch's day-close date, which must equal the OPDate claim
            // for the session to continue.
            var MaxDate = await validateDayClose.GetDayCloseLogs(BranchId);
            // DateTime.Parse throws if OPDate is null or not a date string. Any difference,
            // including in the time part, leads to the sign-out dialog.
            if (MaxDate.Data!=DateTime.Parse(OPDate))
            {
                // Returning here leaves _loaded false, so the page keeps showing the spinner
                // behind the modal dialog.
                ValidateDayCloseSignOut();
                return;
            }
            _currentUser = await _authenticationManager.CurrentUser();
            // Each policy name is checked separately against the current principal, and only
            // Succeeded is kept.
            _canCreateLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Create")).Succeeded;
            _canEditLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Edit")).Succeeded;
            _canDeleteLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Delete")).Succeeded;
            _canExportLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Export")).Succeeded;
            _canSearchLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Search")).Succeeded;
            serialNumber = 1;
            // UserTypeId is parsed with int.Parse here and again in BuildRenderTree, so the claim
            // must hold an integer.
            UserTypeId = _currentUser.Claims.Where(c => c.Type == "UserTypeId").Select(c => c.Value).SingleOrDefault();
            // Type 3 is fixed to its own branch and member. Its loans load right away, and both
            // inputs are disabled.
            if (int.Parse(UserTypeId) == 3)
            {
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
                MemberId = _currentUser.Claims.Where(c => c.Type == "ClientId").Select(c => c.Value).SingleOrDefault();
                DisableDropdown = true;
                DisableTextBox = true;
                await GetLoanList();
            }
            else if (int.Parse(UserTypeId) == 2)
            {
                // Type 2 keeps its own branch, but the member can still be picked, so only the
                // dropdown is disabled.
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
                DisableDropdown = true;
            }
            else
            {
                // Any other type may choose both branch and member. Nothing loads until View is
                // pressed.
                DisableDropdown = false;
                DisableTextBox = false;
            }

            // Replaces the cascaded connection with the result of TryInitialize. StartAsync is
            // called only when the connection is still disconnected, because starting it in any
            // other state throws.
            HubConnection = HubConnection.TryInitialize(_navigationManager);
            if (HubConnection.State == HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }

            // Seven print columns. Their order is what PrintComponent receives together with
            // _LoanList.
            List<HeaderName> headerNamelst = new()
            {
                new HeaderName { Name = "SN", },
                new HeaderName { Name = "Loan Type", },
                new HeaderName { Name = "Loan No", },
                new HeaderName { Name = "Issued Amount", },
                new HeaderName { Name = "Remaining Amount", },
                new HeaderName { Name = "Approved Date", },
                new HeaderName { Name = "Maturity Date", },
            };
            // AddRange appends, so the list gets these seven entries each time this method
            // completes.
            _headerNameList.AddRange(headerNamelst);
            _loaded = true;
        }
        /// <summary>
        /// Shows a modal that cannot be dismissed by backdrop click or close button. CurrentUserId
        /// and the hub connection are handed to the ValidateDayClose dialog, and its OK button is
        /// the only way out.
        /// </summary>
        private void ValidateDayCloseSignOut()
        {
            DialogOptions dialogOptions = new DialogOptions()
            {
                BackdropClick = false,
                CloseButton = false,
                MaxWidth = MaxWidth.Large,
                FullWidth = false,
            };
            // Keys come from nameof on the ValidateDayClose dialog's properties, so renaming a
            // property there must be matched here.
            DialogParameters parameters = new DialogParameters()
            {
                { nameof(ValidateDayClose.ContentText), "CBS and eBanking are not in Same Date.Please Login Again..." },
                { nameof(ValidateDayClose.ButtonText), "OK" },
                { nameof(ValidateDayClose.Color), Color.Error },
                { nameof(ValidateDayClose.CurrentUserId), CurrentUserId },
                { nameof(ValidateDayClose.HubConnection), HubConnection }
            };
            _dialogService.Show<Shared.Dialogs.ValidateDayClose>("OK", parameters, dialogOptions);
        }
        /// <summary>
        /// Loads loans for the current MemberId and BranchId, then builds SN numbers and the three
        /// footer totals in one pass. When a button click calls it through an EventCallback, Blazor
        /// re-renders at the first await, so the spinner shows while the request runs.
        /// </summary>
        private async Task GetLoanList()
        {
            _loaded = false;
            serialNumber = 1;
            // Rows, totals and the SN counter are reset before each fetch, so a new search neither
            // shows nor adds to the previous member's figures.
            _LoanList = new();
            TotalApproveAmount = 0;
            TotalRemainingAmount = 0;
            TotalRevolvingAmount = 0;
            // An empty MemberId or BranchId is passed through as is. What comes back then depends
            // on the manager.
            var loanList = await loanListManager.GetById(MemberId, BranchId);
            if (loanList.Succeeded)
            {
                if (loanList.Data != null)
                {
                    _LoanList = loanList.Data.ToList();
                    // Loans with an approved amount of zero or less are dropped before numbering,
                    // so they get no SN and add nothing to the totals. Example: approved amounts
                    // 500, 0 and 300 give two rows, SN 1 and 2, with TotalApproveAmount 800.
                    _LoanList = _LoanList.Where(x => x.ApprovedAmt > 0).ToList();
                    // ForEach runs over a copy of the list, but the items are the same objects, so
                    // SN and Date are set on the rows the table shows.
                    _LoanList.ToList().ForEach(x =>
                    {
                        x.SN = serialNumber;
                        serialNumber++;
                        // The row's date cell reads Date, not IssueDate, so Date is filled from
                        // IssueDate here.
                        x.Date = x.IssueDate;
                        TotalApproveAmount = TotalApproveAmount + x.ApprovedAmt;
                        TotalRemainingAmount = TotalRemainingAmount + x.RemainingAmt;
                        TotalRevolvingAmount = TotalRevolvingAmount + x.RevolvingApproveAmount;
                    });
                }
                else
                    _snackBar.Add("Data Not Found",Severity.Normal);
            }
            else
                _snackBar.Add("Error While Fetching The Data",Severity.Error);
            // Reached on success, on null data and on failure alike, so the spinner always clears
            // after a fetch.
            _loaded = true;
        }

        /// <summary>
        /// Hands the id of the hidden PrintHeader block to the page's JS Print function.
        /// </summary>
        public async Task Print()
        {
            try
            {
                await JSRuntime.InvokeVoidAsync("Print", "PrintHeader");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Exports the server-built workbook for whatever MemberId and BranchId hold now. Those may
        /// have changed since the last View click.
        /// </summary>
        public async Task ExportToExcel()
        {
            var data = await loanListManager.ExportToExcelAsync(MemberId, BranchId);
            // The JS Download function receives the bytes, a name such as loanaccounts_ followed
            // by day, month, year, hour, minute and second digits with .xlsx, and the xlsx MIME
            // type.
            await _jsRuntime.InvokeVoidAsync("Download", new
            {
                ByteArray = data,
                FileName = $"{"LoanAccounts".ToLower()}_{DateTime.Now.ToString("ddMMyyyyHHmmss")}.xlsx",
                MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
            });
            // This success message is added after the JS call returns, with no check on the
            // returned bytes.
            _snackBar.Add("Loan Accounts Exported", Severity.Success);
        }
        /// <summary>
        /// Opens the statement dialog for one loan and completes only when the dialog closes,
        /// because it awaits Result.
        /// </summary>
        public async Task ViewLoanStatement(string LoanNo)
        {
            var parameters = new DialogParameters();
            // The loan type is looked up by LoanNo in the loaded list. FirstOrDefault gives the
            // first match, or null if the number is not there.
            parameters.Add(nameof(LoanStatement.LoanType), _LoanList.Where(x => x.LoanNo == LoanNo).Select(x => x.LaonType).FirstOrDefault());
            parameters.Add(nameof(LoanStatement.MemberId), MemberId);
            parameters.Add(nameof(LoanStatement.LoanNo), LoanNo);
            var options = new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.ExtraExtraLarge, FullWidth = false, BackdropClick = false, Position = DialogPosition.Center };
            await _dialogService.Show<LoanStatement>(_localizer[""], parameters, options).Result;
        }

        /// <summary>
        /// Same parameters as ViewLoanStatement, shown in LoanProjection. The keys come from
        /// LoanStatement's property names, so LoanProjection must declare parameters with those
        /// same names.
        /// </summary>
        public async Task ViewProjection(string LoanNo)
        {
            var parameters = new DialogParameters();
            parameters.Add(nameof(LoanStatement.LoanType), _LoanList.Where(x => x.LoanNo == LoanNo).Select(x => x.LaonType).FirstOrDefault());
            parameters.Add(nameof(LoanStatement.MemberId), MemberId);
            parameters.Add(nameof(LoanStatement.LoanNo), LoanNo);
            var options = new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.ExtraExtraLarge, FullWidth = false, BackdropClick = false, Position = DialogPosition.Center };
            await _dialogService.Show<LoanProjection>(_localizer[""], parameters, options).Result;
        }
        /// <summary>
        /// Opens LoanDisbursment from the Times column. It uses the same LoanStatement-derived
        /// parameter keys as the other two views.
        /// </summary>
        public async Task ViewLoanDisbursment(string LoanNo)
        {
            var parameters = new DialogParameters();
            parameters.Add(nameof(LoanStatement.LoanType), _LoanList.Where(x => x.LoanNo == LoanNo).Select(x => x.LaonType).FirstOrDefault());
            parameters.Add(nameof(LoanStatement.MemberId), MemberId);
            parameters.Add(nameof(LoanStatement.LoanNo), LoanNo);
            var options = new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.ExtraExtraLarge, FullWidth = false, BackdropClick = false, Position = DialogPosition.Center };
            await _dialogService.Show<LoanDisbursment>(_localizer[""], parameters, options).Result;
        }
        /// <summary>
        /// Called from the branch dropdown after BranchId has been set to the chosen id.
        /// </summary>
        private async Task GetMemberbyBranch(string BranchId)
        {
            // int.Parse throws on a non-numeric id before any request is sent.
            var response = await clientInfoManager.GetMemberBranchId(int.Parse(BranchId));
            // On failure the previous branch's member list stays in place.
            if (response.Succeeded)
            {
                _memberListByBranch = response.Data.ToList();
            }
        }
        /// <summary>
        /// Search function for the member autocomplete. It matches on member name but returns
        /// member ids, which ToStringFunc in RenderSearchBar maps back to names for display.
        /// </summary>
        private async Task<IEnumerable<string>> SearchMembers(string value, CancellationToken token)
        {
            // A short await so the method yields before filtering.
            await Task.Delay(5);
            // Empty text lists every member of the loaded branch.
            if (string.IsNullOrEmpty(value))
                return _memberListByBranch.Select(x => x.MemberId);
            // Case-insensitive substring match on the name. Typing "ra" matches names containing
            // "Ra" or "RA". Duplicate names give separate ids.
            return _memberListByBranch.Where(x => x.MemberName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).Select(x => x.MemberId);
        }
        /// <summary>
        /// Formats amounts with Indian-style grouping: three digits, then pairs. 1234567.891
        /// becomes 12,34,567.89.
        /// </summary>
        private string getNepaliFormat(decimal value)
        {
            // A new ne-NP culture is built on each call, so changing its group sizes does not
            // affect any other formatter.
            var provider = new System.Globalization.CultureInfo("ne-NP", false);
            var numberFormatInfo = provider.NumberFormat;
            // {3, 2} means the first group has three digits and every group after it has two. The
            // commas in the pattern only switch grouping on.
            numberFormatInfo.CurrencyGroupSizes = new int[] { 3, 2 };
            numberFormatInfo.NumberGroupSizes = new int[] { 3, 2 };
            // Two decimals are always shown. Callers round with Math.Round(x, 2), which rounds
            // halves to even, so 2.345 becomes 2.34.
            return value.ToString("#,##,##0.00", numberFormatInfo);
        }

        /// <summary>
        /// Renders the title, then either the spinner or the search area and the table. Sequence
        /// numbers are fixed literals so Blazor can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "margin-top:3%");
            builder.OpenComponent<MudText>(2);
            builder.AddAttribute(3, "Style", "font-family:'Nunito'; color:grey;font-size:18px;");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenElement(5, "b");
                title.AddContent(6, _localizer["Loan Account"].Value);
                title.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(7, "\r\n<br>");

            // The early return also keeps the later int.Parse(UserTypeId) from running before
            // OnInitializedAsync has read the claim.
            if (!_loaded)
            {
                builder.OpenComponent<MudProgressCircular>(8);
                builder.AddAttribute(9, "Size", Size.Large);
                builder.AddAttribute(10, "style", "height:70px;width:70px;margin-top:22%;margin-left:38%");
                builder.AddAttribute(11, "Class", "align-content-center");
                builder.AddAttribute(12, "Color", Color.Primary);
                builder.AddAttribute(13, "Indeterminate", true);
                builder.CloseComponent();
                return;
            }

            // Every type except 3 gets the branch, member and View controls. Type 3 gets only the
            // print and export toolbar.
            if (int.Parse(UserTypeId) != 3)
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "mb-4");
                builder.AddAttribute(16, "style", "width:80%;");
                builder.OpenComponent<MudGrid>(17);
                builder.AddAttribute(18, "ChildContent", (RenderFragment)RenderSearchBar);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "Class", "d-flex justify-content-end mb-4");
                RenderToolbar(builder);
                builder.CloseElement();
            }

            builder.AddMarkupContent(21, "<br>");

            // With no rows, neither the print block nor the table is rendered, so Print has
            // nothing to print.
            if (_LoanList.Count >= 1)
            {
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "id", "PrintLoanAccount");
                builder.AddAttribute(24, "class", "PrintLoanAccount");
                builder.AddAttribute(25, "style", "width:100%;margin-top:-2%");
                // The PrintLoanAccount wrapper holds the styles, the hidden print header and the
                // table, so a print of this wrapper picks up all three.
                builder.AddMarkupContent(26, PrintStyles);

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "id", "PrintHeader");
                builder.OpenComponent<PrintComponent>(29);
                builder.AddAttribute(30, "Member", MemberId);
                builder.AddAttribute(31, "HeaderNameList", _headerNameList);
                builder.AddAttribute(32, "LoanList", _LoanList);
                builder.AddAttribute(33, "ReportName", "Loan Report");
                builder.CloseComponent();
                builder.CloseElement();

                // The header, row and footer fragments must keep the same ten-column order.
                builder.OpenComponent<MudTable<LoanListResponse>>(34);
                builder.AddAttribute(35, "Items", _LoanList);
                builder.AddAttribute(36, "FixedHeader", true);
                builder.AddAttribute(37, "Height", "fit-content");
                builder.AddAttribute(38, "Dense", true);
                builder.AddAttribute(39, "Hover", true);
                builder.AddAttribute(40, "Bordered", true);
                builder.AddAttribute(41, "Striped", true);
                builder.AddAttribute(42, "Style", "font-size:small");
                builder.AddAttribute(43, "HeaderContent", (RenderFragment)RenderTableHeader);
                // Each loan becomes a RenderFragment that writes its cells into the row's builder.
                builder.AddAttribute(44, "RowTemplate", (RenderFragment<LoanListResponse>)(loan => row => RenderTableRow(row, loan)));
                builder.AddAttribute(45, "FooterContent", (RenderFragment)RenderTableFooter);
                builder.CloseComponent();

                builder.CloseElement();
            }
        }

        /// <summary>
        /// Lays out the branch dropdown, member autocomplete and View button in a MudGrid, followed
        /// by the toolbar.
        /// </summary>
        private void RenderSearchBar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 3);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<GenericSelectDropDown>(3);
                item.AddAttribute(4, "Margin", Margin.Dense);
                item.AddAttribute(5, "Disabled", DisableDropdown);
                item.AddAttribute(6, "Variant", Variant.Outlined);
                // The lambda assigns BranchId first and then loads that branch's members. The
                // member picked before the change is not cleared.
                item.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, id => GetMemberbyBranch(BranchId = id)));
                item.AddAttribute(8, "LabelName", _localizer["Branch"].Value);
                item.AddAttribute(9, "TableName", "Branch");
                item.AddAttribute(10, "InitialValue", BranchId);
                item.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(11);
            builder.AddAttribute(12, "xs", 3);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(item =>
            {
                // Bound by Value and ValueChanged to MemberId. ResetValueOnEmptyText clears
                // MemberId when the text is erased.
                item.OpenComponent<MudAutocomplete<string>>(14);
                item.AddAttribute(15, "Label", _localizer["Member"].Value);
                item.AddAttribute(16, "ResetValueOnEmptyText", true);
                item.AddAttribute(17, "SearchFunc", (Func<string, CancellationToken, Task<IEnumerable<string>>>)SearchMembers);
                item.AddAttribute(18, "Margin", Margin.Dense);
                item.AddAttribute(19, "Variant", Variant.Outlined);
                // Shows the member's name for a selected id, or an empty string if the id is not
                // in the current branch list.
                item.AddAttribute(20, "ToStringFunc", (Func<string, string>)(id => _memberListByBranch.FirstOrDefault(member => member.MemberId == id)?.MemberName ?? string.Empty));
                item.AddAttribute(21, "OffsetY", true);
                item.AddAttribute(22, "Value", MemberId);
                item.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, (Action<string>)(memberId => MemberId = memberId)));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(24);
            builder.AddAttribute(25, "xs", 2);
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudButton>(27);
                item.AddAttribute(28, "Style", "margin-top:1%");
                item.AddAttribute(29, "Variant", Variant.Filled);
                item.AddAttribute(30, "StartIcon", SearchIcon);
                // Loans are fetched only on this click, not when a branch or member is picked.
                item.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GetLoanList));
                item.AddAttribute(32, "Color", Color.Primary);
                item.AddAttribute(33, "ChildContent", (RenderFragment)(button => button.AddContent(34, _localizer["View"].Value)));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "Class", "d-flex justify-content-end");
            RenderToolbar(builder);
            builder.CloseElement();
        }

        /// <summary>
        /// Print and Excel export icon buttons grouped inside a single chip. They are shared by the
        /// search bar and the type 3 layout.
        /// </summary>
        private void RenderToolbar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(chip =>
            {
                chip.OpenComponent<MudIconButton>(2);
                chip.AddAttribute(3, "class", "button");
                chip.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Print));
                chip.AddAttribute(5, "Color", Color.Primary);
                chip.AddAttribute(6, "Title", "Print");
                chip.AddAttribute(7, "Icon", PrintIcon);
                chip.AddAttribute(8, "Size", Size.Medium);
                chip.CloseComponent();

                chip.OpenComponent<MudIconButton>(9);
                chip.AddAttribute(10, "class", "button");
                chip.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToExcel));
                chip.AddAttribute(12, "Title", "Export To Excel");
                chip.AddAttribute(13, "Color", Color.Primary);
                chip.AddAttribute(14, "Icon", ExcelIcon);
                chip.AddAttribute(15, "Size", Size.Medium);
                chip.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Ten columns. The widths are passed as CSS strings to each MudTh.
        /// </summary>
        private void RenderTableHeader(RenderTreeBuilder builder)
        {
            RenderHeaderCell(builder, "1%", "SN");
            RenderHeaderCell(builder, "28%", "Loan Type");
            RenderHeaderCell(builder, "10%", "Loan No");
            RenderHeaderCell(builder, "10%", "Issued Amount");
            RenderHeaderCell(builder, "1%", "Loan Times");
            RenderHeaderCell(builder, "10%", "Approved Amount");
            RenderHeaderCell(builder, "10%", "Outstanding Amount");
            RenderHeaderCell(builder, "10%", "Approved Date");
            RenderHeaderCell(builder, "10%", "Statement");
            RenderHeaderCell(builder, "10%", "Projection");
        }

        /// <summary>
        /// Titles pass through the localizer, so a missing key shows the English title itself.
        /// </summary>
        private void RenderHeaderCell(RenderTreeBuilder builder, string width, string title)
        {
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "Style", $"Width:{width};font-size:small");
            builder.AddAttribute(2, "Class", "Header1");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenElement(4, "b");
                cell.AddContent(5, _localizer[title].Value);
                cell.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Cells must follow the header's order. Amounts are rounded to two places and then grouped
        /// by getNepaliFormat.
        /// </summary>
        private void RenderTableRow(RenderTreeBuilder builder, LoanListResponse loan)
        {
            RenderRowCell(builder, "SN", cell => cell.AddContent(0, loan.SN));
            RenderRowCell(builder, "Loan Type", cell => cell.AddContent(0, loan.LaonType));
            RenderRowCell(builder, "Loan No", cell => cell.AddContent(0, loan.LoanNo));
            // The Issued Amount column shows RevolvingApproveAmount, matching the revolving total
            // placed under it in the footer.
            RenderRowCell(builder, "Issued Amount", cell => cell.AddContent(0, getNepaliFormat(Math.Round(loan.RevolvingApproveAmount, 2))));
            RenderRowCell(builder, "Times", cell =>
            {
                cell.OpenComponent<MudButton>(0);
                cell.AddAttribute(1, "Size", Size.Small);
                cell.AddAttribute(2, "EndIcon", DetailIcon);
                // The Times cell holds only an icon button, which opens the disbursement dialog
                // for this row's loan number.
                cell.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewLoanDisbursment(loan.LoanNo)));
                cell.AddAttribute(4, "Color", Color.Primary);
                cell.CloseComponent();
            });
            RenderRowCell(builder, "Approved Amount", cell => cell.AddContent(0, getNepaliFormat(Math.Round(loan.ApprovedAmt, 2))));
            RenderRowCell(builder, "Outstanding Amount", cell => cell.AddContent(0, getNepaliFormat(Math.Round(loan.RemainingAmt, 2))));
            // The cast to DateTime throws if Date is null. The result is formatted by
            // ConvertNE.ConvertEToNWithSlash.
            RenderRowCell(builder, "Issued Date", cell => cell.AddContent(0, ConvertNE.ConvertEToNWithSlash((DateTime)loan.Date)));
            RenderRowCell(builder, "Statement", cell => RenderViewButton(cell, "View Statement", "Statement", () => ViewLoanStatement(loan.LoanNo)));
            RenderRowCell(builder, "Projection", cell => RenderViewButton(cell, "View Projection", "Projection", () => ViewProjection(loan.LoanNo)));
        }

        /// <summary>
        /// Static because it only wraps content in a MudTd with the Row class.
        /// </summary>
        private static void RenderRowCell(RenderTreeBuilder builder, string label, RenderFragment content)
        {
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "Class", "Row");
            // MudTable shows DataLabel as the cell caption when rows are stacked on narrow
            // screens.
            builder.AddAttribute(2, "DataLabel", label);
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Text button with a hover title. onClick becomes an EventCallback, so the page re-renders
        /// after the dialog task finishes.
        /// </summary>
        private void RenderViewButton(RenderTreeBuilder builder, string title, string text, Func<Task> onClick)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Variant", Variant.Text);
            builder.AddAttribute(2, "Size", Size.Small);
            builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(4, "title", title);
            builder.AddAttribute(5, "Color", Color.Success);
            builder.AddAttribute(6, "IconColor", Color.Dark);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(button => button.AddContent(8, text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Ten footer cells line up with the header: the label, two blanks, the revolving total
        /// under Issued Amount, a blank under Loan Times, then the approved and outstanding totals,
        /// and three trailing cells.
        /// </summary>
        private void RenderTableFooter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cell => cell.AddMarkupContent(2, "<b>Total:</b>")));
            builder.CloseComponent();
            RenderEmptyCell(builder);
            RenderEmptyCell(builder);
            RenderTotalCell(builder, TotalRevolvingAmount);
            RenderEmptyCell(builder);
            RenderTotalCell(builder, TotalApproveAmount);
            RenderTotalCell(builder, TotalRemainingAmount);
            RenderEmptyCell(builder);
            RenderEmptyCell(builder);
            builder.OpenComponent<MudTd>(3);
            builder.AddAttribute(4, "style", "text-align:right");
            builder.CloseComponent();
        }

        /// <summary>
        /// Placeholder cell that keeps footer columns aligned.
        /// </summary>
        private static void RenderEmptyCell(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTd>(0);
            builder.CloseComponent();
        }

        /// <summary>
        /// Writes the total as the localized "Rs", then ". ", then the grouped amount. For example,
        /// 1234567.891 shows as Rs. 12,34,567.89 in bold.
        /// </summary>
        private void RenderTotalCell(RenderTreeBuilder builder, decimal total)
        {
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenElement(2, "b");
                cell.AddContent(3, _localizer["Rs"].Value);
                cell.AddContent(4, ". ");
                cell.AddContent(5, getNepaliFormat(Math.Round(total, 2)));
                cell.CloseElement();
            }));
            builder.CloseComponent();
        }
    }    
}
