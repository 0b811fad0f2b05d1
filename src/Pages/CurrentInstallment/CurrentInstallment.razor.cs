/*
 * Builds the authorised Current Installment page, which shows one member's due loan installments
 * for the branch's operation date as a table with totals, plus print and Excel export.
 * OnInitializedAsync reads the branch, operation date and user type from the signed-in user's
 * claims. It stops with a sign-out dialog when the server's day-close date differs from that
 * operation date. Depending on user type, it either fetches the member's installments at once or
 * leaves branch and member to be picked in filter controls. GetCurrentInstallment fills the rows
 * and the running totals that BuildRenderTree draws. The _loaded flag switches the page between a
 * spinner and the content.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using MudBlazor;
using SelviNex.Application.Requests;
using SelviNex.Application.Responses.ClientInfo;
using SelviNex.Application.Responses.Installments;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Managers.ClientInfo;
using SelviNex.Client.Infrastructure.Managers.Installments;
using SelviNex.Client.Infrastructure.Managers.Settings.TableSetup;
using SelviNex.Client.Infrastructure.Managers.ValidateDayClose;
using SelviNex.Client.Shared.Components;
using SelviNex.Client.Shared.Dialogs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components.Authorization;
using Blazored.SessionStorage;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Shared.Settings;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;

namespace SelviNex.Client.Pages.CurrentInstallment
{
    [Authorize]
    [Route("/CurrentInstallment")]
    public class CurrentInstallment : ComponentBase
    {
        /// <summary>
        /// SVG path markup handed to the MudBlazor button components as icon content; StartIcon
        /// takes SearchIcon, and the Icon attribute takes the print and Excel icons.
        /// </summary>
        private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        private const string PrintIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>";
        private const string ExcelIcon = "<path d=\"M13.92 2.4h-7.68c-1.060 0-1.92 0.86-1.92 1.92v0 15.36c0 1.060 0.86 1.92 1.92 1.92v0h11.52c1.060 0 1.92-0.86 1.92-1.92v0-11.52l-5.76-5.76zM15.648 19.68h-1.728l-1.92-3.264-1.92 3.264h-1.728l2.784-4.32-2.784-4.32h1.728l1.92 3.264 1.92-3.264h1.728l-2.784 4.32 2.784 4.32zM12.96 9.12v-5.28l5.28 5.28h-5.28z\"/>";
        /// <summary>
        /// Injected as raw markup ahead of the table. The #PrintHeader rule hides the report header
        /// on screen; the header stays in the DOM so the Print script can find it by id.
        /// </summary>
        private const string TableStyle = "<style>\r\n"
            + "#PrintHeader { display:none; }\r\n"
            + ".Header { border: 1px solid #b1afaf !important; background-color: #2B6777 !important; color:white; text-align:left; }\r\n"
            + ".Row { border: 1px solid #b1afaf !important; border-collapse: collapse !important; }\r\n"
            + "th, td { padding: 0.5rem; }\r\n"
            + "tfoot { background: #eee; }\r\n"
            + "th { position: sticky; top: 0; border-bottom: 2px solid #ccc; }\r\n"
            + ".td { position: sticky; bottom: 0; border-top: 2px solid #ccc; }\r\n"
            + "</style>";

        [Inject] IJSRuntime JSRuntime { get; set; } = default!;
        [Inject] IInstallmentManager installmentManager { get; set; } = default!;
        [Inject] IValidateDayCloseLogsManager validateDayClose { get; set; } = default!;
        [Inject] protected IStringLocalizer<CurrentInstallment> _localizer { get; set; }
        [Inject] protected GlobalVariable _globalVariable { get; set; }
        [Inject] protected IJSRuntime _jsRuntime { get; set; }
        [Inject] protected ISessionStorageService _sessionStorage { get; set; }
        [Inject] private IUserManager _userManager { get; set; }
        [Inject] protected ClientPreferenceManager _clientPreferenceManager { get; set; }
        [Inject] protected IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private HrStateProvider _stateProvider { get; set; }

        [Inject] private NavigationManager _navigationManager { get; set; }

        /// <summary>
        /// Set from the CurrentInstallment.* authorization policies in OnInitializedAsync.
        /// </summary>
        private bool _canCreateCurrentInstallment;
        private bool _canEditCurrentInstallment;
        private bool _canDeleteCurrentInstallment;
        private bool _canExportCurrentInstallment;
        private bool _canSearchCurrentInstallment;
        private bool _loaded;
        /// <summary>
        /// Running totals that GetCurrentInstallment zeroes and then sums over the fetched rows;
        /// the table footer shows them.
        /// </summary>
        private decimal TotalBalance;
        private decimal TotalInterest;
        private decimal TotalInterestUptoMonthEnd;
        private decimal TotalOverDuePrincipal;
        private decimal TotalPrinciple;
        private decimal TotalFine;
        private decimal TotalRebate;
        /// <summary>
        /// Starts as the user's BranchId claim; the branch dropdown overwrites it when its value
        /// changes.
        /// </summary>
        private string BranchId;
        private string MemberId;
        private string UserTypeId;
        private string ViewFront;
        private DateTime OperationDate;
        private bool DisableDropdown;
        private string CurrentDate;
        private bool DisableTextBox;
        private string BranchName;
        private decimal NetTotal;
        /// <summary>
        /// Counter that GetCurrentInstallment uses to number rows from 1 on each fetch.
        /// </summary>
        public int serialNumber;
        [Inject] private IAccountManager _accountManager { get; set; }
        [Inject] private IAuthenticationManager _authenticationManager { get; set; }
        private ClaimsPrincipal _currentUser;

        [Inject] IClientInfoManager clientInfoManager { get; set; } = default!;

        /// <summary>
        /// Received as a cascading value, then replaced in OnInitializedAsync by the result of
        /// TryInitialize.
        /// </summary>
        [CascadingParameter]
        private HubConnection HubConnection { get; set; }

        /// <summary>
        /// The OPDate claim kept as a string and parsed with DateTime.Parse each time it is used,
        /// so the claim must stay parseable under the current culture.
        /// </summary>
        private string OPDate { get; set; }
        private string CurrentUserId { get; set; }

        /// <summary>
        /// Members of the chosen branch. Only GetMemberbyBranch fills it, and both the autocomplete
        /// search and its id-to-name display read from it.
        /// </summary>
        private List<MemberByBranchResponseModel> _memberListByBranch { get; set; } = new();
        private MemberByBranchResponseModel _memberByBranch { get; set; } = new();
        private CurrentInstallmentResponse _CurrentInstallmentList { get; set; } = new();

        [Inject] ITableSetupManager TableSetupManager { get; set; } = default!;
        /// <summary>
        /// Column names for the printable header, filled once at the end of OnInitializedAsync and
        /// passed to PrintComponent.
        /// </summary>
        public List<HeaderName> _headerNameList { get; set; } = new();
        /// <summary>
        /// Works in a fixed order. First it checks the day-close date; if that fails it returns
        /// early, so _loaded stays false and the page keeps showing only its title and the spinner.
        /// Next it sets the permission flags and picks the filter mode from the user type. It then
        /// connects the hub and builds the title date and header list. Last, it sets _loaded so the
        /// content renders.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _currentUser = await _authenticationManager.CurrentUser();
            CurrentUserId = _currentUser.GetUserId();
            BranchId = _currentUser.Claims
                             .Where(c => c.Type == "BranchId")
                             .Select(c => c.Value)
                           .SingleOrDefault();
            OPDate = _currentUser.Claims
                            .Where(c => c.Type == "OPDate")
                            .Select(c => c.Value).SingleOrDefault();
            // The date the server reports for the branch's day close must equal the session's
            // operation date. Otherwise the user is sent to the sign-out dialog and nothing else
            // on the page is set up.
            if ((await validateDayClose.GetDayCloseLogs(BranchId)).Data != DateTime.Parse(OPDate))
            {
                ValidateDayCloseSignOut();
                return;
            }
            _currentUser = await _authenticationManager.CurrentUser();
            _canCreateCurrentInstallment = (await _authorizationService.AuthorizeAsync(_currentUser, "CurrentInstallment.Create")).Succeeded;
            _canEditCurrentInstallment = (await _authorizationService.AuthorizeAsync(_currentUser, "CurrentInstallment.Edit")).Succeeded;
            _canDeleteCurrentInstallment = (await _authorizationService.AuthorizeAsync(_currentUser, "CurrentInstallment.Delete")).Succeeded;
            _canExportCurrentInstallment = (await _authorizationService.AuthorizeAsync(_currentUser, "CurrentInstallment.Export")).Succeeded;
            _canSearchCurrentInstallment = (await _authorizationService.AuthorizeAsync(_currentUser, "CurrentInstallment.Search")).Succeeded;
            serialNumber = 1;
            UserTypeId = _currentUser.Claims
                                .Where(c => c.Type == "UserTypeId")
                                .Select(c => c.Value).SingleOrDefault();
            // User type 3 gets branch and member from its own claims, both inputs locked, and its
            // data loaded immediately. Type 2 is tied to its claimed branch but picks the member.
            // Every other type may pick both.
            if (int.Parse(UserTypeId) == 3)
            {
                BranchId = _currentUser.Claims
                             .Where(c => c.Type == "BranchId")
                             .Select(c => c.Value)
                           .SingleOrDefault();
                MemberId = _currentUser.Claims
                           .Where(c => c.Type == "ClientId")
                           .Select(c => c.Value)
                          .SingleOrDefault();
                DisableDropdown = true;
                DisableTextBox = true;
                // Runs before _loaded is set below; GetCurrentInstallment sets _loaded itself on
                // completion, and the later assignment leaves it true.
                await GetCurrentInstallment();
            }
            else if (int.Parse(UserTypeId) == 2)
            {
                BranchId = _currentUser.Claims
                             .Where(c => c.Type == "BranchId")
                             .Select(c => c.Value)
                           .SingleOrDefault();
                DisableDropdown = true;
            }
            else
            {
                DisableDropdown = false;
                DisableTextBox = false;
            }
            // If the connection is still disconnected after initialisation, it is started here, so
            // an already connected or connecting one is not started twice.
            HubConnection = HubConnection.TryInitialize(_navigationManager);
            if (HubConnection.State == HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }

            // The operation date converted by ConvertNE.ConvertEToNWithDash, with its last three
            // characters removed. The shortened string is used in the page title.
            var nepaliDate = ConvertNE.ConvertEToNWithDash(DateTime.Parse(OPDate));
            nepaliDate = nepaliDate.Remove(nepaliDate.Length - 3);
            CurrentDate = nepaliDate;
            ViewFront = "Current Installment(" + CurrentDate + ")";
            var headerLists = new List<HeaderName>() { new HeaderName() { Name = "SN" }, new HeaderName() { Name = "Organization Name" }, new HeaderName() { Name = "Acc Head" }, new HeaderName() { Name = "Loan No" }, new HeaderName() { Name = "Balance" }, new HeaderName() { Name = "Interest" }, new HeaderName() { Name = "OD_Principal" }, new HeaderName() { Name = "Principal" }, new HeaderName() { Name = "Payment Date" }, new HeaderName() { Name = "Fine" }, new HeaderName() { Name = "Net Total" } };
            _headerNameList.AddRange(headerLists);
            _loaded = true;
        }
        /// <summary>
        /// Shows the ValidateDayClose dialog. The backdrop click and the close button are both off,
        /// so the dialog's own button is the only way out. It receives the user id and hub
        /// connection it needs for signing out.
        /// </summary>
        private void ValidateDayCloseSignOut()
        {
            var parameters = new DialogParameters();
            parameters.Add("ContentText", @"CBS and eBanking are not in Same Date.Please Login Again...");
            parameters.Add("ButtonText", @"OK");
            parameters.Add("Color", Color.Error);
            parameters.Add("CurrentUserId", CurrentUserId);
            parameters.Add("HubConnection", HubConnection);
            var options = new DialogOptions
            {
                BackdropClick = false,
                CloseButton = false,
                MaxWidth = MaxWidth.Small,
                FullWidth = false
            };
            _dialogService.Show<ValidateDayClose>("OK", parameters, options);
        }
        private async Task GetCurrentInstallment()
        {
            // Setting _loaded to false first makes the next render show the spinner in place of
            // the table while the request is pending. The rows are dropped and every running total
            // is zeroed before the loop so that a second View click neither shows nor adds onto
            // the figures from the previous fetch.
            _loaded = false;
            serialNumber = 1;
            _CurrentInstallmentList = new();
            TotalRebate = 0;
            TotalFine = 0;
            TotalPrinciple = 0;
            TotalOverDuePrincipal = 0;
            TotalInterestUptoMonthEnd = 0;
            TotalInterest = 0;
            TotalBalance = 0;
            // Sends the operation date as converted by ConvertNE.ConvertEToN, not the dashed form
            // used for the title. MemberId may still be null for users who have not picked a
            // member.
            var response = await installmentManager.GetCurrentInstallment(MemberId, ConvertNE.ConvertEToN(DateTime.Parse(OPDate)), BranchId);
            if (response.Succeeded)
            {
                if (response.Data != null)
                {
                    _CurrentInstallmentList = response.Data;
                    _CurrentInstallmentList.CurrentInstallmentList.ForEach(x =>
                    {
                        // Balance is shown but not part of the net figure. For example, Principal
                        // 1000 + Interest 50 + OverduePrincipal 200 + Fine 10 gives NetTotal 1260.
                        x.NetTotal = x.Principal + x.Interest + x.OverduePrincipal + x.Fine;
                        // serialNumber was reset to 1 above, so serial numbers restart at 1 on every
                        // fetch and follow the order of the server's list.
                        x.SN = serialNumber++;
                        TotalBalance += x.Balance;
                        TotalInterest += x.Interest;
                        TotalFine += x.Fine;
                        TotalInterestUptoMonthEnd += x.InterestUptoMonthend;
                        TotalOverDuePrincipal += x.OverduePrincipal;
                        TotalPrinciple += x.Principal;

                    });
                }
                else
                {
                    // A successful call without data leaves the freshly reset empty result in
                    // place, so the page shows no table.
                    _snackBar.Add("Data Not Found", Severity.Normal);
                }
            }
            else
            {
                _snackBar.Add("Error While Fetching The Data", Severity.Error);
            }
            _loaded = true;
        }
        /// <summary>
        /// Hands the ids of the hidden print header and the table container to the browser-side
        /// Print function. Both elements exist only while at least one row is rendered. The call is
        /// not awaited, so this method returns before the script finishes.
        /// </summary>
        public void Print()
        {
            try
            {

                JSRuntime.InvokeVoidAsync("Print", "PrintHeader", "PrintCurrentInstallment");
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// The server builds the workbook for the same member, date and branch as the on-screen
        /// query and returns it as a base64 string. The browser-side Download function saves it
        /// under the lower-cased name "currentinstallmentlist" followed by the local time in
        /// ddMMyyyyHHmmss form.
        /// </summary>
        public async Task ExportToExcel()
        {
            string ExcelBase64 = await installmentManager.ExportCurrentInstallmentToExcelAsync(MemberId, ConvertNE.ConvertEToN(DateTime.Parse(OPDate)), BranchId);
            await _jsRuntime.InvokeVoidAsync("Download", new
            {
                ByteArray = ExcelBase64,
                FileName = $"{"CurrentInstallmentList".ToLower()}_{DateTime.Now.ToString("ddMMyyyyHHmmss")}.xlsx",
                MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
            });
            _snackBar.Add("Current Installment List Exported", Severity.Success);
        }
        /// <summary>
        /// The parameter shadows the BranchId field; the dropdown callback assigns the field before
        /// calling here. On a failed result the previous member list is kept.
        /// </summary>
        private async Task GetMemberbyBranch(string BranchId)
        {
            var result = await clientInfoManager.GetMemberBranchId(int.Parse(BranchId));
            if (result.Succeeded)
            {
                _memberListByBranch = result.Data.ToList();
            }
        }
        /// <summary>
        /// Returns member ids, not names; the autocomplete's ToStringFunc maps each id back to its
        /// name for display. Empty text lists every member of the branch. Other text keeps members
        /// whose name contains it, ignoring case. The short delay makes the method yield once
        /// before answering.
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
        /// Groups digits three then two, Nepali/Indian style. For example, 1234567.5 becomes
        /// "12,34,567.50". A fresh ne-NP culture is built with user overrides off on every call, so
        /// the group sizes set here never change a shared culture object.
        /// </summary>
        string getNepaliFormat(decimal value)
        {
            var nepaliFormat = new CultureInfo("ne-NP", false).NumberFormat;
            nepaliFormat.CurrencyGroupSizes = new[] { 3, 2 };
            nepaliFormat.NumberGroupSizes = new[] { 3, 2 };
            return value.ToString("#,##,##0.00", nepaliFormat);
        }

        /// <summary>
        /// Sequence numbers are fixed literals, as Blazor needs for diffing. The Render* helpers
        /// open their own region, so their inner numbering restarts at 0 without clashing with the
        /// numbers here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "margin-top:3%");
            builder.OpenComponent<MudText>(2);
            builder.AddAttribute(3, "style", "font-family:'Nunito'; color:grey;font-size:18px;");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenElement(5, "b");
                // The title string, including the date, is used as the localizer key. When no
                // resource entry matches, the localizer shows the key text itself.
                title.AddContent(6, _localizer["Current Installment(" + CurrentDate + ")"].Value);
                title.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            // Until the first load finishes, or while a fetch is pending, only the title and the
            // spinner are drawn.
            if (!_loaded)
            {
                RenderProgress(builder, 7);
                return;
            }
            // Users of type 3 get no filter controls, only the print and export buttons. All
            // others get the branch, member and View controls, and RenderFilter adds the same
            // buttons at its end.
            if (int.Parse(UserTypeId) != 3)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "mb-4");
                builder.AddAttribute(10, "style", "width:80%;");
                builder.OpenComponent<MudGrid>(11);
                builder.AddAttribute(12, "ChildContent", (RenderFragment)RenderFilter);
                builder.CloseComponent();
                if (!_loaded)
                {
                    RenderProgress(builder, 13);
                }
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "d-flex justify-content-end mb-4");
                RenderActionButtons(builder, 16);
                builder.CloseElement();
            }
            // Table, print header and totals are drawn only when the fetch returned at least one
            // row.
            if (_CurrentInstallmentList.CurrentInstallmentList.Count >= 1)
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "id", "PrintCurrentInstallment");
                builder.AddAttribute(19, "style", "width:100%;margin-top:-2%;overflow-x:scroll");
                builder.AddMarkupContent(20, TableStyle);
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "id", "PrintHeader");
                // The report header that Print shows; it gets the header list, the selected member
                // id and the whole result.
                builder.OpenComponent<PrintComponent>(23);
                builder.AddAttribute(24, "HeaderNameList", _headerNameList);
                builder.AddAttribute(25, "Member", MemberId);
                builder.AddAttribute(26, "CurrentInstallmentList", _CurrentInstallmentList);
                builder.AddAttribute(27, "ReportName", "Current Installment Report");
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(28, "table");
                builder.AddAttribute(29, "id", "table");
                builder.AddAttribute(30, "style", "width:100%;float:left;border-collapse:collapse !important;border: 0.5px solid #b1afaf;overflow-x:scroll;white-space:nowrap;font-size:small; border-radius: 10px !important;");
                builder.OpenElement(31, "thead");
                builder.OpenElement(32, "tr");
                builder.AddAttribute(33, "style", "height:32px;font-size:small");
                RenderHeaderCell(builder, 34, "Organization Name", null);
                RenderHeaderCell(builder, 35, "Acc Head", null);
                RenderHeaderCell(builder, 36, "Loan No", null);
                RenderHeaderCell(builder, 37, "Balance", "width:8%");
                RenderHeaderCell(builder, 38, "OD_Principal", null);
                RenderHeaderCell(builder, 39, "Principal", null);
                RenderHeaderCell(builder, 40, "Interest", null);
                RenderHeaderCell(builder, 41, "Fine", "width:8%");
                RenderHeaderCell(builder, 42, "Net Total", "width:8%");
                builder.CloseElement();
                builder.CloseElement();

                // Cells follow the same order as the header row above, and each row is wrapped in
                // its own tbody element.
                foreach (var installment in _CurrentInstallmentList.CurrentInstallmentList)
                {
                    builder.OpenElement(43, "tbody");
                    builder.OpenElement(44, "tr");
                    RenderRowCell(builder, 45, "Acc Head", installment.OrganizationName);
                    RenderRowCell(builder, 46, "Acc Head", installment.Acc_Head);
                    RenderRowCell(builder, 47, "Loan Number", installment.LoanNo);
                    RenderRowCell(builder, 48, "Balance", getNepaliFormat(Math.Round(installment.Balance, 2)));
                    RenderRowCell(builder, 49, "Overdue Principal", getNepaliFormat(Math.Round(installment.OverduePrincipal, 2)));
                    RenderRowCell(builder, 50, "Principal", getNepaliFormat(Math.Round(installment.Principal, 2)));
                    RenderRowCell(builder, 51, "Interest", getNepaliFormat(Math.Round(installment.Interest, 2)));
                    RenderRowCell(builder, 52, "Fine", getNepaliFormat(Math.Round(installment.Fine, 2)));
                    RenderRowCell(builder, 53, "Rebate", getNepaliFormat(Math.Round(installment.NetTotal, 2)));
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(54, "tfoot");
                builder.OpenElement(55, "tr");
                builder.AddAttribute(56, "style", "height:30px;font-size:small");
                builder.OpenElement(57, "td");
                builder.OpenElement(58, "b");
                builder.AddContent(59, _localizer["Total"].Value);
                builder.AddContent(60, ":");
                builder.CloseElement();
                builder.CloseElement();
                // Two blank cells sit under the Acc Head and Loan No columns, so the totals line
                // up with the amount columns. The first cell of the row holds the "Total:" label.
                builder.AddMarkupContent(61, "<td></td>");
                builder.AddMarkupContent(62, "<td><b></b></td>");
                RenderTotalCell(builder, 63, ".", TotalBalance);
                RenderTotalCell(builder, 64, ".", TotalOverDuePrincipal);
                RenderTotalCell(builder, 65, ".", TotalPrinciple);
                RenderTotalCell(builder, 66, ".", TotalInterest);
                RenderTotalCell(builder, 67, ".", TotalFine);
                // The net total is summed from the rows here, not kept in a running field like the
                // other totals.
                RenderTotalCell(builder, 68, ". ", _CurrentInstallmentList.CurrentInstallmentList.Sum(x => x.NetTotal));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Four pieces go into the grid in order: the branch dropdown, the member autocomplete, the
        /// View button and the action buttons. Choosing a branch stores it and reloads the member
        /// list. Choosing a member only stores its id; nothing is fetched until View is clicked.
        /// </summary>
        private void RenderFilter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 3);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<GenericSelectDropDown>(3);
                item.AddAttribute(4, "Margin", Margin.Dense);
                item.AddAttribute(5, "Disabled", DisableDropdown);
                item.AddAttribute(6, "Variant", Variant.Outlined);
                item.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, new Func<string, Task>(id => GetMemberbyBranch(BranchId = id))));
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
                item.OpenComponent<MudAutocomplete<string>>(14);
                item.AddAttribute(15, "Label", _localizer["Member"].Value);
                item.AddAttribute(16, "ResetValueOnEmptyText", true);
                item.AddAttribute(17, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<string>>>(SearchMembers));
                item.AddAttribute(18, "Margin", Margin.Dense);
                item.AddAttribute(19, "Variant", Variant.Outlined);
                // Maps the stored member id to its name, and to an empty string when the id is not
                // in the current branch list.
                item.AddAttribute(20, "ToStringFunc", new Func<string, string>(i => _memberListByBranch.FirstOrDefault(b => b.MemberId == i)?.MemberName ?? string.Empty));
                item.AddAttribute(21, "OffsetY", true);
                item.AddAttribute(22, "Value", MemberId);
                item.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(selected => MemberId = selected)));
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
                // Re-runs the fetch with whatever BranchId and MemberId are currently set.
                item.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(GetCurrentInstallment)));
                item.AddAttribute(32, "Color", Color.Primary);
                item.AddAttribute(33, "ChildContent", (RenderFragment)(button => button.AddContent(34, _localizer["View"].Value)));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "d-flex justify-content-end mb-2");
            RenderActionButtons(builder, 37);
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps both buttons in a region so this helper can be called from BuildRenderTree and
        /// from RenderFilter with different outer sequence numbers.
        /// </summary>
        private void RenderActionButtons(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(chip =>
            {
                chip.OpenComponent<MudIconButton>(2);
                chip.AddAttribute(3, "class", "button");
                chip.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Print)));
                chip.AddAttribute(5, "Color", Color.Primary);
                chip.AddAttribute(6, "Title", "Print");
                chip.AddAttribute(7, "Icon", PrintIcon);
                chip.AddAttribute(8, "Size", Size.Medium);
                chip.CloseComponent();
                chip.OpenComponent<MudIconButton>(9);
                chip.AddAttribute(10, "class", "button");
                chip.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ExportToExcel)));
                chip.AddAttribute(12, "Title", "Export To Excel");
                chip.AddAttribute(13, "Color", Color.Primary);
                chip.AddAttribute(14, "Icon", ExcelIcon);
                chip.AddAttribute(15, "Size", Size.Medium);
                chip.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Indeterminate spinner, drawn while _loaded is false.
        /// </summary>
        private void RenderProgress(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudProgressCircular>(0);
            builder.AddAttribute(1, "Size", Size.Large);
            builder.AddAttribute(2, "style", "height:70px;width:70px;margin-top:22%;margin-left:38%");
            builder.AddAttribute(3, "Class", "align-content-center");
            builder.AddAttribute(4, "Color", Color.Primary);
            builder.AddAttribute(5, "Indeterminate", true);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The style attribute is added only when one is given. The name goes through the
        /// localizer, so an unmatched key is shown as given.
        /// </summary>
        private void RenderHeaderCell(RenderTreeBuilder builder, int sequence, string name, string style)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "th");
            builder.AddAttribute(1, "class", "Header");
            if (style != null)
            {
                builder.AddAttribute(2, "style", style);
            }
            builder.OpenElement(3, "b");
            builder.AddContent(4, _localizer[name].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Takes content as object so text and formatted amounts go through the same helper.
        /// </summary>
        private void RenderRowCell(RenderTreeBuilder builder, int sequence, string dataLabel, object content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.AddAttribute(1, "Class", "Row");
            builder.AddAttribute(2, "DataLabel", dataLabel);
            builder.AddContent(3, content);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the localized "Rs", then the separator, then the amount rounded to two places in
        /// Nepali grouping. For example, a total of 1234567.5 with "." shows as "Rs.12,34,567.50".
        /// </summary>
        private void RenderTotalCell(RenderTreeBuilder builder, int sequence, string separator, decimal amount)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.OpenElement(1, "b");
            builder.AddContent(2, _localizer["Rs"].Value);
            builder.AddContent(3, separator);
            builder.AddContent(4, getNepaliFormat(Math.Round(amount, 2)));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
