/*
 * Shows one loan's disbursement history as a MudBlazor dialog, with a table, a formatted total, a
 * close button, and hooks for printing and Excel export. OnInitializedAsync first works out the
 * user's permission flags and makes sure the shared hub connection is running. It then loads the
 * rows for LoanNo through GetLoanDisbursment, fills the print header list, and finally sets
 * _loaded. Rendering shows a spinner until _loaded is true, then builds the table. The table reads
 * _disbursmentList and TotalAmount, formats money with getNepaliFormat and converts dates with
 * ConvertNE. A hidden #PrintHeader block hands the same data to PrintComponent, and Print targets
 * that block.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using SelviNex.Application.Requests;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.LoanList;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Client.Shared.Components;
using SelviNex.Shared.Constants.Storage;
using SelviNex.Shared.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace SelviNex.Client.Pages.LoanAccounts
{
    [Authorize]
    public class LoanDisbursment : ComponentBase
    {
        [Inject] private IStringLocalizer<LoanDisbursment> _localizer { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private ISessionStorageService _sessionStorage { get; set; }
        [Inject] private IUserManager _userManager { get; set; }
        [Inject] private ClientPreferenceManager _clientPreferenceManager { get; set; }
        [Inject] private IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private System.Net.Http.HttpClient _httpClient { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private HrStateProvider _stateProvider { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private IAccountManager _accountManager { get; set; }
        [Inject] private IAuthenticationManager _authenticationManager { get; set; }
        [Inject] private GlobalVariable _globalVariable { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// LoanNo is the key for both fetching and exporting; MemberId and LoanType are only passed
        /// through to PrintComponent.
        /// </summary>
        [Parameter] public string LoanNo { get; set; }
        [Parameter] public string MemberId { get; set; }
        [Parameter] public string LoanType { get; set; }

        /// <summary>
        /// Filled once at the end of OnInitializedAsync and consumed only by PrintComponent; the
        /// on-screen table builds its headers from its own literal array.
        /// </summary>
        public List<HeaderName> _headerNameList { get; set; } = new List<HeaderName>();

        /// <summary>
        /// Supplied when the component is opened as a MudBlazor dialog; Cancle relies on it to
        /// close the dialog.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
        private ClaimsPrincipal _currentUser;
        private bool _canCreateLoanDisbursment;
        private bool _canEditLoanDisbursment;
        private bool _canDeleteLoanDisbursment;
        private bool _canExportLoanDisbursment;
        private bool _canSearchLoanDisbursment;
        private bool _canMorePayLoanDisbursment;
        /// <summary>
        /// Gates BuildDialogContent: it becomes true only after the data fetch and the header setup
        /// have both finished.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Reassigned in OnInitializedAsync with whatever TryInitialize returns, so later code uses
        /// that instance rather than the cascaded one.
        /// </summary>
        [CascadingParameter] private HubConnection HubConnection { get; set; }

        [Inject] private ILoanListManager loanAccountManager { get; set; }

        private List<LoanDisbursmentHistory> _disbursmentList { get; set; } = new List<LoanDisbursmentHistory>();
        /// <summary>
        /// Holds the sum of Amount over _disbursmentList and is rendered in the table footer.
        /// </summary>
        private decimal TotalAmount;

        protected override async Task OnInitializedAsync()
        {
            _currentUser = await _authenticationManager.CurrentUser();
            // Each policy is checked with its own awaited call, and only the Succeeded flag of
            // each result is kept.
            _canCreateLoanDisbursment = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanDisbursment.Create")).Succeeded;
            _canEditLoanDisbursment = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanDisbursment.Edit")).Succeeded;
            _canDeleteLoanDisbursment = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanDisbursment.Delete")).Succeeded;
            _canExportLoanDisbursment = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanDisbursment.Export")).Succeeded;
            _canSearchLoanDisbursment = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanDisbursment.Search")).Succeeded;

            HubConnection = HubConnection.TryInitialize(_navigationManager);
            // The connection is started only when it is disconnected, so a connection that is
            // already running or connecting is left alone.
            if (HubConnection.State == HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }

            // The data is awaited before _loaded is set, so the first full render already has the
            // rows and the total.
            await GetLoanDisbursment();

            var headerNames = new List<HeaderName>
            {
                new HeaderName {Name = "SN"},
                new HeaderName {Name = "Payment Date"},
                new HeaderName {Name = "Amount"},
                new HeaderName {Name = "Payment Start Date"},

            };
            _headerNameList.AddRange(headerNames);
            _loaded = true;
        }

        public async Task GetLoanDisbursment()
        {
            // Reset before the call so that a failed response shows a total of 0. On failure
            // _disbursmentList keeps its previous contents, which is the empty initial list on
            // first load.
            TotalAmount = 0;
            var response = await loanAccountManager.GetLoanDisburment(LoanNo);
            if (response.Succeeded)
            {
                _disbursmentList = response.Data.ToList();
                // Example: amounts 1500.25 and 2499.75 give a TotalAmount of 4000.00.
                TotalAmount = _disbursmentList.Sum(x => x.Amount);
            }
        }

        public async Task Print()
        {
            try
            {
                // Passes the element id "PrintHeader" to a JavaScript function named Print. Any
                // exception from the interop call is caught and the method returns silently.
                await JSRuntime.InvokeVoidAsync("Print", "PrintHeader");
            }
            catch (Exception)
            {
                return;
            }
        }

        public async Task ExportToExcel()
        {
            // The returned value is sent as-is as ByteArray to the JavaScript Download function.
            var response = await loanAccountManager.ExportLoanDisbursment(LoanNo);
            await _jsRuntime.InvokeVoidAsync("Download", new
            {
                ByteArray = response,
                FileName = $"{"Loan Disbursment".ToLower()}_{DateTime.Now:ddMMyyyyHHmmss}.xlsx",
                MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
            });
            // The success message follows straight after the download call, and the response
            // content is never inspected.
            _snackBar.Add("Loan Disbursment Exported", Severity.Success);
        }
        public async Task Cancle()
        {
            // Closes the dialog without passing back a result.
            MudDialog.Close();
        }

        /// <summary>
        /// Formats a number with Indian-style grouping: the last three integer digits form one
        /// group and the rest are grouped in twos. With comma separators, 1234567.5 becomes
        /// 12,34,567.50.
        /// </summary>
        string getNepaliFormat(decimal value)
        {
            // A new CultureInfo is created on each call, so its NumberFormat is writable. Setting
            // group sizes on a read-only culture's NumberFormatInfo would throw, and this way the
            // change stays local. Passing false ignores user overrides of the culture settings.
            NumberFormatInfo nfi = new CultureInfo("ne-NP", false).NumberFormat;
            // The array {3, 2} means the first group to the left of the decimal point has 3
            // digits, and every later group has 2.
            nfi.CurrencyGroupSizes = new int[] { 3, 2 };
            nfi.NumberGroupSizes = new int[] { 3, 2 };
            return value.ToString("#,##,##0.00", nfi);
        }

        /// <summary>
        /// Wraps everything in a MudDialog with gutters off and places the content in a container
        /// capped at 500px tall that scrolls vertically. The sequence numbers are fixed literals so
        /// that Blazor's diffing can match elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "Gutters", false);
            builder.AddAttribute(2, "DialogContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<MudContainer>(3);
                dialogBuilder.AddAttribute(4, "Style", "max-height:500px; overflow-y: scroll");
                dialogBuilder.AddAttribute(5, "ChildContent", (RenderFragment)BuildDialogContent);
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildDialogContent(RenderTreeBuilder builder)
        {
            // Until initialization finishes, only an indeterminate progress spinner is rendered,
            // and the method returns early.
            if (!_loaded)
            {
                builder.OpenComponent<MudProgressCircular>(6);
                builder.AddAttribute(7, "Size", Size.Large);
                builder.AddAttribute(8, "style", "height:70px;width:70px;margin-top:22%;margin-left:38%");
                builder.AddAttribute(9, "Class", "align-content-center");
                builder.AddAttribute(10, "Color", Color.Primary);
                builder.AddAttribute(11, "Indeterminate", true);
                builder.CloseComponent();
                return;
            }

            // Title block floated left, holding the localized "Loan Disbursement" caption.
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "style", "width:60%;float:left");
            builder.OpenElement(14, "Legend");
            builder.OpenElement(15, "b");
            builder.AddContent(16, _localizer["Loan Disbursement"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Sticky block floated right, holding a chip with an icon button that calls Cancle.
            // The Icon attribute is raw SVG path markup.
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "style", "width:18%;float:right;position: -webkit-sticky;position: sticky;");
            builder.OpenComponent<MudChip<string>>(20);
            builder.AddAttribute(21, "Class", "d-flex justify-content-end");
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(chipBuilder =>
            {
                chipBuilder.OpenComponent<MudIconButton>(23);
                chipBuilder.AddAttribute(24, "class", "button");
                chipBuilder.AddAttribute(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancle));
                chipBuilder.AddAttribute(26, "Color", Color.Primary);
                chipBuilder.AddAttribute(27, "Title", "Cancel");
                chipBuilder.AddAttribute(28, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm5 13.59L15.59 17 12 13.41 8.41 17 7 15.59 10.59 12 7 8.41 8.41 7 12 10.59 15.59 7 17 8.41 13.41 12 17 15.59z\"/>");
                chipBuilder.AddAttribute(29, "Size", Size.Medium);
                chipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // Wrapper for the printable area. The embedded style hides #PrintHeader on screen and
            // styles the table's header cells and row borders.
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "id", "PrintLoanDisbursment");
            builder.AddAttribute(32, "style", "width:100%;margin-top:-10%");
            builder.AddMarkupContent(33, @"<style>
                        .Header1 {
                            background-color: #2B6777;
                            color: white;
                            position: -webkit-sticky;
                            position: sticky;
                        }

                        #PrintHeader {
                            display: none;
                        }

                        .Row {
                            border: 1px solid #f1e8e8 !important;
                            border-collapse: collapse !important;
                        }

                        th,
                        td {
                            padding: 0.5rem;
                        }
                    </style>");

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "id", "PrintHeader");
            // PrintComponent receives the header list, the loan identifiers and the same
            // _disbursmentList that the table shows.
            builder.OpenComponent<PrintComponent>(36);
            builder.AddAttribute(37, "HeaderNameList", _headerNameList);
            builder.AddAttribute(38, "LoanNo", LoanNo);
            builder.AddAttribute(39, "LoanType", LoanType);
            builder.AddAttribute(40, "Member", MemberId);
            builder.AddAttribute(41, "DisbursmentList", _disbursmentList);
            builder.AddAttribute(42, "ReportName", "Loan Disbursment Report");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(44, "table");
            builder.AddAttribute(45, "style", "width:100%;border-collapse:collapse !important;border: 1px solid #f1e8e8;overflow-x:scroll;white-space:nowrap");
            builder.OpenElement(46, "thead");
            builder.AddAttribute(47, "style", "overflow-x:scroll");
            builder.OpenElement(48, "tr");
            builder.AddAttribute(49, "style", "height:32px");
            // The header names are localized one by one. Reusing the same sequence numbers inside
            // a loop is allowed in Blazor.
            foreach (var header in new[] { "SN", "Payment Date", "Amount", "Payment Start Date" })
            {
                builder.OpenElement(50, "th");
                builder.AddAttribute(51, "style", "width:20%");
                builder.AddAttribute(52, "class", "Header1");
                builder.OpenElement(53, "b");
                builder.AddContent(54, _localizer[header].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // Each row is emitted inside its own tbody element.
            foreach (var item in _disbursmentList)
            {
                builder.OpenElement(73, "tbody");
                builder.OpenElement(74, "tr");
                builder.AddAttribute(75, "style", "height:30px");

                builder.OpenElement(76, "td");
                builder.AddAttribute(77, "Class", "Row");
                builder.AddAttribute(78, "DataLabel", "Particular");
                builder.AddContent(79, item.Sn);
                builder.CloseElement();

                builder.OpenElement(81, "td");
                builder.AddAttribute(82, "Class", "Row");
                builder.AddAttribute(83, "DataLabel", "DATE");
                // Both date columns are passed through ConvertNE.ConvertEToNWithDash before
                // display.
                builder.AddContent(84, ConvertNE.ConvertEToNWithDash(item.PaymentDate));
                builder.CloseElement();

                builder.OpenElement(86, "td");
                builder.AddAttribute(87, "Class", "Row");
                builder.AddAttribute(88, "DataLabel", "Particular");
                // Math.Round uses banker's rounding by default, so 2.345 becomes 2.34 before
                // getNepaliFormat adds the grouping.
                builder.AddContent(89, getNepaliFormat(Math.Round(item.Amount, 2)));
                builder.CloseElement();

                builder.OpenElement(91, "td");
                builder.AddAttribute(92, "Class", "Row");
                builder.AddAttribute(93, "DataLabel", "IssuedAmount");
                builder.AddContent(94, ConvertNE.ConvertEToNWithDash(item.PaymentStartDate));
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            // The footer puts the label in the first column, leaves the second blank, places the
            // "Rs."-prefixed total under the Amount column, and leaves the fourth blank.
            builder.OpenElement(95, "tfoot");
            builder.OpenElement(96, "tr");
            builder.AddMarkupContent(97, "<td><b>Total:</b></td>");
            builder.AddMarkupContent(98, "<td><b></b></td>");
            builder.OpenElement(99, "td");
            builder.OpenElement(100, "b");
            builder.AddContent(101, "Rs.");
            builder.AddContent(102, getNepaliFormat(Math.Round(TotalAmount, 2)));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(104, "<td><b></b></td>");
            builder.CloseElement();
            builder.CloseElement();

            // Closes the table and then the PrintLoanDisbursment wrapper div.
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
