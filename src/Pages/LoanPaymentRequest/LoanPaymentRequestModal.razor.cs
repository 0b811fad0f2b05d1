/*
 * Lets a member choose current installments in a dialog and enter an amount for each, checked
 * against balances and an allowed amount. On start it reads the user's branch and client claims,
 * starts the hub connection if needed and loads today's installments for that member. When the
 * caller passes a list, that list is used instead, and a mapped copy of it is kept. Check and
 * Changed recompute the running total and the remaining allowance after edits, and they zero any
 * amount above a balance or beyond the allowance. Submit returns the edited list to the caller and
 * Cancel returns the copy.
 */
using AutoMapper;
using Blazored.SessionStorage;
using MudBlazor;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Installments;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Shared.Constants.Permission;
using SelviNex.Shared.Settings;
using SelviNex.Shared.Wrapper;
using SelviNex.Application.Requests.LoanRequestModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Linq;
using System;
using SelviNex.Application.Responses.Installments;
using SelviNex.Application.Mappings;

namespace SelviNex.Client.Pages.LoanPaymentRequest
{
    [Authorize]
    public partial class LoanPaymentRequestModal
    {
        [Inject] private IStringLocalizer<LoanPaymentRequestModal> _localizer { get; set; }
        [Inject] private GlobalVariable _globalVariable { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private ISessionStorageService _sessionStorage { get; set; }
        [Inject] private IUserManager _userManager { get; set; }
        [Inject] private ClientPreferenceManager _clientPreferenceManager { get; set; }
        [Inject] private IInstallmentManager installmentManager { get; set; }
        [Inject] private IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private HrStateProvider _stateProvider { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private IAccountManager _accountManager { get; set; }
        [Inject] private IAuthenticationManager _authenticationManager { get; set; }
        IMapper _mapper;
        [Parameter] public AdditionalLoanRequestModel AdditionalLoanRequestModel { get; set; }

        [Parameter] public decimal ValidAmount { get; set; }

        [Parameter] public LoanRequestModel loanRequestModel { get; set; } = new();
        [Parameter] public List<CurrentInstallmentList> LoanList { get; set; } = new();
        /// <summary>
        /// Holds CancelInstallments mapped from LoanList at start, before any edits, so Cancel can
        /// return the values as they were. It stays empty when LoanList is empty.
        /// </summary>
        public List<CancelInstallments> NewList { get; set; } = new();
        private CurrentInstallmentResponse _CurrentInstallmentList { get; set; } = new();
        private AdditionalLoanRequestModel _AdditionalLoanRequestModel { get; set; } = new();
        [CascadingParameter] private HubConnection HubConnection { get; set; }
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }

        private ClaimsPrincipal _currentUser;
        private bool _canCreateloanRequest;
        private bool _canEditloanRequest;
        private bool _canDeleteloanRequest;
        private bool _canExportloanRequest;
        private bool _canSearchloanRequest;

        /// <summary>
        /// Filled from the "BranchId" and "ClientId" claims during initialization, and they stay
        /// null when the claim is missing.
        /// </summary>
        string BranchId;
        string MemberId;

        protected override async Task OnInitializedAsync()
        {
            _currentUser = await _authenticationManager.CurrentUser();
            // Each flag records whether the current user passes the named authorization policy.
            _canCreateloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Create")).Succeeded;
            _canEditloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Edit")).Succeeded;
            _canDeleteloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Delete")).Succeeded;
            _canExportloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Export")).Succeeded;
            _canSearchloanRequest = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanRequst.Search")).Succeeded;
            // SingleOrDefault gives null when the claim is absent and throws if the user carries
            // more than one such claim.
            BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
            MemberId = _currentUser.Claims.Where(c => c.Type == "ClientId").Select(c => c.Value).SingleOrDefault();
            // A connection that is already running is reused as it is. StartAsync is called only
            // when the state is Disconnected.
            HubConnection = HubConnection.TryInitialize(_navigationManager);
            if (HubConnection.State == HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }
            await LoadCurrentInstallment();
            // Supplied installments replace the list loaded just above, so the overdue-principal
            // deduction made in LoadCurrentInstallment does not apply to them.
            if (LoanList.Count != 0)
            {
                _mapper = new MapperConfiguration(c =>
                {
                    c.AddProfile<CurrentInstallmentProfile>();
                }).CreateMapper();
                NewList = _mapper.Map<List<CancelInstallments>>(LoanList.ToList());
                _CurrentInstallmentList.CurrentInstallmentList = LoanList;
            }
            // Keeps the allowance as it was passed in. Changed overwrites ValidAmount, so it
            // restarts from this value on every recalculation.
            NewValidAmount = ValidAmount;
        }
        public async Task LoadCurrentInstallment()
        {
            // Queries by member, today's date as a short date string in the current culture, and
            // branch. A failed response leaves the existing list untouched.
            var response = await installmentManager.GetCurrentInstallment(MemberId, DateTime.Now.ToShortDateString(), BranchId);
            if (response.Succeeded)
            {
                _CurrentInstallmentList = response.Data;
                // Payable balance excludes overdue principal: for example, Balance 5000 with
                // OverduePrincipal 1200 becomes 3800, which is the limit Check compares amounts
                // against.
                _CurrentInstallmentList.CurrentInstallmentList.ForEach(x => x.Balance = x.Balance - x.OverduePrincipal);
            }
        }
        decimal NewValidAmount;
        decimal TotalAmount;
        /// <summary>
        /// Walks every installment. An amount above its balance gives a warning and is set to zero.
        /// Otherwise Changed recalculates the whole list, once for each passing item.
        /// </summary>
        public void Check()
        {
            TotalAmount = 0;
            foreach (var item in _CurrentInstallmentList.CurrentInstallmentList)
            {
                if (item.Amount > item.Balance)
                {
                    _snackBar.Add("Insufficient Balance", Severity.Warning);
                    item.Amount = 0;
                }
                else
                {
                    Changed(true);
                }

            }
        }
        /// <summary>
        /// Recomputes TotalAmount and ValidAmount from scratch over checked installments in list
        /// order. Example: an allowance of 1000 with checked amounts 600 and 300 leaves ValidAmount
        /// 100 and TotalAmount 900. A further checked 200 takes ValidAmount to -100, so that amount
        /// is set to zero with an error message.
        /// </summary>
        void Changed(bool IsChecked)
        {
            ValidAmount = NewValidAmount;
            TotalAmount = 0;
            _CurrentInstallmentList.CurrentInstallmentList.ToList().ForEach(x =>
            {
                if (x.IsChecked == true)
                {
                    TotalAmount = TotalAmount + x.Amount;
                    ValidAmount = ValidAmount - x.Amount;
                    if (ValidAmount < 0)
                    {
                        _snackBar.Add("Insufficient Balance", Severity.Error);
                        x.Amount = 0;
                    }
                }
                else { x.Amount = 0; }

            });
        }
        /// <summary>
        /// Closes the dialog with an Ok result carrying the edited installment list, amounts
        /// included.
        /// </summary>
        public async Task Submit() { MudDialog.Close(DialogResult.Ok(_CurrentInstallmentList.CurrentInstallmentList)); }
        /// <summary>
        /// Also closes with an Ok result, but carries NewList, the pre-edit copy. Any exception
        /// thrown while closing is swallowed.
        /// </summary>
        public async Task Cancel() { try { MudDialog.Close(DialogResult.Ok(NewList)); } catch (Exception) { } }
    }
}
