/*
 * Shows the details of one recovery slip, chosen by the BillNo route segment, as a summary line
 * and three tables: loans, the payment, and saving deposits. OnInitializedAsync first reads the
 * user's permissions. It then calls GetRecentTransDetails, which replaces the shared model and
 * numbers its saving accounts, starts the hub connection, fills the header lists, and sets _loaded
 * last. BuildRenderTree shows a spinner until _loaded is true, then renders from the model, using
 * AddHeaderRow and AddCell for every table and getNepaliFormat for money. The same model and
 * header lists also go to PrintComponent inside a hidden block whose id Print hands to a browser
 * function.
 */
using System.Net.Http;
using System.Security.Claims;
using Blazored.SessionStorage;
using MudBlazor;
using SelviNex.Shared.Wrapper;
using System.Collections.Generic;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Client.Infrastructure.Managers.Transaction;
using SelviNex.Client.Shared.Components;
using SelviNex.Client.Shared.Dialogs;
using SelviNex.Application.Requests.Identity;
using System;
using SelviNex.Client.Extensions;
using System.Linq;
using SelviNex.Application.Responses.Identity;
using SelviNex.Application.Responses.Transaction;
using SelviNex.Application.Requests;
using SelviNex.Shared.Settings;
using System.Threading.Tasks;
using System.Globalization;

namespace SelviNex.Client.Pages.RecentTransaction
{
    /// <summary>
    /// With the first route, BillNo stays empty, nothing is fetched, and the page renders the
    /// default model built by the field initializer.
    /// </summary>
    [Authorize]
    [Route("/RecentTransactionDetails")]
    [Route("/RecentTransactionDetails/{BillNo}")]


    public class RecentTransactionDetails : ComponentBase
    {
        [Inject] private IStringLocalizer<RecentTransactionDetails> _localizer { get; set; }

        [Inject] private GlobalVariable _globalVariable { get; set; }

        [Inject] private IJSRuntime JSRuntime { get; set; }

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
        /// <summary>
        /// Cascaded from a parent, but OnInitializedAsync replaces it with whatever TryInitialize
        /// returns before using it.
        /// </summary>
        [CascadingParameter] private HubConnection HubConnection { get; set; }
        [Inject] private IRecentTransactionManager recentTransactionManager { get; set; }

        
        /// <summary>
        /// These three lists are filled once in OnInitializedAsync and reach only PrintComponent;
        /// the on-screen tables pass their own column names straight to AddHeaderRow.
        /// </summary>
        public List<HeaderName> _headerNameList { get; set; } = new List<HeaderName>();
        public List<Header1> _headerNameList1 { get; set; } = new List<Header1>();
        public List<Header2> _headerNameList2 { get; set; } = new List<Header2>();

        //Getting List of Details from Server
        private RecentTransactionDetailsModel _RecentTransDetailsList { get; set; } = new RecentTransactionDetailsModel();

        
        /// <summary>
        /// Set once in OnInitializedAsync; each flag holds whether the matching RecentTransaction
        /// policy succeeded for the current user.
        /// </summary>
        private ClaimsPrincipal _currentUser;
        private bool _canCreateRecentTransDetails;
        private bool _canEditRecentTransDetails;
        private bool _canDeleteRecentTransDetails;
        private bool _canExportRecentTransDetails;
        private bool _canSearchRecentTransDetails;
        private bool _loaded;

        /// <summary>
        /// Bound from the second route; when it is null or empty, OnInitializedAsync skips the
        /// fetch.
        /// </summary>
        [Parameter] public string BillNo { get; set; }
       
        /// <summary>
        /// Sum of the saving balances from the last successful fetch, reset to zero at the start of
        /// each fetch.
        /// </summary>
        private decimal _totalAmount = 0;
        /// <summary>
        /// Moves up by one for each saving account that gets numbered, so after three accounts
        /// numbered from 1 it holds 4.
        /// </summary>
        public int serialNumber;
        protected override async Task OnInitializedAsync()
        {
            // Every policy check below runs against this principal, so it has to be loaded first.
            _currentUser = await _authenticationManager.CurrentUser();
            _canCreateRecentTransDetails = (await _authorizationService.AuthorizeAsync(_currentUser, "RecentTransaction.Create")).Succeeded;
            _canEditRecentTransDetails = (await _authorizationService.AuthorizeAsync(_currentUser, "RecentTransaction.Edit")).Succeeded;
            _canDeleteRecentTransDetails = (await _authorizationService.AuthorizeAsync(_currentUser, "RecentTransaction.Delete")).Succeeded;
            _canExportRecentTransDetails = (await _authorizationService.AuthorizeAsync(_currentUser, "RecentTransaction.Export")).Succeeded;
            _canSearchRecentTransDetails = (await _authorizationService.AuthorizeAsync(_currentUser, "RecentTransaction.Search")).Succeeded;
            // This must run before GetRecentTransDetails, because that method numbers the accounts
            // starting from serialNumber.
            serialNumber = 1;
            // The fetch runs before the hub start and header setup, and the spinner stays up
            // through all of them because _loaded is only set at the end.
            if (!string.IsNullOrEmpty(BillNo))
            {
                await GetRecentTransDetails(BillNo);
            }
            HubConnection = HubConnection.TryInitialize(_navigationManager);
            // HubConnection.StartAsync throws if the connection is not in the Disconnected state,
            // so it is only started from that state.
            if (HubConnection.State == HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }

          
            List<HeaderName> loanHeaders = new List<HeaderName>
            {
                new HeaderName { Name = "Loan Number" },
                new HeaderName { Name = "Loan Type" },
                new HeaderName { Name = "Previous Balance" },
                new HeaderName { Name = "Principal" },
                new HeaderName { Name = "Interest" },
                new HeaderName { Name = "Rate" },
                new HeaderName { Name = "Fine" },
                new HeaderName { Name = "Rebate" },
                new HeaderName { Name = "Remaining Balance" },
                new HeaderName { Name = "Next Principal" },
                new HeaderName { Name = "Next Interest" },
                new HeaderName { Name = "Next Payment Date" }
                
            };
            // AddRange appends, and each header list holds these entries once because
            // OnInitializedAsync runs once per component instance.
            _headerNameList.AddRange(loanHeaders);
            List<Header1> paymentHeaders = new List<Header1>
            {
                new Header1 { Name = "Payment Method" },
                new Header1 { Name = "Amount" }
            };
            _headerNameList1.AddRange(paymentHeaders);

            List<Header2> savingHeaders = new List<Header2>
            {
                new Header2 { Name = "Saving Deposit" },
                new Header2 { Name = "Amount" }
            };
            _headerNameList2.AddRange(savingHeaders);

            // Set last, so BuildRenderTree keeps showing the spinner until the fetch, the hub
            // start and the header lists are all done.
            _loaded = true;
        }
      

        //For Getting Details

        public async Task GetRecentTransDetails(string BillNo)
        {
            // Reset here so that fetching a second bill does not add to the first total;
            // serialNumber is not reset here. Example: balances 100, 250.50 and 49.50 leave
            // _totalAmount at 400.00.
            _totalAmount = 0;
            // The manager returns a result wrapper; only its Succeeded flag decides whether the
            // model is replaced.
            var response = await recentTransactionManager.GetRecentTransactionDetails(BillNo);
            if (response.Succeeded)
            {
                // The whole model is swapped, so the tables and PrintComponent show only this
                // bill's rows on the next render.
                _RecentTransDetailsList = response.Data;
                // Serial numbers carry on from the current value of the field, so the caller sets
                // serialNumber to 1 before the first fetch. The first saving account then gets SN 1, the
                // second SN 2, and so on.
                _RecentTransDetailsList.accountDetail.ForEach(x =>
                {
                    // Each balance is added to the total before its account gets a serial number.
                    _totalAmount +=Convert.ToDecimal(x.BALANCE);
                    x.SN = serialNumber;
                    serialNumber++;
                });
            }
            else
            {
                // On failure the model is left as it was, so the page keeps showing the earlier or
                // default data beneath this message.
                _snackBar.Add("Error While Fetching The Data", Severity.Error);
            }
        }
            

      
        //for printing Report
        public async Task Print()
        {
            try
            {
                // Calls a browser-side function named Print through JS interop, passing the id of
                // the hidden block that holds PrintComponent; any exception from the call is
                // caught and discarded, so a failed print shows no message.
                await JSRuntime.InvokeVoidAsync("Print", "PrintHeader");
            }
            catch (Exception)
            {

            };
        }

        //For Getting Amount Nepali Format
        private string getNepaliFormat(decimal value)
        {
            // A new culture object is built on every call with user overrides off; its
            // NumberFormat is writable, so the changes below affect only this call.
            var nfi = new System.Globalization.CultureInfo("ne-NP", false).NumberFormat;
            // Sizes {3, 2} put three digits in the group nearest the decimal point and two digits
            // in every group to the left of it.
            nfi.CurrencyGroupSizes = new[] { 3, 2 };
            nfi.NumberGroupSizes = new[] { 3, 2 };

            // In a .NET custom format the commas only switch grouping on; the group widths come
            // from nfi. Example: 1234567.891 gives 12,34,567.89 with a comma separator, and 0
            // gives 0.00 because of the 0 placeholders.
            return value.ToString("#,##,##0.00", nfi);
        }

        /// <summary>
        /// The #PrintHeader rule hides the print block on screen, and sticky thead keeps column
        /// headers in view while a table scrolls; the block is emitted as raw markup on every
        /// render.
        /// </summary>
        private const string PageStyles = "<style>\r\n            table {\r\n                border-collapse: collapse;\r\n            }\r\n\r\n            .Header {\r\n                border:1px solid #b1afaf  !important;\r\n                background-color: #1e88e5 !important;\r\n                color: white;\r\n                text-align:left;\r\n            }\r\n\r\n            #PrintHeader {\r\n                display: none;\r\n            }\r\n\r\n            .Row {\r\n               border:1px solid #b1afaf  !important;\r\n                border-collapse: collapse !important;\r\n                text-align:left !important;\r\n            }\r\n\r\n            th,\r\n            td {\r\n                padding: 0.5rem;\r\n            }\r\n\r\n            tfoot {\r\n                background: #eee;\r\n            }\r\n\r\n            thead {\r\n                position: sticky;\r\n                top: 0;\r\n                border-bottom: 2px solid #ccc;\r\n            }\r\n\r\n            tfoot {\r\n                position: sticky;\r\n                bottom: 0;\r\n                border-top: 2px solid #ccc;\r\n            }\r\n        </style>";

        /// <summary>
        /// SVG path markup, passed as the Icon of the print button.
        /// </summary>
        private const string PrintIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>";

        //Page layout
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per code position, as Blazor's diffing expects; numbers
            // inside loops repeat on each pass, which is allowed because each still belongs to a
            // single line.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "margin-top:3%");
            builder.OpenComponent<HeroTitle>(2);
            builder.AddAttribute(3, "Title", (string)_localizer["Recovery Slip Details."]);
            builder.CloseComponent();
            builder.CloseElement();

            // The title is rendered even while loading; returning here skips all the other content
            // until _loaded is true.
            if (!_loaded)
            {
                builder.OpenComponent<MudProgressCircular>(4);
                builder.AddAttribute(5, "Size", Size.Large);
                builder.AddAttribute(6, "style", "height:70px;width:70px;margin-top:22%;margin-left:38%");
                builder.AddAttribute(7, "Class", "align-content-center");
                builder.AddAttribute(8, "Color", Color.Primary);
                builder.AddAttribute(9, "Indeterminate", true);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "width:14%;float:right;margin-top:-3%");
            builder.OpenComponent<MudChip<string>>(12);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(chip =>
            {
                chip.OpenComponent<MudIconButton>(14);
                // The callback is bound to this component, so it re-renders after Print finishes.
                chip.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Print));
                chip.AddAttribute(16, "Color", Color.Primary);
                chip.AddAttribute(17, "Title", "Print");
                chip.AddAttribute(18, "Icon", PrintIcon);
                chip.AddAttribute(19, "Size", Size.Medium);
                chip.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // Wraps the summary, the print block and all three tables.
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "id", "PrintRecentTransactionDetils");
            builder.AddAttribute(22, "style", "width:100%");

            builder.OpenComponent<MudText>(23);
            builder.AddAttribute(24, "Style", "margin-top:5%");
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(text =>
            {
                text.OpenElement(26, "b");
                text.AddContent(27, "Payment Mode: ");
                text.AddContent(28, _RecentTransDetailsList.PaymentMode);
                text.CloseElement();
                // The &emsp; entities only space out the three summary fields on one line.
                text.AddMarkupContent(29, "&emsp;&emsp;&emsp;&emsp;&emsp;\r\n            ");
                text.OpenElement(30, "b");
                text.AddContent(31, "Amount:Rs.");
                text.AddContent(32, _RecentTransDetailsList.AMOUNT);
                text.CloseElement();
                text.AddMarkupContent(33, "&emsp;&emsp;&emsp;&emsp;&emsp;&emsp;\r\n            ");
                text.OpenElement(34, "b");
                text.AddContent(35, "Receipt Date: ");
                // RECEIPTDATE must be a string that DateTime.Parse accepts under the current
                // culture. The empty model (no bill, or a failed fetch) has none and shows none.
                text.AddContent(36, string.IsNullOrEmpty(_RecentTransDetailsList.RECEIPTDATE) ? "" : ConvertNE.ConvertEToNWithDash(DateTime.Parse(_RecentTransDetailsList.RECEIPTDATE)));
                text.CloseElement();
            }));
            builder.CloseComponent();

            // Emitted inside the content so that the Header and Row classes used by the tables
            // below are styled.
            builder.AddMarkupContent(37, PageStyles);

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "id", "PrintHeader");
            builder.OpenComponent<PrintComponent>(40);
            builder.AddAttribute(41, "HeaderNameList", _headerNameList);
            builder.AddAttribute(42, "HeaderNameList1", _headerNameList1);
            builder.AddAttribute(43, "HeaderNameList2", _headerNameList2);
            // PrintComponent receives the same model instance as the screen tables, so both always
            // show the same fetched data.
            builder.AddAttribute(44, "RecentTransDetailsList", _RecentTransDetailsList);
            builder.AddAttribute(45, "ReportName", "Recovery Slip Report");
            builder.CloseComponent();
            builder.CloseElement();

            //Loan table
            builder.OpenElement(46, "table");
            builder.AddAttribute(47, "id", "table");
            // display:block with overflow-x:auto and nowrap lets the twelve-column loan table
            // scroll sideways instead of wrapping its cells.
            builder.AddAttribute(48, "style", "width:100%;float:left;border-collapse:collapse !important;border: 1px solid #f1e8e8;overflow-x:auto;display:block;white-space:nowrap");
            AddHeaderRow(builder, "height:32px ;font-size:small",
                "Loan Number", "Loan Type", "Previous Balance", "Principal", "Interest", "Rate",
                "Fine", "Rebate", "Remaining Balance", "Next Principal", "Next Interest", "Next Payment Date");
            // Each loan gets its own tbody, and its cells are written in the same order as the
            // header names above, which is what lines them up under their headers.
            foreach (var item in _RecentTransDetailsList.TransactionDetails)
            {
                builder.OpenElement(49, "tbody");
                builder.OpenElement(50, "tr");
                builder.AddAttribute(51, "style", "height:10px");
                AddCell(builder, "text-align:center ;font-size:small", "Loan Number", item.Loanno);
                AddCell(builder, null, "Loan Type", item.LoanType);
                // Money columns go through getNepaliFormat, while Loan Number, Loan Type and Next
                // Payment Date are written as they come from the model.
                AddCell(builder, "text-align:right;font-size:small", "Previous Balance", getNepaliFormat(item.PreviousBalance));
                AddCell(builder, "text-align:right;font-size:small", "Principal", getNepaliFormat(item.Principal));
                AddCell(builder, null, "Interest", getNepaliFormat(item.Interest));
                AddCell(builder, null, "Rate", getNepaliFormat(item.Rate));
                AddCell(builder, null, "Fine", getNepaliFormat(item.Fine));
                AddCell(builder, "text-align:center", "Rebate", getNepaliFormat(item.rebate));
                AddCell(builder, null, "Remaining Balance", getNepaliFormat(item.RemainingBalance));
                AddCell(builder, "text-align:right;font-size:small", "Next Principal", getNepaliFormat(item.NextPrincipal));
                AddCell(builder, "text-align:right;font-size:small", "Next Interest", getNepaliFormat(item.NextInterest));
                AddCell(builder, null, "Next Payment Date", item.NextPaymentDate);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            //Payment table
            builder.OpenElement(52, "table");
            builder.AddAttribute(53, "id", "table");
            // A width of 49% floated left and 50% floated right puts the payment and saving tables
            // side by side.
            builder.AddAttribute(54, "style", "width:49%;float:left; border-collapse:collapse !important;border: 1px solid #f1e8e8;");
            AddHeaderRow(builder, "height:32px;font-size:small", "Payment Method", "Amount");
            builder.OpenElement(55, "tbody");
            builder.OpenElement(56, "tr");
            builder.AddAttribute(57, "style", "height:30px;font-size:small");
            AddCell(builder, "text-align:center", "Account Number", _RecentTransDetailsList.PaymentMode);
            // Math.Round on a decimal uses banker's rounding by default, so 10.125 becomes 10.12
            // before the two-decimal format is applied.
            AddCell(builder, "text-align:center", "Balance", getNepaliFormat(Math.Round(_RecentTransDetailsList.AMOUNT, 2)));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //Saving deposit table
            builder.OpenElement(58, "table");
            builder.AddAttribute(59, "id", "table");
            builder.AddAttribute(60, "style", "width:50%;float:right; border-collapse:collapse !important;border: 1px solid #f1e8e8;");
            AddHeaderRow(builder, "height:32px;font-size:small", "Saving Deposit", "Amount");
            // One row per saving account; the SN assigned in GetRecentTransDetails is not shown in
            // this table.
            foreach (var account in _RecentTransDetailsList.accountDetail)
            {
                builder.OpenElement(61, "tbody");
                builder.OpenElement(62, "tr");
                builder.AddAttribute(63, "style", "height:30px;font-size:small");
                AddCell(builder, "text-align:center", "Account Number", account.AccountNo);
                AddCell(builder, "text-align:center", "Balance", getNepaliFormat(Math.Round(account.BALANCE, 2)));
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        //Table head with localized column names
        private void AddHeaderRow(RenderTreeBuilder builder, string rowStyle, params string[] names)
        {
            // Sequence numbers 100 to 107 belong to this helper; every call reuses them, which
            // Blazor allows because each number stays tied to one line.
            builder.OpenElement(100, "thead");
            builder.OpenElement(101, "tr");
            builder.AddAttribute(102, "class", "Header");
            builder.AddAttribute(103, "style", rowStyle);
            foreach (var name in names)
            {
                builder.OpenElement(104, "th");
                builder.AddAttribute(105, "class", "Header");
                builder.OpenElement(106, "b");
                // Each name is used as a localizer key; when no resource matches, IStringLocalizer
                // returns the key itself, so the English name is shown.
                builder.AddContent(107, (string)_localizer[name]);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        //Table cell
        private static void AddCell(RenderTreeBuilder builder, string style, string dataLabel, object content)
        {
            builder.OpenElement(200, "td");
            // With a null style no style attribute is written, so the cell gets only the Row class
            // rules from PageStyles.
            if (style != null)
            {
                builder.AddAttribute(201, "style", style);
            }
            builder.AddAttribute(202, "Class", "Row");
            // On a plain td this is written as an ordinary HTML attribute carrying the column
            // name.
            builder.AddAttribute(203, "DataLabel", dataLabel);
            // AddContent renders the value's string form, and a null value leaves the cell empty.
            builder.AddContent(204, content);
            builder.CloseElement();
        }
    }
}
