/*
 * Shows one loan payment request in a MudBlazor dialog, with its current installments and either
 * its payment and banking details or the savings accounts it draws on, and lets a permitted user
 * approve or reject it. Initialization reads branch and date claims and checks them against the
 * day-close log. It then loads every list one after another, and Priority spreads the paid amount
 * across the installment rows. The markup is built by hand from RenderTreeBuilder helpers, each
 * opening its own region. Approve and Reject each ask for confirmation, call a manager, and close
 * the dialog with Ok(true) on success.
 */
using AutoMapper;
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Shared.Constants.Application;
using Microsoft.AspNetCore.Components.Authorization;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Shared.Constants.Permission;
using SelviNex.Client.Shared.Components;
using SelviNex.Client.Shared.Dialogs;
using SelviNex.Shared.Settings;
using Microsoft.Extensions.Localization;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using System.Security.Claims;
using System.Net.Http;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using Blazored.SessionStorage;
using System.Linq;
using System.Threading.Tasks;
using SelviNex.Application;
using System;
using SelviNex.Application.Responses.Installments;
using System.Collections.Generic;
using SelviNex.Client.Infrastructure.Managers.ValidateDayClose;
using Microsoft.AspNetCore.SignalR.Client;
using SelviNex.Client.Pages.LoanPaymentRequest;
using SelviNex.Application.Responses.Priority;
using SelviNex.Client.Infrastructure.Managers.Installments;
using SelviNex.Application.Responses.LoanPaymentRequest;
using SelviNex.Client.Infrastructure.Managers.LoanPaymentRequest;
using SelviNex.Application.Responses.MorePaymentDetailsResponseModel;
using SelviNex.Application.Responses.SavingList;
using SelviNex.Client.Infrastructure.Managers.SavingList;
using SelviNex.Client.Infrastructure.Managers.LoanPaymentApprove;
using SelviNex.Application.Enums;
using SelviNex.Shared.Wrapper;
using SelviNex.Application.Responses.BankDetails;
using Microsoft.Extensions.Logging;
using SelviNex.Application.Requests.LoanRequestModel;
using SelviNex.Application.Requests.LoanPaymentApproveModel;

namespace SelviNex.Client.Pages.LoanPaymentApprove
{
    /// <summary>
    /// The [Authorize] attribute keeps out anonymous users; finer checks come from the policy flags
    /// and the UserTypeId claim. Most fields below are filled once during initialization and then
    /// only read by the render helpers, so changing the load order changes what they show.
    /// </summary>
    [Authorize]
    public class LoanPaymentApprove : ComponentBase
    {
        /// <summary>
        /// Raw CSS emitted once before the tables. The Header and Row classes it defines are the
        /// ones AddHeaderCell and AddRowCell put on every cell, so renaming either side alone drops
        /// the borders and header colours.
        /// </summary>
        private const string TableStyles = "<style>.Header { border: 0.5px solid #b1afaf !important; background-color: #2B6777 !important; color: white !important; } #PrintHeader { display: none; } .Row { border: 0.5px solid #b1afaf !important; border-collapse: collapse !important; } th, td { padding: 0.5rem; }</style>";

        /// <summary>
        /// SVG path markup handed as a string to MudButton's StartIcon in AddReceiptCell.
        /// </summary>
        private const string ReceiptIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M21 19V5c0-1.1-.9-2-2-2H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2zM8.5 13.5l2.5 3.01L14.5 12l4.5 6H5l3.5-4.5z\"/>";

        /// <summary>
        /// Supplied by the MudBlazor dialog host; ApproveRequest and RejectLoanRequest close it
        /// with Ok(true) so the opener can tell a completed action from a plain close.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }

        [Inject]
        private IInstallmentManager installmentManager { get; set; }

        [Parameter]
        public LoanRequestModel loanRequestModel { get; set; } = new LoanRequestModel();

        [Inject]
        private ILoanPaymentRequestManager loanPaymentRequestManager { get; set; }

        [Inject]
        private ISavingListManager savingListManager { get; set; }

        [Inject]
        private ILoanPaymentApproveManager loanPaymentApproveManager { get; set; }

        /// <summary>
        /// The request id as text. It is parsed into LoanReqId for local matching and passed
        /// unparsed to the approve-manager lookups; the int.Parse calls need it to hold an integer.
        /// </summary>
        [Parameter]
        public string Id { get; set; }

        private List<SavingListResponse> _SavingList { get; set; } = new List<SavingListResponse>();
        private LoanPaymentResponseModel _LoanPayment { get; set; } = new LoanPaymentResponseModel();

        private UploadReceipt uploadReceipt { get; set; } = new UploadReceipt();
        private List<BankDetailsResponse> _BankDetailsList { get; set; } = new List<BankDetailsResponse>();

        [Inject]
        private IValidateDayCloseLogsManager validateDayClose { get; set; }
        private List<PriorityResponseModel> _priorityList { get; set; } = new List<PriorityResponseModel>();
        private List<PaymentDetailsResponse> _paymentList { get; set; } = new List<PaymentDetailsResponse>();
        private List<PaymentFromSavingResponseModel> _amountfromsavinglist { get; set; } = new List<PaymentFromSavingResponseModel>();
        private List<LoanBankingResponse> _loanBanking { get; set; } = new List<LoanBankingResponse>();
        private List<CurrentInstallmentList> _AddLoanList { get; set; } = new List<CurrentInstallmentList>();
        /// <summary>
        /// Stays empty unless LoadMorePayDetails runs; Priority checks its count to choose between
        /// spreading the paid amount and copying every head in full.
        /// </summary>
        private List<MorePaymentDetailsResponseModel> _MorePayList { get; set; } = new List<MorePaymentDetailsResponseModel>();
        /// <summary>
        /// Holds the installment rows; Priority writes the allocation fields onto these same
        /// objects, and the installment table renders from them.
        /// </summary>
        CurrentInstallmentResponse _CurrentInstallmentList { get; set; } = new CurrentInstallmentResponse();
        /// <summary>
        /// No initializer: it stays null until LoanRequestList runs, and is set back to null when
        /// that call fails.
        /// </summary>
        private List<LoanPaymentResponseModel> _LoanPaymentList { get; set; }
        private LoanPaymentRequestModel _LoanPaymentRequest { get; set; } = new LoanPaymentRequestModel();
        private LoanRequestModel _LoanRequest { get; set; } = new LoanRequestModel();
        private LoanPaymentApproveRequestModel loanPaymentApproveRequest { get; set; } = new LoanPaymentApproveRequestModel();
        /// <summary>
        /// Cascaded from a parent, then replaced in OnInitializedAsync by the result of
        /// TryInitialize; that connection is also passed to the day-close sign-out dialog.
        /// </summary>
        [CascadingParameter]
        private HubConnection HubConnection { get; set; }

        [Inject]
        private IStringLocalizer<LoanPaymentApprove> _localizer { get; set; }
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

        private AutoMapper.IMapper _mapper;

        /// <summary>
        /// Each flag records whether the current user passes the named authorization policy; the
        /// policy names are matched by exact string.
        /// </summary>
        private bool _canCreateloanRequest;
        private bool _canEditloanRequest;
        private bool _canDeleteloanRequest;
        private bool _canExportloanRequest;
        private bool _canSearchloanRequest;
        /// <summary>
        /// OPDate and BranchId come from claims; they are compared with the day-close log on load
        /// and again before approval, and BranchId with MemberId keys the savings lookup.
        /// </summary>
        private string OPDate { get; set; }
        private string BranchId;
        private string MemberId;
        private int LoanReqId;
        /// <summary>
        /// Running totals over the current installment rows, reset and recomputed by
        /// LoadCurrentInstallment and shown in the installment footer.
        /// </summary>
        private decimal TotalOverDuePrincipal;
        private decimal TotalPrinciple;
        private decimal TotalFine;
        private decimal TotalRebate;
        private decimal PayableInterest;
        private decimal PayFromSaving;
        private decimal TotalInterest;
        private string UserTypeId;
        private string ImagePath;
        /// <summary>
        /// Set to the APPROVED or REJECTED enum value before the matching action; only the reject
        /// call sends it to the server.
        /// </summary>
        private int status;
        private string LoanPaymentStatus;
        /// <summary>
        /// The amount pool that Priority spends across installments; after Priority it holds
        /// whatever was left undistributed.
        /// </summary>
        private decimal TotalAmount;
        /// <summary>
        /// Sum of the payment detail amounts from LoadPaymentList, shown in both the payment and
        /// banking footers.
        /// </summary>
        private decimal TotalBalance;
        private string CurrentUserId { get; set; }
        /// <summary>
        /// False until every load in OnInitializedAsync finishes, and again while an approval call
        /// is in flight; BuildDialogContent shows only the title and a spinner while it is false.
        /// </summary>
        private bool _loaded;
        private ClaimsPrincipal _currentUser;
        HubConnection hubConnection;
        /// <summary>
        /// Verifies the operating date against the day-close log before anything else, then loads
        /// data. On a mismatch it shows the sign-out dialog and returns with _loaded still false,
        /// so the page stays on the spinner.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _currentUser = await _authenticationManager.CurrentUser();
            CurrentUserId = _currentUser.GetUserId();

            BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
            OPDate = _currentUser.Claims.Where(c => c.Type == "OPDate").Select(c => c.Value).SingleOrDefault();


            var dayCloseResult = await validateDayClose.GetDayCloseLogs(BranchId);
            // If the log returns a different day than the claim holds, the user is sent to log in
            // again. DateTime.Parse uses the current culture, so the claim text must be in a
            // format that culture reads.
            if (dayCloseResult.Data != DateTime.Parse(OPDate))
            {
                ValidateDayCloseSignOut();
                return;
            }

            // The user is fetched again before the policy checks; the flags come from this second
            // principal.
            _currentUser = await _authenticationManager.CurrentUser();
            _canCreateloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Create")).Succeeded;
            _canEditloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Edit")).Succeeded;
            _canDeleteloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Delete")).Succeeded;
            _canExportloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Export")).Succeeded;
            _canSearchloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Search")).Succeeded;
            // Without an Id the local id stays 0, and LoanRequestList then matches only a row
            // whose Id is 0.
            LoanReqId = 0;
            if (Id != null)
            {
                LoanReqId = int.Parse(Id);
            }

            UserTypeId = _currentUser.Claims.Where(c => c.Type == "UserTypeId").Select(c => c.Value).SingleOrDefault();
            MemberId = _currentUser.Claims.Where(c => c.Type == "ClientId").Select(c => c.Value).SingleOrDefault();


            // The connection is started only when disconnected, since SignalR's StartAsync throws
            // on a connection that is already connecting or connected.
            HubConnection = HubConnection.TryInitialize(_navigationManager);

            if (HubConnection.State == HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }
            // These loads run in sequence on purpose: Priority reads the loan request, the
            // installments and the priority list filled by the earlier calls.
            await LoanRequestList();
            await LoadPaymentList();
            await LoadSavingList();
            await LoadCurrentInstallment();
            await GetAmountFromSaving();
            await GetLoanBanking();
            await GetPriorityList();
            await Priority();
            _loaded = true;
        }



        /// <summary>
        /// Opens ValidateDayClose with no backdrop click and no close button, so the user can only
        /// leave through its OK button. It is handed the current user id and the hub connection.
        /// </summary>
        private void ValidateDayCloseSignOut()
        {
            var parameters = new DialogParameters();
            parameters.Add(nameof(ValidateDayClose.ContentText), "CBS and eBanking are not in Same Date.Please Login Again...");
            parameters.Add(nameof(ValidateDayClose.ButtonText), "OK");
            parameters.Add(nameof(ValidateDayClose.Color), Color.Error);
            parameters.Add(nameof(ValidateDayClose.CurrentUserId), CurrentUserId);
            parameters.Add(nameof(ValidateDayClose.HubConnection), HubConnection);
            var options = new DialogOptions { BackdropClick = false, CloseButton = false, MaxWidth = MaxWidth.Small, FullWidth = false };

            _dialogService.Show<ValidateDayClose>("OK", parameters, options);
        }

        /// <summary>
        /// Loads the head-to-priority table used by Priority; on failure it resets to an empty
        /// list, which leaves every installment row with the priority it was loaded with.
        /// </summary>
        public async Task GetPriorityList()
        {
            var response = await loanPaymentApproveManager.GetPriority();
            if (response.Succeeded)
            {
                _priorityList = response.Data.ToList();
            }
            else
            {
                _priorityList = new List<PriorityResponseModel>();
            }
        }

        /// <summary>
        /// Loads savings accounts for the member and branch from the claims; on failure the list
        /// becomes null rather than empty.
        /// </summary>
        public async Task LoadSavingList()
        {
            var response = await savingListManager.GetById(MemberId, BranchId);
            if (response.Succeeded)
            {
                _SavingList = response.Data.ToList();
            }
            else
            {
                _SavingList = null;
            }
        }

        /// <summary>
        /// Loads the payment rows for this request and totals their amounts into TotalBalance. On
        /// failure the list is null and TotalBalance keeps its previous value, 0 on first load.
        /// </summary>
        public async Task LoadPaymentList()
        {
            var response = await loanPaymentApproveManager.GetPaymentDetails(Id);
            if (response.Succeeded)
            {
                _paymentList = response.Data.ToList();
                TotalBalance = _paymentList.Sum(x => x.Amount);
            }
            else
            {
                _paymentList = null;
            }
        }

        /// <summary>
        /// On success with null data the previous list is kept, initially empty; on failure it is
        /// reset to empty. The saving table footer sums these amounts.
        /// </summary>
        public async Task GetAmountFromSaving()
        {
            var response = await loanPaymentApproveManager.GetAmountFromSaving(Id);
            if (response.Succeeded)
            {
                if (response.Data != null)
                {
                    _amountfromsavinglist = response.Data.ToList();
                }
            }
            else
            {
                _amountfromsavinglist = new List<PaymentFromSavingResponseModel>();
            }
        }

        /// <summary>
        /// On failure the banking list becomes null; a successful call with null data keeps the
        /// previous list.
        /// </summary>
        public async Task GetLoanBanking()
        {
            var response = await loanPaymentApproveManager.GetLoanBanking(Id);
            if (response.Succeeded)
            {
                if (response.Data != null)
                {
                    _loanBanking = response.Data.ToList();
                }
            }
            else
            {
                _loanBanking = null;
            }
        }
        /// <summary>
        /// Fetches payment requests with a fixed filter covering 1 January 2000 to now, then
        /// narrows them on the client to the row whose Id equals LoanReqId. That row becomes
        /// _LoanPayment, which Priority and the render methods read for amount, saving amount,
        /// status and image.
        /// </summary>
        public async Task LoanRequestList()
        {
            ImagePath = null;
            _LoanPaymentRequest = new LoanPaymentRequestModel()
            {
                BranchId = -1,
                MemberId = "-1",
                StatusId = -1,
                FromDate = new DateTime(2000, 1, 1),
                ToDate = DateTime.Now
            };

            var response = await loanPaymentRequestManager.GetAllLoanPaymentRequest(_LoanPaymentRequest);

            if (response.Succeeded)
            {
                _LoanPaymentList = response.Data.ToList();
                // After this filter the loan payment details table shows only the matched row.
                _LoanPaymentList = _LoanPaymentList.Where(x => x.Id == LoanReqId).ToList();
                _LoanPayment = _LoanPaymentList.FirstOrDefault();
                LoanPaymentStatus = _LoanPayment.Status;
                // IsChecked mirrors whether any amount is taken from savings: 0 gives false, any
                // other value true.
                if (_LoanPayment.SavingAmount != 0)
                {
                    _LoanPayment.IsChecked = true;
                }
                else
                {
                    _LoanPayment.IsChecked = false;
                }
                // ImagePath comes from the first matched row, the same row as _LoanPayment.
                ImagePath = _LoanPaymentList.Select(x => x.ImagePath).FirstOrDefault();
            }
            else
            {
                _LoanPaymentList = null;
                _LoanPayment = new LoanPaymentResponseModel();
            }
        }

        /// <summary>
        /// Zeroes every total first so a repeated call starts fresh, then sums each column across
        /// the installment rows.
        /// </summary>
        public async Task LoadCurrentInstallment()
        {
            TotalRebate = 0;
            TotalFine = 0;
            TotalPrinciple = 0;
            TotalOverDuePrincipal = 0;
            TotalInterest = 0;
            PayableInterest = 0;
            var response = await loanPaymentApproveManager.GetSelectedCurrentInstallment(Id);
            if (response.Succeeded)
            {
                _CurrentInstallmentList.CurrentInstallmentList = response.Data.ToList();
                _CurrentInstallmentList.CurrentInstallmentList.ForEach(x =>
                {
                    TotalInterest += x.Interest;
                    TotalFine += x.Fine;
                    TotalOverDuePrincipal += x.OverduePrincipal;
                    TotalPrinciple += x.Principal;
                    TotalRebate += x.Rebate;

                });

                // Example: principal 500, interest 300, overdue principal 100, fine 50 and rebate
                // 20 give 500 + 300 + 100 + 50 - 20 = 930.
                PayableInterest = TotalPrinciple + TotalInterest + TotalOverDuePrincipal + TotalFine - TotalRebate;
            }
            else
            {
                _CurrentInstallmentList.CurrentInstallmentList = new List<CurrentInstallmentList>();
            }
        }

        /// <summary>
        /// Loads the extra payment rows, marks each row with a nonzero amount as checked and keeps
        /// only checked rows; rows already flagged in the response stay too. On failure the list
        /// keeps its earlier contents.
        /// </summary>
        public async Task LoadMorePayDetails()
        {
            var response = await loanPaymentRequestManager.GetMorePayDetails(LoanReqId);
            if (response.Succeeded)
            {
                _MorePayList = response.Data.ToList();
                _MorePayList.ToList().ForEach(x =>
                {
                    if (x.Amount != 0)
                    {
                        x.IsChecked = true;
                    }
                });
                _MorePayList = _MorePayList.Where(x => x.IsChecked).ToList();
            }
        }

        /// <summary>
        /// Shows the receipt image in a closable medium dialog and waits until it closes; the path
        /// is handed through as the ImagePath parameter.
        /// </summary>
        public async Task ViewImage(string ImagePath)
        {
            var parameters = new DialogParameters();
            parameters.Add("ImagePath", ImagePath);
            var options = new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.Medium, FullWidth = true, BackdropClick = false };
            var dialog = _dialogService.Show<ViewImage>(_localizer["Image"], parameters, options);
            await dialog.Result;
        }

        /// <summary>
        /// Repeats the day-close check from initialization, so approval is blocked when the log
        /// date no longer matches the OPDate claim.
        /// </summary>
        public async Task ApproveRequest()
        {
            var dayCloseResult = await validateDayClose.GetDayCloseLogs(BranchId);
            if (dayCloseResult.Data != DateTime.Parse(OPDate))
            {
                ValidateDayCloseSignOut();
                return;
            }

            var dialog = _dialogService.Show<SaveConfirmation>(_localizer["Save"], new DialogParameters { { nameof(SaveConfirmation.ContentText), string.Format(_localizer["Do You Want to Approve?"]) } }, new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.Small, FullWidth = true, BackdropClick = false });
            var dialogResult = await dialog.Result;
            // A cancelled or dismissed confirmation does nothing. Otherwise _loaded is cleared
            // around the call so the content is replaced by the spinner while the server works.
            if (!dialogResult.Canceled)
            {
                _loaded = false;
                status = (int)Status.APPROVED;
                var result = await loanPaymentApproveManager.ApproveAsync(Id);
                _loaded = true;

                if (result.Succeeded)
                {
                    // A successful result is read message by message: each "OK" message shows
                    // success and closes the dialog with Ok(true), and any other message appears
                    // as an error. A result with no messages changes nothing on screen.
                    foreach (var message in result.Messages)
                    {
                        if (message == "OK")
                        {
                            _snackBar.Add("Successfully Approved", Severity.Success);
                            MudDialog.Close(DialogResult.Ok(true));
                        }
                        else
                        {
                            _snackBar.Add(message, Severity.Error);
                        }
                    }
                }
                else
                {
                    foreach (var message in result.Messages)
                    {
                        _snackBar.Add(message, Severity.Error);
                    }


                }
            }


        }

        /// <summary>
        /// Sets status to REJECTED, asks for confirmation and sends the parsed id with that status.
        /// Success closes the dialog with Ok(true); a failure shows one generic error rather than
        /// the server messages.
        /// </summary>
        private async Task RejectLoanRequest()
        {
            status = (int)Status.REJECTED;
            var Reject = _localizer["Do You Want to Reject?"];
            var dialog = _dialogService.Show<SaveConfirmation>(_localizer["Save"], new DialogParameters { { nameof(SaveConfirmation.ContentText), string.Format(Reject) } }, new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.Small, FullWidth = true, BackdropClick = false });
            var dialogResult = await dialog.Result;
            if (!dialogResult.Canceled)
            {
                var result = await loanPaymentRequestManager.RejectLoanPaymentRequest(int.Parse(Id),status);
                if (result.Succeeded)
                {
                    _snackBar.Add("Loan Payment Rejected Successfully", Severity.Success);
                    MudDialog.Close(DialogResult.Ok(true));
                }
                else
                {
                    _snackBar.Add("Error Occured!", Severity.Error);
                }
            }
        }


        /// <summary>
        /// Copies each matched head's priority onto its installment row, then spreads the paid
        /// amount over the rows in that order. This must run after the loan request, current
        /// installments and priority list are loaded, because it reads all three.
        /// </summary>
        private async Task Priority()
        {
            // Each installment row takes the priority of every priority row with the same head, so
            // with duplicate heads the last match wins; unmatched rows keep their loaded priority.
            foreach (var creditrow in _CurrentInstallmentList.CurrentInstallmentList)
            {
                foreach (var priorityrow in _priorityList)
                {
                    if (creditrow.Acc_Head == priorityrow.ACC_Head)
                    {
                        creditrow.priority = priorityrow.priority;
                    }
                }
            }

            // With no extra payment rows the paid amount is spread by priority; otherwise each row
            // is marked as paid in full.
            if (_MorePayList.Count == 0)
            {

                // The pool starts at the requested payment. When the request takes an amount from
                // savings, that amount is added to it.
                TotalAmount = _LoanPayment.Amount;
                if (_LoanPayment.SavingAmount != 0)
                {
                    TotalAmount += _LoanPayment.SavingAmount;
                }

                // OrderBy is stable, so rows with equal priority keep their loaded order.
                var Installmentitems = _CurrentInstallmentList.CurrentInstallmentList.ToList().OrderBy(x => x.priority);

                foreach (var item in Installmentitems)
                {
                    // The break at the end makes this loop run at most once per row, acting as a
                    // guard: rows reached after the pool hits zero keep their allocation fields as
                    // they were.
                    while (TotalAmount > 0)
                    {
                        // Within a row, components are paid in a fixed order: fine, then interest
                        // net of rebate, then overdue principal, then principal. A component
                        // larger than the pool takes the whole remainder and the pool drops to
                        // zero, so later positive components of that row receive 0.
                        if (item.Fine <= TotalAmount)
                        {
                            TotalAmount -= item.Fine;
                            item.CFine = item.Fine;

                        }
                        else
                        {
                            item.CFine = TotalAmount;
                            TotalAmount = 0;

                        }
                        // When the net interest fits, the row records full interest and full
                        // rebate; when it does not, the remainder is recorded as interest and the
                        // rebate field is left as it was.
                        if ((item.Interest - item.Rebate) <= TotalAmount)
                        {
                            TotalAmount -= item.Interest - item.Rebate;
                            item.CInterest = item.Interest;
                            item.CRebate = item.Rebate;
                        }
                        else
                        {
                            item.CInterest = TotalAmount;
                            TotalAmount = 0;
                        }
                        if (item.OverduePrincipal <= TotalAmount)
                        {
                            TotalAmount -= item.OverduePrincipal;
                            item.COverduePrincipal = item.OverduePrincipal;
                        }
                        else
                        {
                            item.COverduePrincipal = TotalAmount;
                            TotalAmount = 0;
                        }
                        // Example: pool 1,200 (1,000 paid plus 200 from savings). A first row with
                        // fine 50, interest 300, rebate 20, overdue 100 and principal 500 takes
                        // 50, 280, 100 and 500, leaving 270. A second row with fine 30, interest
                        // 200 and overdue 60 takes 30, 200 and then 40 of its overdue principal,
                        // and a positive principal gets 0.
                        if (item.Principal <= TotalAmount)
                        {
                            TotalAmount -= item.Principal;
                            item.CPrincipal = item.Principal;
                        }
                        else
                        {
                            item.CPrincipal = TotalAmount;
                            TotalAmount = 0;
                        }
                        break;
                    }
                }

            }

            else
            {
                // Each row's fine, interest, overdue principal and principal are copied whole into
                // its allocation fields, with no pool involved.
                foreach (var item in _CurrentInstallmentList.CurrentInstallmentList)
                {
                    item.CFine = item.Fine;
                    item.CInterest = item.Interest;
                    item.COverduePrincipal = item.OverduePrincipal;
                    item.CPrincipal = item.Principal;
                }
            }

        }

        /// <summary>
        /// Sequence numbers are fixed per call site so Blazor's diff can match frames between
        /// renders; the body goes into the MudDialog's DialogContent slot.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)BuildDialogContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Always emits the title; while _loaded is false it adds only a spinner and stops.
        /// Otherwise it lays out the request table across the full width, installments on the left
        /// half, the right-hand panel, then the action buttons.
        /// </summary>
        private void BuildDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "margin-top:3%");
            builder.OpenComponent<HeroTitle>(2);
            builder.AddAttribute(3, "Title", (string)_localizer["Loan Payment Approve."]);
            builder.CloseComponent();
            builder.CloseElement();
            if (!_loaded)
            {
                AddProgress(builder, 4);
                return;
            }
            builder.AddMarkupContent(5, TableStyles);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "style", "width:102%; float:left;margin-bottom:1%");
            AddLegend(builder, 8, "margin-left: 42%;margin-top:3%;margin-bottom:1%", _localizer["Loan Payment Details"]);
            AddTable(builder, 9, "width:100%;margin-bottom:6px;", null, _LoanPaymentList, BuildLoanPaymentHeader, BuildLoanPaymentRow, null);
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "width:49%; float:left");
            AddLegend(builder, 12, "margin-left: 36%;", "Current Installments");
            AddTable(builder, 13, "margin-top:1%;width:100%;margin-bottom:6px;", "300px", _CurrentInstallmentList.CurrentInstallmentList, BuildInstallmentHeader, BuildInstallmentRow, BuildInstallmentFooter);
            builder.CloseElement();

            // SavingAmount chooses the right-hand panel: 0 shows the payment and banking tables,
            // any other value shows the savings accounts. Each branch uses its own sequence
            // numbers, so the diff treats the two layouts as different content.
            if (_LoanPayment.SavingAmount == 0)
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "style", "width:50%; float:right");
                AddLegend(builder, 16, "margin-left: 40%", _localizer["Payment Details"]);
                AddTable(builder, 17, "margin-top:1%;width: 100%;margin-bottom:6px;", null, _paymentList, BuildPaymentHeader, BuildPaymentRow, BuildPaymentFooter);
                AddLegend(builder, 18, "margin-left: 40%", _localizer["Banking Details"]);
                AddTable(builder, 19, "margin-top:1%;width: 100%;margin-bottom:6px;", null, _loanBanking, BuildBankingHeader, BuildBankingRow, BuildBankingFooter);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "style", "width:50%; float:right");
                AddLegend(builder, 22, "margin-left: 40%", _localizer["Saving Amount"]);
                AddTable(builder, 23, "margin-top:1%;width: 100%;margin-bottom:6px;", null, _amountfromsavinglist, BuildSavingHeader, BuildSavingRow, BuildSavingFooter);
                builder.CloseElement();
            }

            builder.OpenComponent<MudGrid>(24);
            builder.AddAttribute(25, "ChildContent", (RenderFragment)BuildActions);
            builder.CloseComponent();
        }

        /// <summary>
        /// Purpose and Receipt columns appear only when the request has an image path, and
        /// BuildLoanPaymentRow uses the same test so header and row column counts stay equal. Those
        /// two cells pass a null style key, so no small-font style is added.
        /// </summary>
        private void BuildLoanPaymentHeader(RenderTreeBuilder builder)
        {
            AddHeaderCell(builder, 0, _localizer["Mem_Id"]);
            AddHeaderCell(builder, 1, _localizer["Name"]);
            AddHeaderCell(builder, 2, _localizer["Requested Amount"]);
            AddHeaderCell(builder, 3, _localizer["Date"]);
            AddHeaderCell(builder, 4, _localizer["Branch"]);
            AddHeaderCell(builder, 5, _localizer["Bank"]);
            if (_LoanPayment.ImagePath != null)
            {
                AddHeaderCell(builder, 6, _localizer["Purpose"], "class", null);
                AddHeaderCell(builder, 7, _localizer["Receipt"], "class", null);
            }
        }

        /// <summary>
        /// The requested amount is read from _LoanPayment rather than the row; they agree because
        /// the list is filtered to that single request. DepositDate goes through
        /// ConvertNE.ConvertEToNWithDash before display.
        /// </summary>
        private RenderFragment BuildLoanPaymentRow(LoanPaymentResponseModel context) => builder =>
        {
            AddRowCell(builder, 0, "ACC_Head", context.MemberId);
            AddRowCell(builder, 1, "ACC_Head", context.MemberName);
            AddRowCell(builder, 2, "OverDue Principal", Math.Round(_LoanPayment.RequestedAmount, 2));
            AddRowCell(builder, 3, "Last Payment Date", ConvertNE.ConvertEToNWithDash(context.DepositDate));
            AddRowCell(builder, 4, "Branch Name", context.BranchName);
            AddRowCell(builder, 5, "Bank", context.BankName);
            if (_LoanPayment.ImagePath != null)
            {
                AddRowCell(builder, 6, "Bank", context.DepositPurpose);
                AddReceiptCell(builder, 7, context.ImagePath);
            }
        };

        private void BuildInstallmentHeader(RenderTreeBuilder builder)
        {
            AddHeaderCell(builder, 0, _localizer["Loan Number"]);
            AddHeaderCell(builder, 1, _localizer["Principal"]);
            AddHeaderCell(builder, 2, _localizer["OD_Principal"]);
            AddHeaderCell(builder, 3, _localizer["Interest"]);
            AddHeaderCell(builder, 4, _localizer["Fine"]);
            AddHeaderCell(builder, 5, _localizer["Rebate"]);
        }

        /// <summary>
        /// Values use Math.Round's default round-half-to-even rule, so 2.345 shows as 2.34 while
        /// 2.355 shows as 2.36.
        /// </summary>
        private RenderFragment BuildInstallmentRow(CurrentInstallmentList context) => builder =>
        {
            AddRowCell(builder, 0, "ACC_Head", context.LoanNo);
            AddRowCell(builder, 1, "Principal", Math.Round(context.Principal, 2));
            AddRowCell(builder, 2, "OverDue Principal", Math.Round(context.OverduePrincipal, 2));
            AddRowCell(builder, 3, "Interest", Math.Round(context.Interest, 2));
            AddRowCell(builder, 4, "Fine", Math.Round(context.Fine, 2));
            AddRowCell(builder, 5, "Rebate", Math.Round(context.Rebate, 2));
        };

        /// <summary>
        /// Footer totals come from the fields summed in LoadCurrentInstallment, which must have run
        /// before this render.
        /// </summary>
        private void BuildInstallmentFooter(RenderTreeBuilder builder)
        {
            AddTotalLabelCell(builder, 0);
            AddTotalAmountCell(builder, 1, TotalPrinciple);
            AddTotalAmountCell(builder, 2, TotalOverDuePrincipal);
            AddTotalAmountCell(builder, 3, TotalInterest);
            AddTotalAmountCell(builder, 4, TotalFine);
            AddTotalAmountCell(builder, 5, TotalRebate);
        }

        private void BuildPaymentHeader(RenderTreeBuilder builder)
        {
            AddHeaderCell(builder, 0, "Method", "Class", "Style");
            AddHeaderCell(builder, 1, "Amount", "Class", "Style");
            AddHeaderCell(builder, 2, "Voucher/Cheque", "Class", "Style");
            AddHeaderCell(builder, 3, "Bank ", "Class", "Style");
        }

        private RenderFragment BuildPaymentRow(PaymentDetailsResponse context) => builder =>
        {
            AddRowCell(builder, 0, "Payment Type", context.PaymentType);
            AddRowCell(builder, 1, "Amount", Math.Round(context.Amount, 2));
            AddRowCell(builder, 2, "Voucher/Cheque Number", context.ChequeNoOrVoucherNo);
            AddRowCell(builder, 3, "Bank", context.BankName);
        };

        /// <summary>
        /// The two empty cells keep the footer aligned with the four header columns.
        /// </summary>
        private void BuildPaymentFooter(RenderTreeBuilder builder)
        {
            AddTotalLabelCell(builder, 0);
            AddTotalAmountCell(builder, 1, TotalBalance);
            AddEmptyCell(builder, 2);
            AddEmptyCell(builder, 3);
        }

        private void BuildBankingHeader(RenderTreeBuilder builder)
        {
            AddHeaderCell(builder, 0, "Bank ");
            AddHeaderCell(builder, 1, "Amount");
            AddHeaderCell(builder, 2, _localizer["Receipt"], "class");
        }

        private RenderFragment BuildBankingRow(LoanBankingResponse context) => builder =>
        {
            AddRowCell(builder, 0, "Bank", context.BankName);
            AddRowCell(builder, 1, "Amount", Math.Round(context.Amount, 2));
            AddReceiptCell(builder, 2, context.ImagePath);
        };

        /// <summary>
        /// The total shown is TotalBalance from LoadPaymentList; no separate sum is taken over the
        /// banking rows.
        /// </summary>
        private void BuildBankingFooter(RenderTreeBuilder builder)
        {
            AddTotalLabelCell(builder, 0);
            AddTotalAmountCell(builder, 1, TotalBalance);
        }

        private void BuildSavingHeader(RenderTreeBuilder builder)
        {
            AddHeaderCell(builder, 0, "Account Number", "Class", "Style");
            AddHeaderCell(builder, 1, "Amount", "Class", "Style");
        }

        private RenderFragment BuildSavingRow(PaymentFromSavingResponseModel context) => builder =>
        {
            AddRowCell(builder, 0, "Payment Type", context.AccountNumber);
            AddRowCell(builder, 1, "Amount", Math.Round(context.Amount, 2));
        };

        /// <summary>
        /// Unlike the other footers, this total is summed from the saving list itself on each
        /// render.
        /// </summary>
        private void BuildSavingFooter(RenderTreeBuilder builder)
        {
            AddTotalLabelCell(builder, 0);
            AddTotalAmountCell(builder, 1, _amountfromsavinglist.Sum(x => x.Amount));
        }

        /// <summary>
        /// An empty five-column item offsets the buttons. Approve and Reject appear only while the
        /// status is exactly "Pending" and the UserTypeId claim parses to 1; the claim must be
        /// present and numeric for the parse.
        /// </summary>
        private void BuildActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 5);
            builder.CloseComponent();
            if (LoanPaymentStatus == "Pending" && int.Parse(UserTypeId) == 1)
            {
                AddActionItem(builder, 2, 1, null, Color.Primary, ApproveRequest, "Approve");
                if (!_loaded)
                {
                    AddProgress(builder, 3);
                }
                AddActionItem(builder, 4, 2, "margin-left:2%", Color.Error, RejectLoanRequest, "Reject");
            }
        }

        /// <summary>
        /// Wraps one MudTable in its own region so every call can reuse inner sequence numbers 0 to
        /// 10. Height and FooterContent are set only when supplied; with no height the table's
        /// default applies.
        /// </summary>
        private static void AddTable<TItem>(RenderTreeBuilder builder, int sequence, string style, string height, IEnumerable<TItem> items, RenderFragment header, RenderFragment<TItem> row, RenderFragment footer)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTable<TItem>>(0);
            builder.AddAttribute(1, "Style", style);
            if (height != null)
            {
                builder.AddAttribute(2, "Height", height);
            }
            builder.AddAttribute(3, "Hover", true);
            builder.AddAttribute(4, "Dense", true);
            builder.AddAttribute(5, "Bordered", true);
            builder.AddAttribute(6, "Striped", true);
            builder.AddAttribute(7, "Items", items);
            builder.AddAttribute(8, "HeaderContent", header);
            builder.AddAttribute(9, "RowTemplate", row);
            if (footer != null)
            {
                builder.AddAttribute(10, "FooterContent", footer);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits a bold legend element inside a region; the text is added with AddContent, so any
        /// markup in it is encoded, not rendered.
        /// </summary>
        private static void AddLegend(RenderTreeBuilder builder, int sequence, string style, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "Legend");
            builder.AddAttribute(1, "style", style);
            builder.OpenElement(2, "b");
            builder.AddContent(3, text);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The class and style attribute names are chosen by the caller; a null styleKey skips the
        /// small-font style. The cell text is added as encoded content.
        /// </summary>
        private static void AddHeaderCell(RenderTreeBuilder builder, int sequence, string text, string classKey = "Class", string styleKey = "style")
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, classKey, "Header");
            if (styleKey != null)
            {
                builder.AddAttribute(2, styleKey, "font-size:small");
            }
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The value is rendered with AddContent, so numbers show through their ToString. DataLabel
        /// is the label MudTable shows beside the value in its stacked small-screen layout.
        /// </summary>
        private static void AddRowCell(RenderTreeBuilder builder, int sequence, string dataLabel, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "Class", "Row");
            builder.AddAttribute(2, "DataLabel", dataLabel);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, value)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Each button's click lambda captures its own imagePath, so every row opens its own
        /// receipt. Creating the callback with this as receiver lets the component re-render after
        /// ViewImage finishes.
        /// </summary>
        private void AddReceiptCell(RenderTreeBuilder builder, int sequence, string imagePath)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "Class", "Row");
            builder.AddAttribute(2, "DataLabel", "View Image");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudButton>(0);
                cell.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewImage(imagePath)));
                cell.AddAttribute(2, "Variant", Variant.Filled);
                cell.AddAttribute(3, "StartIcon", ReceiptIcon);
                cell.AddAttribute(4, "title", "View Receipt");
                cell.AddAttribute(5, "Color", Color.Primary);
                cell.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Uses AddMarkupContent, so the fixed bold tags are rendered as HTML.
        /// </summary>
        private static void AddTotalLabelCell(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cell => cell.AddMarkupContent(0, "<b>Total:</b>")));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shows the amount rounded to two places after a currency prefix, both inside one bold
        /// element; 930.456 shows as Rs.930.46.
        /// </summary>
        private static void AddTotalAmountCell(RenderTreeBuilder builder, int sequence, decimal amount)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenElement(0, "b");
                cell.AddContent(1, "Rs.");
                cell.AddContent(2, Math.Round(amount, 2));
                cell.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private static void AddEmptyCell(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Indeterminate spinner used for the initial load and for action progress, wrapped in a
        /// region like the other helpers.
        /// </summary>
        private static void AddProgress(RenderTreeBuilder builder, int sequence)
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
        /// Wraps a filled MudButton in a grid item of the given column count, adding Style only
        /// when given. The click callback uses this component as receiver, so it re-renders after
        /// the handler's task completes.
        /// </summary>
        private void AddActionItem(RenderTreeBuilder builder, int sequence, int columns, string style, Color color, Func<Task> onClick, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            if (style != null)
            {
                builder.AddAttribute(1, "Style", style);
            }
            builder.AddAttribute(2, "xs", columns);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudButton>(0);
                item.AddAttribute(1, "Color", color);
                item.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                item.AddAttribute(3, "Variant", Variant.Filled);
                item.AddAttribute(4, "ChildContent", (RenderFragment)(button => button.AddContent(0, text)));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
