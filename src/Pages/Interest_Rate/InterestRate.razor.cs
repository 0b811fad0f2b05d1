/*
 * Shows the interest rates in a table to users who pass the "InterestRate.View" policy. On
 * initialization it gets the current user and checks five more policies into flags. It then fills
 * the column headers, loads the rates through the loan list manager and sets a loaded flag. Print
 * and Excel export hand their work to JavaScript functions through the JS runtime. Export gets its
 * file content from the same manager that supplies the rates.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using SelviNex.Application.Responses.LoanList;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.LoanList;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Client.Shared.Components;
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using SelviNex.Shared.Settings;
using Microsoft.AspNetCore.Components.Web;
using Blazored.SessionStorage;
using System.Net.Http;
using System.Collections.Generic;
using SelviNex.Application.Requests;

namespace SelviNex.Client.Pages.Interest_Rate
{
    [Authorize]
    [Authorize(Policy = "InterestRate.View")]
    [Route("/InterestRate")]
    public partial class InterestRate
    {
        #region Parameters
        [Inject] private IStringLocalizer<InterestRate> _localizer { get; set; }
        [Inject] private ILoanListManager loanListManager { get; set; }
        [Inject] private GlobalVariable _globalVariable { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private ISessionStorageService _sessionStorage { get; set; }
        [Inject] private IUserManager _userManager { get; set; }
        [Inject] private ClientPreferenceManager _clientPreferenceManager { get; set; }
        [Inject] private IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private HrStateProvider _stateProvider { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private IAccountManager _accountManager { get; set; }
        [Inject] private IAuthenticationManager _authenticationManager { get; set; }



        /// <summary>
        /// Set once in OnInitializedAsync and used only for the policy checks that follow it there.
        /// </summary>
        private ClaimsPrincipal _currentUser;

        /// <summary>
        /// These flags are computed once per component instance, so a permission change during the
        /// page's lifetime is not picked up until the page is created again.
        /// </summary>
        private bool _canCreateInterestRate;
        private bool _canEditInterestRate;
        private bool _canDeleteInterestRate;
        private bool _canExportInterestRate;
        private bool _canSearchInterestRate;

        public List<HeaderName> _headerNameList { get; set; } = new List<HeaderName>();

        /// <summary>
        /// Starts as an empty list, so anything reading it before the load finishes sees no rows
        /// instead of null.
        /// </summary>
        public List<InterestRateResponse> _interestRateList { get; set; } = new List<InterestRateResponse>();

        /// <summary>
        /// Stays false until getData has been awaited, so a reader can tell that the first load
        /// attempt is over, whether or not it succeeded.
        /// </summary>
        private bool _loaded;
        #endregion

        #region Overrides
        protected override async Task OnInitializedAsync()
        {
            // The principal has to be resolved before the AuthorizeAsync calls below, which all
            // check against it.
            _currentUser = await _authenticationManager.CurrentUser();
            _canCreateInterestRate = (await _authorizationService.AuthorizeAsync(_currentUser, "InterestRate.Create")).Succeeded;
            _canEditInterestRate = (await _authorizationService.AuthorizeAsync(_currentUser, "InterestRate.Edit")).Succeeded;
            _canDeleteInterestRate = (await _authorizationService.AuthorizeAsync(_currentUser, "InterestRate.Delete")).Succeeded;
            _canExportInterestRate = (await _authorizationService.AuthorizeAsync(_currentUser, "InterestRate.Export")).Succeeded;
            _canSearchInterestRate = (await _authorizationService.AuthorizeAsync(_currentUser, "InterestRate.Search")).Succeeded;
            // The order of this list sets the column order, starting with a serial-number column.
            List<HeaderName> headerList = new List<HeaderName>(){
                new HeaderName { Name = "SN"  },
                new HeaderName { Name = "Product Name"  },
                new HeaderName { Name = "Interest Rate"  },
                new HeaderName { Name = "Rebate Percent"  },
            };

            _headerNameList.AddRange(headerList);

            await getData();

            _loaded = true;
        }
        #endregion


        #region Main

        public async Task getData()
        {
            // If the call does not succeed, the list keeps its previous contents (empty on the
            // first load) and nothing is reported to the user.
            var result = await loanListManager.GetInterestRate();
            if (result.Succeeded)
            {
                // Replaces the list reference with a new list instead of adding to the existing
                // one, so calling this again does not duplicate rows.
                _interestRateList = result.Data.ToList();
            }

        }


        public async Task Print()
        {
            // Any exception from the JS call is caught and dropped, so a failed print does not
            // reach the page.
            try
            {
                // Calls a JavaScript function named "Print" with the single argument
                // "PrintHeader".
                await _jsRuntime.InvokeVoidAsync("Print", "PrintHeader");
            }
            catch (Exception)
            {

            }

        }

        public async Task ExportToExcel()
        {
            // The returned value is passed through unchanged as the ByteArray field of the
            // download payload.
            var base64 = await loanListManager.ExportInterestRate();
            // The file name is "interestrate_" followed by the local time as 14 digits (day,
            // month, year, hour, minute, second) and ".xlsx".
            await _jsRuntime.InvokeVoidAsync("Download", new
            {
                ByteArray = base64,
                FileName = $"{"InterestRate".ToLower()}_{DateTime.Now.ToString("ddMMyyyyHHmmss")}.xlsx",
                MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
            });
            // This message is reached only after both awaited calls return; if either one throws,
            // it is skipped.
            _snackBar.Add("Interest Rate Exported", Severity.Success);
        }
        #endregion
    }
}
