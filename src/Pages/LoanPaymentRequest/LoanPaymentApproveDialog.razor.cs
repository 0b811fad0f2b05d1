/*
 * Blazor dialog code-behind that shows one loan payment request and lets an authorized user
 * approve or reject it. On initialization it reads branch, operating date, user type and client id
 * from the signed-in user's claims and checks that the branch's day-close date equals the
 * operating date; if not, it shows a blocking ValidateDayClose dialog instead of loading.
 * Otherwise it loads the request, its payment, saving and banking details, the current
 * installments and the account-head priorities, then spreads the paid amount over the installments
 * by priority. Approve and reject each ask for confirmation, call the server, report through the
 * snackbar and close the dialog with a true result on success.
 */
using AutoMapper;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using SelviNex.Application.Enums;
using SelviNex.Application.Requests.LoanPaymentApproveModel;
using SelviNex.Application.Requests.LoanRequestModel;
using SelviNex.Application.Responses.BankDetails;
using SelviNex.Application.Responses.Installments;
using SelviNex.Application.Responses.LoanPaymentRequest;
using SelviNex.Application.Responses.MorePaymentDetailsResponseModel;
using SelviNex.Application.Responses.Priority;
using SelviNex.Application.Responses.SavingList;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Installments;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.LoanPaymentApprove;
using SelviNex.Client.Infrastructure.Managers.LoanPaymentRequest;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Client.Infrastructure.Managers.SavingList;
using SelviNex.Client.Infrastructure.Managers.ValidateDayClose;
using SelviNex.Client.Shared.Dialogs;
using SelviNex.Shared.Constants.Application;
using SelviNex.Shared.Settings;
using SelviNex.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;

namespace SelviNex.Client.Pages.LoanPaymentRequest
{
    [Authorize]
    public partial class LoanPaymentApproveDialog
    {

        #region Parameters
        /// <summary>
        /// Supplied by the hosting MudBlazor dialog; approve and reject close it with
        /// DialogResult.Ok(true) so the caller can tell that an action was taken.
        /// </summary>
        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }

        [Inject]
        private IStringLocalizer<LoanPaymentApproveDialog> _localizer { get; set; }


        [Inject]
        private GlobalVariable _globalVariable { get; set; }

        [Inject]
        IJSRuntime _jsRuntime { get; set; }

        [Inject]
        ISessionStorageService _sessionStorage { get; set; }

        [Inject]
        IUserManager _userManager { get; set; }

        [Inject]
        ClientPreferenceManager _clientPreferenceManager { get; set; }

        [Inject]
        IHttpInterceptorManager _interceptor { get; set; }

        [Inject]
        HttpClient _httpClient { get; set; }

        [Inject]
        IDialogService _dialogService { get; set; }

        [Inject]
        ISnackbar _snackBar { get; set; }

        [Inject]
        private Microsoft.AspNetCore.Authorization.IAuthorizationService _authorizationService { get; set; }

        [Inject]
        private Infrastructure.Authentication.HrStateProvider _stateProvider { get; set; }

        [Inject]
        private NavigationManager _navigationManager { get; set; }

        [Parameter]
        public LoanRequestModel loanRequestModel { get; set; } = new LoanRequestModel();

        [Inject]
        private IAccountManager _accountManager { get; set; }

        [Inject]
        private IAuthenticationManager _authenticationManager { get; set; }

        [Inject]
        private IInstallmentManager installmentManager { get; set; }

        [Inject]
        private ILoanPaymentRequestManager loanPaymentRequestManager { get; set; }

        [Inject]
        private ISavingListManager savingListManager { get; set; }

        [Inject]
        private ILoanPaymentApproveManager loanPaymentApproveManager { get; set; }

        [Inject]
        private IValidateDayCloseLogsManager validateDayClose { get; set; }

        /// <summary>
        /// Request id as text; it is passed unchanged to the manager calls and parsed with
        /// int.Parse into LoanReqId and in RejectLoanRequest, which throws on non-numeric text.
        /// </summary>
        [Parameter]
        public string Id { get; set; }


        private NumberToEnglish numberToEnglish { get; set; } = new NumberToEnglish();

        /// <summary>
        /// Filter passed to GetAllLoanPaymentRequest; the result is then narrowed to the row whose
        /// Id equals LoanReqId.
        /// </summary>
        [Parameter]
        public LoanPaymentRequestModel RequestModel { get; set; }

        List<LoanPaymentResponseModel> _LoanPaymentList { get; set; }

        List<SavingListResponse> _SavingList { get; set; } = new List<SavingListResponse>();

        LoanPaymentResponseModel _LoanPayment { get; set; } = new LoanPaymentResponseModel();

        private UploadReceipt uploadReceipt { get; set; } = new UploadReceipt();

        List<BankDetailsResponse> _BankDetailsList { get; set; } = new List<BankDetailsResponse>();

        List<PriorityResponseModel> _priorityList { get; set; } = new List<PriorityResponseModel>();

        List<PaymentDetailsResponse> _paymentList { get; set; } = new List<PaymentDetailsResponse>();

        List<PaymentFromSavingResponseModel> _amountfromsavinglist { get; set; } = new List<PaymentFromSavingResponseModel>();

        List<LoanBankingResponse> _loanBanking { get; set; } = new List<LoanBankingResponse>();

        List<CurrentInstallmentList> _AddLoanList { get; set; } = new List<CurrentInstallmentList>();

        List<MorePaymentDetailsResponseModel> _MorePayList { get; set; } = new List<MorePaymentDetailsResponseModel>();

        CurrentInstallmentResponse _CurrentInstallmentList { get; set; } = new CurrentInstallmentResponse();

        private LoanPaymentApproveRequestModel loanPaymentApproveRequest { get; set; } = new LoanPaymentApproveRequestModel();

        private string MemberFullName { get; set; } = string.Empty;
        /// <summary>
        /// BranchId and MemberId come from the BranchId and ClientId claims and stay null when the
        /// claim is absent.
        /// </summary>
        private string BranchId;
        private string MemberId;
        private int LoanReqId;
        /// <summary>
        /// Installment totals summed by LoadCurrentInstallment and reset to zero at the start of
        /// each call.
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
        #endregion
        /// <summary>
        /// Holds the Status enum value of the chosen action, set just before approve or reject.
        /// </summary>
        private int status = 0;
        private string LoanPaymentStatus;

        /// <summary>
        /// False until every loader in OnInitializedAsync has finished, and again while
        /// ApproveAsync runs; it stays false when the day-close check fails.
        /// </summary>
        bool _loaded;
        private bool _canCreateloanRequest;
        private bool _canEditloanRequest;
        private bool _canDeleteloanRequest;
        private bool _canExportloanRequest;
        private bool _canSearchloanRequest;


        /// <summary>
        /// Running remainder used by Priority while allocating; it ends at zero or at whatever is
        /// left after the last installment.
        /// </summary>
        decimal TotalAmount;
        /// <summary>
        /// Sums of the Amount column of the payment and banking lists, set only when those loads
        /// return data.
        /// </summary>
        decimal TotalBalancePayment;
        decimal TotalBalanceBanking;

        private IMapper _mapper;

        ClaimsPrincipal _currentUser;

        #region set CurrentUserId,and HubConnection
        /// <summary>
        /// Operating date kept as claim text and parsed with DateTime.Parse for each day-close
        /// comparison.
        /// </summary>
        private string OPDate { get; set; }
        private string CurrentUserId { get; set; }

        private HubConnection hubConnection;
        /// <summary>
        /// Cascaded from a parent; OnInitializedAsync replaces it with the result of TryInitialize
        /// and hands it to the day-close dialog.
        /// </summary>
        [CascadingParameter] private HubConnection HubConnection { get; set; }
        #endregion



        #region OnInitializedAsync,StarHub
        /*
         * OnInitializedAsync() is a lifecycle method that gets called when a Blazor component is being initialized. It is a good place for us to retrieve any data or initialize any values that the component needs.
        */

        protected override async Task OnInitializedAsync()
        {
            _currentUser = await _authenticationManager.CurrentUser();
            CurrentUserId = _currentUser.GetUserId();

            // SingleOrDefault gives null when the claim is missing and throws when the user
            // carries the claim more than once.
            BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
            OPDate = _currentUser.Claims.Where(c => c.Type == "OPDate").Select(c => c.Value).SingleOrDefault();
            var dayCloseResult = await validateDayClose.GetDayCloseLogs(BranchId);

            // The branch's day-close log must match the operating date from the claims; on
            // mismatch the blocking dialog is shown and nothing else loads.
            if (dayCloseResult.Data != DateTime.Parse(OPDate))
            {
                ValidateDayCloseSignOut();

                return;
            }

            _currentUser = await _authenticationManager.CurrentUser();

            // Each flag is the outcome of one named policy check against the current user.
            _canCreateloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Create")).Succeeded;
            _canEditloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Edit")).Succeeded;
            _canDeleteloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Delete")).Succeeded;
            _canExportloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Export")).Succeeded;
            _canSearchloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Search")).Succeeded;
            // Stays 0 when Id is null, so LoanRequestList then filters on Id 0.
            LoanReqId = 0;

            if (Id != null)
            {
                LoanReqId = int.Parse(Id);
            }

            UserTypeId = _currentUser.Claims.Where(c => c.Type == "UserTypeId").Select(c => c.Value).SingleOrDefault();

            MemberId = _currentUser.Claims.Where(c => c.Type == "ClientId").Select(c => c.Value).SingleOrDefault();

            // The connection is started only when its state is Disconnected, so one that is
            // already connected or connecting is left as is.
            HubConnection = HubConnection.TryInitialize(_navigationManager);
            if (HubConnection.State == HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }


            // Order matters: Priority reads the request, installment and priority data loaded by
            // the earlier calls, so it has to run last.
            await LoanRequestList();
            await LoadPaymentList(); //for paymentType Details
            await LoadSavingList();
            await LoadCurrentInstallment();
            await GetAmountFromSaving(); //for saving amount
            await GetLoanBanking(); //load banking amount;
            await GetPriorityList();
            await Priority();
            _loaded = true;
        }
        #endregion

        /// <summary>
        /// Shows a dialog with no close button and no backdrop dismissal, so the user can only
        /// confirm. The ValidateDayClose dialog receives the signed-in user's id and the cascaded
        /// hub connection.
        /// </summary>
        private void ValidateDayCloseSignOut()
        {
            var parameters = new DialogParameters();

            parameters.Add("ContentText", "CBS and eBanking are not in Same Date.Please Login Again...");
            parameters.Add("ButtonText", "OK");
            parameters.Add("Color", Color.Error);
            parameters.Add("CurrentUserId", CurrentUserId);
            parameters.Add("HubConnection", HubConnection);

            var options = new DialogOptions()
            {
                BackdropClick = false,
                CloseButton = false,
                MaxWidth = MaxWidth.Large,
                FullWidth = false
            };


            // Shown without awaiting its result, so the calling method returns right after opening
            // it.
            _dialogService.Show<ValidateDayClose>("OK", parameters, options);
        }

        #region GetAllPriorityList
        /// <summary>
        /// Loads the account-head priorities used to order installment settlement. On failure the
        /// list is left empty.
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
        #endregion

        #region Savings List
        /// <summary>
        /// Loads the savings of the member taken from the ClientId claim within the user's branch.
        /// </summary>
        public async Task LoadSavingList()
        {
            var Response = await savingListManager.GetById(MemberId, BranchId);
            if (Response.Succeeded)
            {
                _SavingList = Response.Data.ToList();
            }
            else
            {
                // A failed load sets the list to null, not to an empty list.
                _SavingList = null;
            }
        }
        #endregion

        #region LoadPaymentList
        public async Task LoadPaymentList()
        {
            // Keyed by the text Id; on success TotalBalancePayment becomes the sum of Amount over
            // all rows, e.g. rows of 1,000 and 2,500 give 3,500, and StateHasChanged re-renders
            // with it before the later loaders finish.
            var Response = await loanPaymentApproveManager.GetPaymentDetails(Id);
            if (Response.Succeeded)
            {
                _paymentList = Response.Data.ToList();
                TotalBalancePayment = _paymentList.Sum(x => x.Amount);
                StateHasChanged();
            }
            else
            {
                // A failed load sets the list to null and leaves TotalBalancePayment at its
                // earlier value.
                _paymentList = null;
            }
        }
        #endregion

        #region GetAmountFromSaving 
        public async Task GetAmountFromSaving()
        {
            var response = await loanPaymentApproveManager.GetAmountFromSaving(Id);
            if (response.Succeeded)
            {
                // A successful call with null data keeps the list as it was, initially empty.
                if (response.Data != null)
                {
                    _amountfromsavinglist = response.Data.ToList();
                }
            }
            else
            {
                // Emptied rather than nulled, because the saving table's footer sums it.
                _amountfromsavinglist = new List<PaymentFromSavingResponseModel>();
            }
        }
        #endregion

        #region GetLoanBanking
        public async Task GetLoanBanking()
        {
            var banking = await loanPaymentApproveManager.GetLoanBanking(Id);
            if (banking.Succeeded)
            {
                if (banking.Data != null)
                {
                    _loanBanking = banking.Data.ToList();
                    // TotalBalanceBanking is recomputed only when data is returned.
                    TotalBalanceBanking = _loanBanking.Sum(x => x.Amount);
                }
            }
            else
            {
                // A failed load sets the list to null and leaves TotalBalanceBanking unchanged.
                _loanBanking = null;
            }
        }
        #endregion

        #region LoanRequest List
        public async Task LoanRequestList()
        {
            // Cleared first so a failed load shows no receipt image from an earlier load.
            ImagePath = null;
            var Response = await loanPaymentRequestManager.GetAllLoanPaymentRequest(RequestModel);
            if (Response.Succeeded)
            {
                _LoanPaymentList = Response.Data.ToList();
                // The server returns every request matching RequestModel; only the one with this
                // dialog's id is kept.
                _LoanPaymentList = _LoanPaymentList.Where(x => x.Id == LoanReqId).ToList();
                // First takes the member name from the kept row and throws
                // InvalidOperationException when no row matched.
                MemberFullName = _LoanPaymentList.Select(x => x.FullMemberName).First();
                _LoanPayment = _LoanPaymentList.FirstOrDefault();
                LoanPaymentStatus = _LoanPayment.Status;
                // IsChecked mirrors whether part of the payment comes from savings.
                if (_LoanPayment.SavingAmount != 0)
                {
                    _LoanPayment.IsChecked = true;
                }
                else
                {
                    _LoanPayment.IsChecked = false;
                }
                // The receipt image path of the kept request, later passed to ViewImage.
                ImagePath = _LoanPaymentList.Select(x => x.ImagePath).FirstOrDefault();
            }
            else
            {
                _LoanPaymentList = new List<LoanPaymentResponseModel>();
                _LoanPayment = new LoanPaymentResponseModel();
            }
        }
        #endregion

        #region Load Current Installment List 

        public async Task LoadCurrentInstallment()
        {
            // Totals restart at zero so calling this again does not add onto earlier sums.
            TotalRebate = default;
            TotalFine = default;
            TotalPrinciple = default;
            TotalOverDuePrincipal = default;
            TotalInterest = default;
            PayableInterest = default;
            var response = await loanPaymentApproveManager.GetSelectedCurrentInstallment(Id);
            if (response.Succeeded)
            {
                // Only the inner list is replaced; the _CurrentInstallmentList object itself is
                // kept.
                _CurrentInstallmentList.CurrentInstallmentList = response.Data.ToList();
                _CurrentInstallmentList.CurrentInstallmentList.ForEach(x =>
               {

                   TotalInterest += x.Interest;
                   TotalFine += x.Fine;
                   TotalOverDuePrincipal += x.OverduePrincipal;
                   TotalPrinciple += x.Principal;
                   TotalRebate += x.Rebate;

               });
                // Sum of all charges less rebate, e.g. principal 1,000, interest 200, overdue
                // principal 300, fine 50 and rebate 20 give 1,530.
                PayableInterest = TotalPrinciple + TotalInterest + TotalOverDuePrincipal + TotalFine - TotalRebate;

            }
            else
            {
                // A failed load leaves the list empty, so Priority has nothing to allocate.
                _CurrentInstallmentList.CurrentInstallmentList = new List<CurrentInstallmentList>();
            }
        }
        #endregion

        #region Load More Payment Detail 
        public async Task LoadMorePayDetails()
        {
            // Looked up by the parsed LoanReqId rather than the text Id; on failure the list keeps
            // its earlier contents.
            var response = await loanPaymentRequestManager.GetMorePayDetails(LoanReqId);
            if (response.Succeeded)
            {
                _MorePayList = response.Data.ToList();
                // Rows with a non-zero Amount get IsChecked set, then the filter below keeps only
                // rows whose IsChecked is true.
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
        #endregion

        #region Load Receipt image
        /// <summary>
        /// The parameter shadows the ImagePath field; the call completes only when the viewer
        /// dialog is closed.
        /// </summary>
        public async Task ViewImage(string ImagePath)
        {
            var parameters = new DialogParameters();

            parameters.Add("ImagePath", @ImagePath);

            var options = new DialogOptions()
            {
                CloseButton = true,
                MaxWidth = MaxWidth.ExtraExtraLarge,
                FullWidth = true,
                BackdropClick = false
            };

            await _dialogService.Show<Pages.LoanPaymentApprove.ViewImage>(@_localizer["Receipt"], parameters, options).Result;

        }
        #endregion

        #region Approve
        public async Task ApproveRequest()
        {

            // Repeated here so a day close that happened after the dialog loaded still blocks
            // approval before any confirmation is asked.
            var dayCloseResult = await validateDayClose.GetDayCloseLogs(BranchId);

            if (dayCloseResult.Data != DateTime.Parse(OPDate))
            {
                ValidateDayCloseSignOut();

                return;
            }

            var message = @_localizer["Do You Want to Approve?"];

            var parameters = new DialogParameters();

            parameters.Add("ContentText", string.Format(message));


            var options = new DialogOptions()
            {
                CloseButton = true,
                MaxWidth = MaxWidth.Large,
                FullWidth = true,
                BackdropClick = false
            };
            // Canceling the confirmation leaves everything unchanged.
            var dialogResult = await _dialogService.Show<SaveConfirmation>(@_localizer["Save"], parameters, options).Result;
            if (!dialogResult.Canceled)
            {
                // _loaded is false only for the duration of the server call.
                _loaded = false;
                // The status value is recorded here, but ApproveAsync is called with the id only.
                status = (int)Status.APPROVED;
                var result = await loanPaymentApproveManager.ApproveAsync(Id);
                _loaded = true;


                // Even on success, each message other than OK is shown as an error; only an OK
                // message closes the dialog with a true result.
                if (result.Succeeded)
                {
                    foreach (var resultMessage in result.Messages)
                    {
                        if (resultMessage == "OK")
                        {
                            _snackBar.Add("Successfully Approved", Severity.Success);

                            MudDialog.Close(DialogResult.Ok(true));
                        }
                        else
                        {
                            _snackBar.Add(resultMessage, Severity.Error);
                        }
                    }

                }
                else
                {
                    // On failure every returned message is shown as an error and the dialog stays
                    // open.
                    foreach (var resultMessage in result.Messages)
                    {
                        _snackBar.Add(resultMessage, Severity.Error);
                    }
                }
            }

        }
        #endregion

        #region Reject
        private async Task RejectLoanRequest()
        {
            // Set before the confirmation, so status holds REJECTED even when the user cancels.
            status = (int)Status.REJECTED;
            var message = @_localizer["Do You Want to Reject?"];

            var parameters = new DialogParameters();

            parameters.Add("ContentText", string.Format(message));


            var options = new DialogOptions()
            {
                CloseButton = true,
                MaxWidth = MaxWidth.Large,
                FullWidth = true,
                BackdropClick = false
            };

            var dialogResult = await _dialogService.Show<SaveConfirmation>(@_localizer["Save"], parameters, options).Result;
            if (!dialogResult.Canceled)
            {
                // Sends the parsed id together with the REJECTED status code.
                var result = await loanPaymentRequestManager.RejectLoanPaymentRequest(int.Parse(Id), status);
                // Writes the result text to the console output for tracing.
                Console.WriteLine(result?.ToString() + "------------------------------------------------------------------------------");
                if (result.Succeeded)
                {
                    _snackBar.Add("Loan Payment Rejected Successfully", Severity.Success);
                    MudDialog.Close(DialogResult.Ok(true));
                }
                else
                {
                    // Server messages are not shown on failure, only this fixed error text.
                    _snackBar.Add("Error Occured!", Severity.Error);
                }
            }
        }
        #endregion

        #region Priority
        /// <summary>
        /// Allocates the paid amount across the current installments and fills the C* columns. It
        /// reads _CurrentInstallmentList, _priorityList, _MorePayList and _LoanPayment, so it must
        /// run after the loaders in OnInitializedAsync. A failed load leaves these empty, not
        /// null.
        /// </summary>
        private async Task Priority()
        {
            // Gives each installment the priority of the row with the same account head; with
            // several matches the last wins, and an installment with no match keeps its existing
            // priority.
            foreach (var item in _CurrentInstallmentList.CurrentInstallmentList)
            {
                foreach (var priorityRow in _priorityList)
                {
                    if (item.Acc_Head == priorityRow.ACC_Head)
                    {
                        item.priority = priorityRow.priority;
                    }
                }
            }

            // Within OnInitializedAsync LoadMorePayDetails is not called, so _MorePayList is still
            // its initial empty list there and this allocation branch runs.
            if (_MorePayList.Count == 0)
            {
                // The amount to allocate is the request amount, plus the saving amount when the
                // request includes one. Example: request 5,000 with 2,000 from savings gives 7,000
                // to spread.
                TotalAmount = _LoanPayment.Amount;

                if (_LoanPayment.SavingAmount != 0)
                {
                    TotalAmount += _LoanPayment.SavingAmount;
                }

                // OrderBy is ascending and stable, so lower priority numbers are paid first and
                // ties keep their list order; ToList copies the list but not the installment
                // objects, so C* writes land on the displayed rows.
                var currentlist = _CurrentInstallmentList.CurrentInstallmentList.ToList().OrderBy(x => x.priority);
                foreach (var item in currentlist)
                {
                    // The loop body runs at most once per installment because it ends in break; it
                    // only gates on money remaining, and once TotalAmount reaches zero the later
                    // installments keep their C* values untouched.
                    while (TotalAmount > 0)
                    {

                        // Charges are covered in order fine, net interest, overdue principal,
                        // principal; each is paid fully if the remainder allows, otherwise it
                        // takes the whole remainder and later parts get 0 unless their own amount
                        // is 0 or less. Example: 7,000 against fine 100, interest 500, rebate 50,
                        // overdue 2,000 and principal 3,000 leaves 6,900, 6,450, 4,450 and then
                        // 1,450 for the next installment.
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

                        // Only interest less rebate is deducted, while CInterest and CRebate
                        // record the gross interest and the rebate separately.
                        if (item.Interest - item.Rebate <= TotalAmount)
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
                // When more payment details exist, no allocation is done and each installment's C*
                // columns are set to its full amounts.
                foreach (var item in _CurrentInstallmentList.CurrentInstallmentList)
                {
                    item.CFine = item.Fine;
                    item.CInterest = item.Interest;
                    item.COverduePrincipal = item.OverduePrincipal;
                    item.CPrincipal = item.Principal;
                }
            }

        }
        #endregion

        #region Get Nepali Format
        string getNepaliFormat(decimal value)
        {
            // A CultureInfo built with its constructor has a writable NumberFormat, so the group
            // sizes can be set; 3 then 2 groups the last three digits and the rest in pairs, e.g.
            // 1234567.5 gives 12,34,567.50 with a comma separator.
            NumberFormatInfo numberFormatInfo = new CultureInfo("ne-NP", false).NumberFormat;
            numberFormatInfo.CurrencyGroupSizes = new int[] { 3, 2 };
            numberFormatInfo.NumberGroupSizes = new int[] { 3, 2 };

            return value.ToString("#,##,##0.00", numberFormatInfo);
        }
        #endregion


    }
}
