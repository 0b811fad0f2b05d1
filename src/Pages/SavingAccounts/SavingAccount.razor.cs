/*
 * Shows the saving accounts of one member with footer totals of balance, minimum balance and
 * accrued interest, and lets the user print, export the list to Excel or open a statement dialog
 * per account. On initialization it reads the current user's claims, records permission flags, and
 * decides from the UserTypeId claim which branch and member are fixed and which input controls are
 * disabled. GetSavingList fetches rows for the MemberId and BranchId fields and rebuilds serial
 * numbers and totals. Export and the statement dialog reuse those same two fields. Branch members
 * loaded by GetMemberbyBranch feed the SearchMembers autocomplete.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using SelviNex.Application.Interfaces.Services;
using SelviNex.Application.Requests;
using SelviNex.Application.Responses.ClientInfo;
using SelviNex.Application.Responses.SavingList;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Managers.ClientInfo;
using SelviNex.Client.Infrastructure.Managers.SavingList;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace SelviNex.Client.Pages.SavingAccounts
{
    [Authorize]
    public partial class SavingAccount
    {
        /// <summary>
        /// Kept as a readonly field, but the shown code never assigns or reads it.
        /// </summary>
        private readonly ICurrentUserService _currentUserService;
        private ClaimsPrincipal _currentUser;
        /// <summary>
        /// Each flag holds the Succeeded result of one "LoanAccounts.*" policy check made once in
        /// OnInitializedAsync.
        /// </summary>
        private bool _canCreateLoanAccount;
        private bool _canEditLoanAccount;
        private bool _canDeleteLoanAccount;
        private bool _canExportLoanAccount;
        private bool _canSearchLoanAccount;
        /// <summary>
        /// False while a fetch is running and true once initialization or GetSavingList finishes.
        /// </summary>
        private bool _loaded;
        private Microsoft.OData.Edm.Date Date;
        /// <summary>
        /// Running sums over the loaded rows, reset to zero at the start of each GetSavingList
        /// call.
        /// </summary>
        private decimal TotalBalance; private decimal TotalMinimumBAlance; private decimal TotalInterest;
        /// <summary>
        /// BranchId and MemberId come from claims for restricted user types and are passed
        /// unchanged to the fetch and export calls.
        /// </summary>
        private string BranchId;
        private string MemberId;
        private string UserTypeId;
        private bool DisableDropdown;
        private bool DisableTextBox;
        /// <summary>
        /// Next serial number to hand out, restarted at 1 before each list load.
        /// </summary>
        public int serialNumber;
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IClientInfoManager clientInfoManager { get; set; }
        [Inject] private ISavingListManager SavingListManager { get; set; }
        /// <summary>
        /// Filled by GetMemberbyBranch and searched by SearchMembers.
        /// </summary>
        private List<MemberByBranchResponseModel> _memberListByBranch { get; set; } = new List<MemberByBranchResponseModel>();
        public List<HeaderName> _headerNameList { get; set; } = new List<HeaderName>();
        private List<SavingListResponse> _SavingList { get; set; } = new List<SavingListResponse>();
        /// <summary>
        /// Cascaded from a parent component, then replaced by the result of TryInitialize in
        /// OnInitializedAsync.
        /// </summary>
        [CascadingParameter]
        private Microsoft.AspNetCore.SignalR.Client.HubConnection HubConnection { get; set; }
        protected override async Task OnInitializedAsync()
        {
            _currentUser = await _authenticationManager.CurrentUser();
            _canCreateLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Create")).Succeeded;
            _canEditLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Edit")).Succeeded;
            _canDeleteLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Delete")).Succeeded;
            _canExportLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Export")).Succeeded;
            _canSearchLoanAccount = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanAccounts.Search")).Succeeded;
            serialNumber = 1;
            // A missing UserTypeId claim leaves null here, and int.Parse then throws, so this
            // claim must be present.
            UserTypeId = _currentUser.Claims.Where(c => c.Type == "UserTypeId").Select(c => c.Value).SingleOrDefault();
            // Type 3 takes both branch and member from claims, locks both controls and loads the
            // list at once.
            if (int.Parse(UserTypeId) == 3)
            {
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
                MemberId = _currentUser.Claims.Where(c => c.Type == "ClientId").Select(c => c.Value).SingleOrDefault();
                DisableDropdown = true;
                DisableTextBox = true;
                await GetSavingList();
            }
            else if (int.Parse(UserTypeId) == 2)
            {
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
                DisableDropdown = true;
            }
            else
            {
                // Every other user type can pick both branch and member freely.
                DisableDropdown = false; DisableTextBox = false;
            }
            HubConnection = HubConnection.TryInitialize(_navigationManager);
            // Starts the hub only when it is disconnected, so a connection already running is
            // reused.
            if (HubConnection.State == Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }
            // The order of these entries sets the order of the table's header columns.
            List<HeaderName> HeaderList = new List<HeaderName>() {
                   new HeaderName(){Name="SN"},
                   new HeaderName(){Name="Account Type"},
                   new HeaderName(){Name="Available Balance"},
                   new HeaderName(){Name="Minimum Balance"},
                   new HeaderName(){Name="Accrued Interest"}
            };
            _headerNameList.AddRange(HeaderList);
            _loaded = true;
        }
        private async Task GetSavingList()
        {
            // Clears the loaded flag so the page can show a loading state during the request.
            _loaded = false;
            serialNumber = 1;
            TotalBalance = 0; TotalMinimumBAlance = 0; TotalInterest = 0;
            var response = await SavingListManager.GetById(MemberId, BranchId);
            if (response.Succeeded)
            {
                if (response.Data != null)
                {
                    // Replaces the previous rows, so totals always match only the latest response.
                    _SavingList = response.Data.ToList();
                    // Numbers rows from 1 in server order and builds the footer totals in the same
                    // pass. SN and the totals are recomputed on every load because serialNumber and the
                    // totals are reset at the top of GetSavingList.
                    _SavingList.ToList().ForEach(x =>
                    {
                        x.SN = serialNumber;
                        serialNumber++;
                        TotalBalance += x.Balance;
                        TotalMinimumBAlance += x.MinimumBalance;
                        TotalInterest += x.Interest;
                    });
                }
                else
                {
                    // A successful response without data keeps the previous rows but the totals
                    // already read zero.
                    _snackBar.Add("Data Not Found", Severity.Normal);
                }
            }
            else
            {
                _snackBar.Add("Error While Fetching The Data", Severity.Error);
            }
            _loaded = true;

        }
        public async Task Print()
        {
            try
            {
                // Calls the JavaScript "Print" function with the id "PrintHeader", and any failure
                // is swallowed.
                await JSRuntime.InvokeVoidAsync(
                 "Print",
                 new object[] { "PrintHeader" });
            }
            catch (Exception)
            {
            }
        }
        public async Task ExportToExcel()
        {
            // The server builds the workbook for the same member and branch as the table and
            // returns it as base64.
            var base64 = await SavingListManager.ExportToExcelAsync(MemberId, BranchId);
            await _jsRuntime.InvokeVoidAsync("Download", new
            {
                ByteArray = base64,
                FileName = $"{"SavingAccountList".ToLower()}_{DateTime.Now.ToString("ddMMyyyyHHmmss")}.xlsx",
                MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
            });
            _snackBar.Add("Saving Accounts Exported", Severity.Success);
        }
        public async Task ViewSavingStatement(string AccountNo)
        {
            var parameter = new DialogParameters();
            // Takes the account type from the first loaded row with this account number, or null
            // if none matches.
            parameter.Add("AccountType", _SavingList.Where(x => x.AccountNo == AccountNo).Select(x => x.AccType).FirstOrDefault());
            parameter.Add("AccountNo", AccountNo);
            parameter.Add("MemberId", MemberId);
            var options = new DialogOptions() { CloseButton = false, MaxWidth = MaxWidth.ExtraExtraLarge, FullWidth = false, BackdropClick = false, Position = DialogPosition.Center };
            // Awaiting Result makes this method finish only after the dialog is closed.
            await _dialogService.Show<SavingStatement>(_localizer[""], parameter, options).Result;
        }
        #region method
        private async Task GetMemberbyBranch(string BranchId)
        {
            // BranchId must be an integer string, otherwise int.Parse throws before the request.
            var response = await clientInfoManager.GetMemberBranchId(int.Parse(BranchId));
            if (response.Succeeded)
            {
                // The list changes only on success, so a failed call keeps the old members.
                _memberListByBranch = response.Data.ToList();
            }
        }
        private async Task<IEnumerable<string>> SearchMembers(string value, CancellationToken token)
        {
            // Yields briefly so the autocomplete search runs asynchronously.
            await Task.Delay(5);
            // Empty input lists every member id of the branch.
            if (string.IsNullOrEmpty(value))
                return _memberListByBranch.Select(x => x.MemberId);
            // Matches the typed text anywhere in the member name, ignoring case, but returns
            // member ids.
            return _memberListByBranch.Where(x => x.MemberName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).Select(x => x.MemberId);
        }
        private string getNepaliFormat(decimal value)
        {
            // A fresh NumberFormatInfo is built per call, so changing its group sizes affects only
            // this call.
            var nepaliFormat = new CultureInfo("ne-NP", false).NumberFormat;
            nepaliFormat.CurrencyGroupSizes = new[] { 3, 2 };
            // Sizes {3, 2} group the last three digits, then pairs, so 1234567.5 formats as
            // 12,34,567.50 with the culture's group separator.
            nepaliFormat.NumberGroupSizes = new[] { 3, 2 };
            return value.ToString("#,##,##0.00", nepaliFormat);
        }
        #endregion
    }
}
