/*
 * Code-behind for an authorized page that lists each loan's next installment for a branch or
 * member and sums the amount columns. Setup reads the signed-in user's claims and compares the
 * branch's day-close date with the operating-date claim. If they differ, it shows a blocking
 * dialog and stops there. Otherwise it loads permission flags, uses the user type to decide which
 * inputs are locked and whether rows load at once, starts the cascaded hub connection, and builds
 * the title and column headers. GetNextInstallment fills the rows and totals, Print and
 * ExportToExcel hand work to JavaScript, and SearchMembers filters the members loaded by
 * GetMemberbyBranch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using SelviNex.Application.Requests;
using SelviNex.Application.Requests.Identity;
using SelviNex.Application.Responses.ClientInfo;
using SelviNex.Application.Responses.Identity;
using SelviNex.Application.Responses.Installments;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.ClientInfo;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Installments;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Client.Infrastructure.Managers.ValidateDayClose;
using SelviNex.Client.Shared.Dialogs;
using SelviNex.Shared.Settings;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Pages.NextInstallment
{
    [Authorize]
    [Route("/NextInstallment")]
    public partial class NextInstallment
    {
        [Inject] private IInstallmentManager installmentManager { get; set; }
        [Inject] private IStringLocalizer<NextInstallment> _localizer { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IClientInfoManager clientInfoManager { get; set; }
        [Inject] private IValidateDayCloseLogsManager validateDayClose { get; set; }
        /// <summary>
        /// Arrives as a cascading value, is replaced in OnInitializedAsync by TryInitialize's
        /// result, and is passed to the day-close dialog.
        /// </summary>
        [CascadingParameter] private HubConnection HubConnection { get; set; }
        /// <summary>
        /// Raw operating-date claim; it is parsed with DateTime.Parse in setup, in each fetch and
        /// in the export, so a missing or unparsable claim makes those calls throw.
        /// </summary>
        private string OPDate { get; set; }
        private string CurrentUserId { get; set; }
        /// <summary>
        /// Empty until GetMemberbyBranch succeeds, so SearchMembers returns no ids before then.
        /// </summary>
        private List<MemberByBranchResponseModel> _memberListByBranch { get; set; } = new List<MemberByBranchResponseModel>();
        /// <summary>
        /// Filled once during setup with ten names whose order follows the table columns.
        /// </summary>
        public List<HeaderName> _headerNameList { get; set; } = new List<HeaderName>();

        private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        private const string PrintIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>";
        private const string ExcelIcon = "<path d=\"M13.92 2.4h-7.68c-1.060 0-1.92 0.86-1.92 1.92v0 15.36c0 1.060 0.86 1.92 1.92 1.92v0h11.52c1.060 0 1.92-0.86 1.92-1.92v0-11.52l-5.76-5.76zM15.648 19.68h-1.728l-1.92-3.264-1.92 3.264h-1.728l2.784-4.32-2.784-4.32h1.728l1.92 3.264 1.92-3.264h1.728l-2.784 4.32 2.784 4.32zM12.96 9.12v-5.28l5.28 5.28h-5.28z\"/>";

        bool _canCreateNextInstallment;
        bool _canEditNextInstallment;
        bool _canDeleteNextInstallment;
        bool _canExportNextInstallment;
        bool _canSearchNextInstallment;
        /// <summary>
        /// False while a fetch runs and true after setup or a fetch ends; if setup stops at the
        /// day-close check, it stays false.
        /// </summary>
        bool _loaded;

        string BranchId;
        string MemberId;
        string UserTypeId;
        /// <summary>
        /// Set from the user type: types 3 and 2 lock the dropdown, and only type 3 also sets the
        /// text box flag.
        /// </summary>
        bool DisableDropdown;
        bool DisableTextBox;
        /// <summary>
        /// Column totals rebuilt by GetNextInstallment; each starts at zero before a fetch and adds
        /// one value per returned row.
        /// </summary>
        decimal Fine;
        decimal NextMonthTotalPay;
        decimal NextMonthTotalInterest;
        decimal NextMonthTotalPrincipal;
        decimal GrandTotalWithDue;
        decimal ThisMonthTotalPay;
        decimal ThisMonthTotalInterest;
        decimal ThisMonthTotalPrincipal;
        decimal DueFine;
        decimal DueInterest;
        decimal DuePrincipal;
        decimal OutstandingBalance;
        decimal TotalIssuedAmount;
        decimal ApprovedAmount;
        decimal NetTotal;
        /// <summary>
        /// Next month's date in the Nepali calendar, with the last three characters removed.
        /// </summary>
        string NextDate;

        private List<NextInstallmentResponse> _NextInstallmentList { get; set; } = new List<NextInstallmentResponse>();

        string ViewFront;
        public int serialNumber;
        /// <summary>
        /// Second IJSRuntime injection; ExportToExcel uses this one, while Print uses JSRuntime.
        /// </summary>
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private GlobalVariable _globalVariable { get; set; }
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
        private System.Security.Claims.ClaimsPrincipal _currentUser;

        /// <summary>
        /// Runs once per component instance and sets every field the page reads before the first
        /// fetch.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            _currentUser = await _authenticationManager.CurrentUser();
            CurrentUserId = _currentUser.GetUserId();
            // SingleOrDefault gives null when the claim is absent and throws if the claim appears
            // more than once.
            BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId")
                                     .Select(c => c.Value).SingleOrDefault();

            OPDate = _currentUser.Claims.Where(c => c.Type == "OPDate")
                                     .Select(c => c.Value).SingleOrDefault();

            // If the branch's day-close date differs from the parsed operating date, the dialog is
            // shown and the method returns early, so permissions stay false and no hub connection
            // is started.
            if ((await validateDayClose.GetDayCloseLogs(BranchId)).Data != DateTime.Parse(OPDate))
            {
                ValidateDayCloseSignOut();
                return;

            }
            _currentUser = await _authenticationManager.CurrentUser();
            // Each flag is true only when the named policy succeeds for the current user.
            _canCreateNextInstallment = (await _authorizationService.AuthorizeAsync(_currentUser, "NextInstallment.Create")).Succeeded;
            _canEditNextInstallment = (await _authorizationService.AuthorizeAsync(_currentUser, "NextInstallment.Edit")).Succeeded;
            _canDeleteNextInstallment = (await _authorizationService.AuthorizeAsync(_currentUser, "NextInstallment.Delete")).Succeeded;
            _canExportNextInstallment = (await _authorizationService.AuthorizeAsync(_currentUser, "NextInstallment.Export")).Succeeded;
            _canSearchNextInstallment = (await _authorizationService.AuthorizeAsync(_currentUser, "NextInstallment.Search")).Succeeded;
            serialNumber = 1;
            UserTypeId = _currentUser.Claims.Where(c => c.Type == "UserTypeId")
                                     .Select(c => c.Value).SingleOrDefault();
            // int.Parse throws if the UserTypeId claim is missing or not numeric.
            if (int.Parse(UserTypeId) == 3)
            {
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId")
                                    .Select(c => c.Value).SingleOrDefault();
                // For type 3 the member comes from the ClientId claim, both inputs are locked and
                // rows load at once with no user action.
                MemberId = _currentUser.Claims.Where(c => c.Type == "ClientId")
                                     .Select(c => c.Value).SingleOrDefault();
                DisableDropdown = true;
                DisableTextBox = true;
                await GetNextInstallment();
            }
            else if (int.Parse(UserTypeId) == 2)
            {
                // Type 2 fixes only the branch and disables the dropdown; MemberId stays unset and
                // nothing is fetched here.
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId")
                    .Select(c => c.Value).SingleOrDefault();
                DisableDropdown = true;

            }
            else
            {
                // Any other type can pick both branch and member.
                DisableDropdown = false;
                DisableTextBox = false;
            }

            // Starting only a disconnected connection avoids calling StartAsync on one that is
            // already connected, which SignalR rejects.
            HubConnection = HubConnection.TryInitialize(_navigationManager);

            if (HubConnection.State == HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }

            // The title uses next month relative to the operating date, not today's date.
            DateTime nextMonth = DateTime.Parse(OPDate).AddMonths(1);
            string nepaliDate = ConvertNE.ConvertEToNWithDash(nextMonth);

            // Drops the last three characters. For a result shaped like yyyy-MM-dd, that removes
            // the day and keeps year and month.
            nepaliDate = nepaliDate.Remove(nepaliDate.Length - 3);
            NextDate = nepaliDate;
            ViewFront = "Next Installments" + " (" + nepaliDate + ")";
            _headerNameList.AddRange(new List<HeaderName>()
                {
           {new HeaderName(){   Name="SN"}},
           {new HeaderName(){   Name="Organization Name"}},
           {new HeaderName(){   Name="Loan Number"}},
           {new HeaderName(){   Name="Loan Type"}},
           {new HeaderName(){   Name="Outstanding Balance"}},
           {new HeaderName(){   Name="Due Principal"}},
           {new HeaderName(){   Name="Due Interest"}},
           {new HeaderName(){   Name="Next Month Total Principal"}},
           {new HeaderName(){   Name="Next Month Total Interest"}},
           {new HeaderName(){   Name="Net Total"}},
                });

            _loaded = true;
        }
        /// <summary>
        /// Opens a dialog with the sign-out message, the user id and the hub connection. With
        /// backdrop click and close button both off, only the dialog's own button can close it.
        /// Show is not awaited, so this returns at once.
        /// </summary>
        private void ValidateDayCloseSignOut()
        {
            var parameters = new DialogParameters();
            parameters.Add(nameof(ValidateDayClose.ContentText), "CBS and eBanking are not in Same Date.Please Login Again...");
            parameters.Add(nameof(ValidateDayClose.ButtonText), "OK");
            parameters.Add(nameof(ValidateDayClose.Color), Color.Error);
            parameters.Add(nameof(ValidateDayClose.CurrentUserId), CurrentUserId);
            parameters.Add(nameof(ValidateDayClose.HubConnection), HubConnection);
            var options = new DialogOptions
            {
                BackdropClick = false,
                CloseButton = false,
                MaxWidth = MaxWidth.Small,
                FullWidth = false,
            };
            _dialogService.Show<ValidateDayClose>("OK", parameters, options);
        }
        private async Task GetNextInstallment()
        {
            // The rows and every total are reset before each fetch. Without this, pressing View
            // again would show the previous rows or add the new rows on top of the previous sums.
            _loaded = false;
            serialNumber = 1;
            _NextInstallmentList = new();
            Fine = 0;
            NextMonthTotalPay = 0;
            NextMonthTotalInterest = 0;
            NextMonthTotalPrincipal = 0;
            GrandTotalWithDue = 0;
            ThisMonthTotalPay = 0;
            ThisMonthTotalInterest = 0;
            ThisMonthTotalPrincipal = 0;
            DueFine = 0;
            DueInterest = 0;
            DuePrincipal = 0;
            OutstandingBalance = 0;
            TotalIssuedAmount = 0;
            ApprovedAmount = 0;
            // Sends branch, member (null unless set by type 3 setup or by the page) and the
            // operating date converted to a Nepali date string.
            var data = await installmentManager.GetNextInstallment(BranchId,MemberId,ConvertNE.ConvertEToN(DateTime.Parse(OPDate)));
            if (data.Succeeded)
            {

                if (data.Data != null)
                {
                    NetTotal = 0;
                    // ToList copies the returned rows into a new list, so setting SN and NetTotal
                    // below changes this list's items.
                    _NextInstallmentList = data.Data.ToList();
                    // Serial numbers start at 1 because serialNumber is reset above. They follow the
                    // order the server returned.
                    _NextInstallmentList.ToList().ForEach(x => {
                        x.SN = serialNumber;
                        serialNumber++;
                        // Running column totals, each adding this row's value once.
                        Fine += x.FINE;
                        NextMonthTotalPay += x.Next_month_TotalPay;
                        NextMonthTotalInterest += x.Next_month_Total_Interest;
                        NextMonthTotalPrincipal += x.Next_month_Total_Principal;

                  

                        GrandTotalWithDue += x.GrandTotalWithDue;
                 
                        ThisMonthTotalPay += x.This_month_TotalPay; 
                        ThisMonthTotalInterest += x.This_month_Total_Interest;
                        ThisMonthTotalPrincipal += x.This_month_Total_Principal;
                        DueFine += x.DueFine;
                        DueInterest += x.DueInterest;
                        DuePrincipal += x.DuePrinciple;

                        ApprovedAmount += x.ApprovedAmount;
                        TotalIssuedAmount += x.Total_Issued_Amt;
                        OutstandingBalance += x.OutstandingBalance;
                        // Recomputed from the whole list on every pass, so after the last row it
                        // equals the sum over all rows of next-month interest, next-month
                        // principal and fine. For example, rows (100, 900, 10) and (50, 450, 0)
                        // give row totals 1010 and 500, and NetTotal 1510.
                        NetTotal = _NextInstallmentList.Sum(a=>a.Next_month_Total_Interest)+ _NextInstallmentList.Sum(b=>b.Next_month_Total_Principal)+ 
                        _NextInstallmentList.Sum(c=>c.FINE);
                        // The per-row total uses the same three fields as the page total.
                        x.NetTotal = x.Next_month_Total_Interest + x.Next_month_Total_Principal + x.FINE;
                    });

                }
                else
                {
                    // A successful call with no data leaves the list empty and only shows a notice.
                    _snackBar.Add("Data Not Found", Severity.Normal);
                }
            }
            else
            {
                // On failure the list stays empty and the totals stay at zero.
                _snackBar.Add("Error While Fetching Data", Severity.Error);
            }
            _loaded = true;
        }
        /// <summary>
        /// Calls the browser function Print with the id PrintHeader. Any exception is caught and
        /// dropped, so the user sees nothing when printing fails.
        /// </summary>
        public async Task Print()
        {
            try
            {
                await JSRuntime.InvokeVoidAsync("Print", "PrintHeader");
            }
            catch (System.Exception)
            {
            }
        }
        public async Task ExportToExcel()
        {
            // The server builds the workbook from the same branch, member and date filters as the
            // on-screen list and returns it as base64. The browser Download function saves it
            // under a name stamped with local time as ddMMyyyyHHmmss.
            var base64 = await installmentManager.ExportToExcelAsync(BranchId,MemberId, ConvertNE.ConvertEToN(DateTime.Parse(OPDate)));
            await _jsRuntime.InvokeVoidAsync("Download", new
            {
                ByteArray = base64,
                FileName = $"{"NextInstallmentList".ToLower()}_{DateTime.Now:ddMMyyyyHHmmss}.xlsx",
                MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
            });
            _snackBar.Add("Next Installment List Exported", Severity.Success);
        }

        /// <summary>
        /// int.Parse throws on a non-numeric branch id. On an unsuccessful response, the previous
        /// member list is kept.
        /// </summary>
        private async Task GetMemberbyBranch(string BranchId)
        {
            var data = await clientInfoManager.GetMemberBranchId(int.Parse(BranchId));

            if (data.Succeeded)
            {
                _memberListByBranch = data.Data.ToList<MemberByBranchResponseModel>();
            }
        }
        private async Task<IEnumerable<string>> SearchMembers(string value, CancellationToken token)
        {
            // The short delay makes the method truly asynchronous before it filters.
            await Task.Delay(5);
            // An empty search returns every loaded member id. Otherwise it keeps members whose
            // name contains the text, ignoring case, and returns their ids rather than names.
            if (string.IsNullOrEmpty(value))
                return _memberListByBranch.Select(x => x.MemberId);
            return _memberListByBranch.Where(x => x.MemberName.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                .Select(x => x.MemberId);
        }


        /// <summary>
        /// Formats an amount with Nepali digit grouping and two decimals.
        /// </summary>
        private string getNepaliFormat(decimal value)
        {
            // A newly built CultureInfo has a writable NumberFormat, which the group-size changes
            // below need.
            CultureInfo NepaliCulture = new CultureInfo("ne-NP", false);
            var numberFormatInfo = NepaliCulture.NumberFormat;
            numberFormatInfo.CurrencyGroupSizes = new int[] { 3, 2 };
            // Group sizes {3, 2} group the last three digits, then pairs, so 1234567.5 is grouped
            // as 12,34,567 with two decimals, using the culture's separators.
            numberFormatInfo.NumberGroupSizes = new int[] { 3, 2 };

            return value.ToString("#,##,##0.00", numberFormatInfo);
        }
    }
}
