/*
 * Shows a loan's repayment projection inside a MudBlazor dialog, with the markup built by hand in
 * BuildRenderTree rather than from Razor. OnInitializedAsync checks the user's LoanStatement
 * policies, starts the cascaded hub connection if it is disconnected, fetches the projection for
 * LoanNo through ILoanListManager and caches the column totals. It then sets _loaded, which
 * switches rendering from a spinner to the table. Each projection row becomes a table row whose
 * amounts are formatted by getNepaliFormat, and a footer shows the totals. A toolbar prints and
 * exports through JavaScript interop, and closes the dialog through the cascaded dialog instance.
 */
using SelviNex.Application.Requests;
using SelviNex.Application.Responses.Identity;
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
using SelviNex.Shared.Settings;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Threading.Tasks;
using Blazored.SessionStorage;
using Microsoft.Extensions.Options;
using System.Globalization;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Pages.LoanAccounts
{

    /// <summary>
    /// Applies ASP.NET Core authorization to this component when it is reached through routing.
    /// </summary>
    [Authorize]
    public class LoanProjection : ComponentBase
    {
        /// <summary>
        /// Supplies the column headers and the currency prefix. IStringLocalizer returns the key
        /// itself when no resource matches, so an untranslated header still shows its English text.
        /// </summary>
        [Inject] private IStringLocalizer<LoanProjection> _localizer { get; set; }
        [Inject] private GlobalVariable _globalVariable { get; set; }
        /// <summary>
        /// Resolves to the same JS runtime as JSRuntime further down. ExportToExcel uses this
        /// property, and Print uses the other one.
        /// </summary>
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
        /// Set once in OnInitializedAsync, before any policy check runs, because every
        /// AuthorizeAsync call evaluates against this principal.
        /// </summary>
        private ClaimsPrincipal _currentUser;
        /// <summary>
        /// Each flag records whether the current user passes the policy with the matching
        /// LoanStatement name. All of them are evaluated once, at initialization.
        /// </summary>
        private bool _canCreateLoanStatement;
        private bool _canEditLoanStatement;
        private bool _canDeleteLoanStatement;
        private bool _canExportLoanStatement;
        private bool _canSearchLoanStatement;
        private bool _canMorePayLoanStatement;
        /// <summary>
        /// Filled with six names after the projection loads and passed to PrintComponent as
        /// HeaderNameList. It is separate from ColumnHeaders, which labels the on-screen table.
        /// </summary>
        private List<HeaderName> _headerNameList { get; set; } = new List<HeaderName>();
        /// <summary>
        /// Stays false until OnInitializedAsync completes, and BuildDialogContent shows a spinner
        /// until then.
        /// </summary>
        private bool _loaded;
        private decimal IssuedAmount;
        private decimal Rebate;
        private decimal PrincipalReduction;
        private decimal Interest;
        private decimal SCharge;
        private decimal Balance;
        /// <summary>
        /// Footer totals computed in GetLoanProjection, so the render pass does not have to sum
        /// them again.
        /// </summary>
        decimal EMIAmount;
        decimal DueAmount;


        [Inject] private IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// Identifies the loan to fetch and export, and is also forwarded to PrintComponent along
        /// with MemberId and LoanType.
        /// </summary>
        [Parameter] public string LoanNo { get; set; }
        [Parameter] public string MemberId { get; set; }
        [Parameter] public string LoanType { get; set; }
        /// <summary>
        /// Cascaded by MudBlazor when the component is opened as a dialog. Cancle depends on it, so
        /// closing only works in that setting.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
        /// <summary>
        /// Replaced in OnInitializedAsync by the result of TryInitialize, so later code uses that
        /// returned connection rather than the cascaded value.
        /// </summary>
        [CascadingParameter] private HubConnection HubConnection { get; set; }
        [Inject] private ILoanListManager loanAccountManager { get; set; }
        /// <summary>
        /// Starts as an empty model, so PrintComponent and the table have an object to read if the
        /// fetch does not succeed.
        /// </summary>
        private LoanProjectionResponseModel loanProjection { get; set; } = new LoanProjectionResponseModel();
        /// <summary>
        /// The order matters here: permissions first, then the hub connection, then the data, and
        /// only then _loaded. This ordering means the first full render already has totals and
        /// print headers.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _currentUser = await _authenticationManager.CurrentUser();
            _canCreateLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanStatement.Create")).Succeeded;
            _canEditLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanStatement.Edit")).Succeeded;
            _canDeleteLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanStatement.Delete")).Succeeded;
            _canExportLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanStatement.Export")).Succeeded;
            _canSearchLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanStatement.Search")).Succeeded;
            _canMorePayLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanStatement.MorePay")).Succeeded;
            // The connection is started only when disconnected, because calling StartAsync on a
            // connection that is already connecting or connected would fail.
            HubConnection = HubConnection.TryInitialize(_navigationManager);
            if (HubConnection.State == HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }
            // Awaited before the header list is built and _loaded is set, so the spinner covers
            // the whole network fetch.
            await GetLoanProjection();
            var headernameList = new List<HeaderName>
                {
                 new HeaderName{Name="SN"},
                    new HeaderName{Name="Payment Date"},
                new HeaderName { Name = "EMI Amount" },
                new HeaderName { Name = "Interest" },
                new HeaderName { Name = "Principle Reduction" },
                new HeaderName { Name = "Due Amount" },
                };
            // AddRange appends to the list without clearing it first.
            _headerNameList.AddRange(headernameList);
            _loaded = true;
        }

        /// <summary>
        /// On success, replaces the model and sums three columns over loanProjectionList. For
        /// example, rows with PReduction values of 1000 and 1050 give a PrincipalReduction of 2050.
        /// </summary>
        public async Task GetLoanProjection()
        {
            // Zeroing first means a failed response leaves these two totals at zero instead of
            // keeping earlier sums.
            PrincipalReduction = 0;
            DueAmount = 0;
            var response = await loanAccountManager.GetLoanProjection(LoanNo);
            // When Succeeded is false, loanProjection keeps its previous value and no totals are
            // recomputed.
            if (response.Succeeded)
            {
                loanProjection = response.Data;
                PrincipalReduction = loanProjection.loanProjectionList.Sum(x => x.PReduction);
                DueAmount = loanProjection.loanProjectionList.Sum(x => x.Due);
                EMIAmount = loanProjection.loanProjectionList.Sum(x => x.EmiAmt);
            }
        }
        /// <summary>
        /// Calls the page's JavaScript Print function with the id of the hidden print header block.
        /// Any exception from the interop call is caught and dropped, so the dialog stays open
        /// without a message.
        /// </summary>
        public async Task Print()
        {
            try
            {
                await JSRuntime.InvokeVoidAsync("Print", "PrintHeader");
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Asks the manager for the exported workbook as base64 and hands it to the JavaScript
        /// Download function. The file name is the lower-cased report name, an underscore, and a
        /// timestamp formatted as day, month, four-digit year, 24-hour hours, minutes and seconds,
        /// with an .xlsx extension.
        /// </summary>
        public async Task ExportToExcel()
        {
            var base64 = await loanAccountManager.ExportLoanProjection(LoanNo);
            await _jsRuntime.InvokeVoidAsync("Download", new
            {
                ByteArray = base64,
                FileName = $"{"Loan Projection".ToLower()}_{DateTime.Now:ddMMyyyyHHmmss}.xlsx",
                MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            });
            // The success message is added after the interop call returns. An exception from the
            // manager or from Download skips it.
            _snackBar.Add("Loan Projection Exported", Severity.Success);
        }
        /// <summary>
        /// Closes the hosting dialog without returning a result.
        /// </summary>
        public async Task Cancle()
        {
            MudDialog.Close();
        }
        /// <summary>
        /// Formats an amount with South Asian digit grouping: the first group next to the decimal
        /// point has three digits, and every group after that has two. If the culture's group
        /// separator is a comma, 1234567.5 becomes 12,34,567.50.
        /// </summary>
        private string getNepaliFormat(decimal value)
        {
            // A CultureInfo built with its constructor has a writable NumberFormat, which is why
            // the group sizes can be set below. A shared read-only culture instance would throw on
            // assignment.
            var nepaliCulture = new CultureInfo("ne-NP", false);
            var formatInfo = nepaliCulture.NumberFormat;
            // Only NumberGroupSizes affects the custom pattern used below. The currency sizes are
            // set as well so both stay consistent.
            formatInfo.CurrencyGroupSizes = new int[] { 3, 2 };
            formatInfo.NumberGroupSizes = new int[] { 3, 2 };
            // The pattern forces two decimal places and at least one integer digit, so zero prints
            // as 0.00. The grouping comes from formatInfo, not from the commas in the pattern.
            return value.ToString("#,##,##0.00", formatInfo);
        }

        /// <summary>
        /// SVG path markup passed as the Icon of the toolbar buttons.
        /// </summary>
        private const string PrintIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>";
        private const string ExcelIcon = "<path d=\"M13.92 2.4h-7.68c-1.060 0-1.92 0.86-1.92 1.92v0 15.36c0 1.060 0.86 1.920 1.92 1.92v0h11.52c1.060 0 1.92-0.86 1.92-1.92v0-11.52l-5.76-5.76zM15.648 19.68h-1.728l-1.92-3.264-1.92 3.264h-1.728l2.784-4.32-2.784-4.32h1.728l1.92 3.264 1.92-3.264h1.728l-2.784 4.32 2.784 4.32zM12.96 9.12v-5.28l5.28 5.28h-5.28z\"/>";
        private const string CancelIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm5 13.59L15.59 17 12 13.41 8.41 17 7 15.59 10.59 12 7 8.41 8.41 7 12 10.59 15.59 7 17 8.41 13.41 12 17 15.59z\"/>";

        /// <summary>
        /// Styles injected into the dialog markup. Header1 gives the column headers a colored
        /// sticky look, and #PrintHeader is hidden so PrintComponent's output stays out of the
        /// on-screen view.
        /// </summary>
        private const string TableStyles =
            "<style>\n" +
            "    .Header1 {\n" +
            "        background-color: #1e88e5;\n" +
            "        color:white;\n" +
            "        position: -webkit-sticky;\n" +
            "        position: sticky;\n" +
            "    }\n" +
            "    #PrintHeader\n" +
            "    {\n" +
            "        display:none;\n" +
            "    }\n" +
            "    th,\n" +
            "    td {\n" +
            "        padding: 0.5rem;\n" +
            "    }\n" +
            "    .Row {\n" +
            "        border: 1px solid #f1e8e8 !important;\n" +
            "        border-collapse: collapse !important;\n" +
            "    }\n" +
            "</style>\n";

        /// <summary>
        /// Defines a fixed-header class; nothing in this component's markup applies it.
        /// </summary>
        private const string FixedHeaderStyles =
            "<style>\n" +
            "    .fixed-header {\n" +
            "        position: fixed;\n" +
            "        top: 0;\n" +
            "        width: 100%;\n" +
            "        z-index: 9999;\n" +
            "    }\n" +
            "</style>\n";

        /// <summary>
        /// Seven labels that match the seven cells written for each row and for the footer. Each
        /// label is also used as a localization key.
        /// </summary>
        private static readonly string[] ColumnHeaders =
        {
            "SN", "Payment Date", "Projection Date", "Installment Amount", "Interest", "Principle", "Balance"
        };

        /// <summary>
        /// Wraps everything in a MudDialog without gutters. The content goes in a MudContainer
        /// capped at 500px high with vertical scrolling, so long schedules scroll inside the
        /// dialog.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "Gutters", false);
            // Sequence numbers restart inside each RenderFragment lambda, because every fragment
            // has its own sequence space.
            builder.AddAttribute(2, "DialogContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<MudContainer>(3);
                dialogBuilder.AddAttribute(4, "Style", "max-height:500px; overflow-y: scroll");
                dialogBuilder.AddAttribute(5, "ChildContent", (RenderFragment)BuildDialogContent);
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits either the loading spinner or the full report. Sequence numbers are fixed per
        /// source position, so repeated passes through the loops reuse the same numbers, as Blazor
        /// diffing expects.
        /// </summary>
        private void BuildDialogContent(RenderTreeBuilder builder)
        {
            // The early return keeps the table code from running before the projection and totals
            // exist.
            if (!_loaded)
            {
                builder.OpenComponent<MudProgressCircular>(0);
                builder.AddAttribute(1, "Size", Size.Large);
                builder.AddAttribute(2, "style", "height:70px;width:70px;margin-top:22%;margin-left:38%");
                builder.AddAttribute(3, "Class", "align-content-center");
                builder.AddAttribute(4, "Color", Color.Primary);
                builder.AddAttribute(5, "Indeterminate", true);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "width:60%;float:left");
            builder.OpenElement(12, "Legend");
            builder.AddMarkupContent(13, "<b>Loan Projection</b>");
            builder.CloseElement();
            builder.CloseElement();

            // Holds the Print, Export and Cancel buttons built by BuildToolbar, grouped inside a
            // MudChip.
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "style", "width:28%;float:right");
            builder.OpenComponent<MudChip<string>>(22);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)BuildToolbar);
            builder.CloseComponent();
            builder.CloseElement();

            // This element, with id PrintLoanProjection, contains the styles, the hidden print
            // header and the table. It is closed by the last CloseElement in this method.
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "id", "PrintLoanProjection");
            builder.AddAttribute(32, "style", "width:100%;margin-top:-10%");
            builder.AddMarkupContent(33, TableStyles);
            builder.AddMarkupContent(34, FixedHeaderStyles);

            // The id PrintHeader is the same string Print passes to JavaScript, and the injected
            // styles hide it on screen.
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "id", "PrintHeader");
            builder.OpenComponent<PrintComponent>(42);
            builder.AddAttribute(43, "HeaderNameList", _headerNameList);
            builder.AddAttribute(44, "Member", MemberId);
            builder.AddAttribute(45, "LoanNo", LoanNo);
            builder.AddAttribute(46, "LoanType", LoanType);
            builder.AddAttribute(47, "LoanProjection", loanProjection);
            builder.AddAttribute(48, "ReportName", "Loan Projection Report");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(50, "table");
            builder.AddAttribute(51, "style", "width:100%;border-collapse:collapse !important;border: 1px solid #f1e8e8;overflow-x:scroll;white-space:nowrap");

            builder.OpenElement(52, "thead");
            builder.AddAttribute(53, "style", "overflow-x:scroll");
            builder.OpenElement(54, "tr");
            builder.AddAttribute(55, "style", "height:32px");
            // Writes one th per ColumnHeaders entry, each set to 20% width and styled with the
            // Header1 class.
            foreach (var header in ColumnHeaders)
            {
                builder.OpenElement(56, "th");
                builder.AddAttribute(57, "style", "width:20%");
                builder.AddAttribute(58, "class", "Header1");
                builder.OpenElement(59, "b");
                builder.AddContent(60, _localizer[header].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // Writes a tbody and a row for each projection item, with cells in the same order as
            // ColumnHeaders.
            foreach (var item in loanProjection.loanProjectionList)
            {
                builder.OpenElement(70, "tbody");
                builder.OpenElement(71, "tr");
                builder.AddAttribute(72, "style", "height:30px");

                builder.OpenElement(73, "td");
                builder.AddAttribute(74, "Class", "Row");
                builder.AddAttribute(75, "DataLabel", "Particular");
                builder.AddContent(76, item.Sn);
                builder.CloseElement();

                builder.OpenElement(77, "td");
                builder.AddAttribute(78, "Class", "Row");
                builder.AddAttribute(79, "DataLabel", "DATE");
                // The date string is parsed with DateTime.Parse under the current culture, so an
                // unparsable value throws during rendering. The parsed date then goes through
                // ConvertNE.ConvertEToNWithDash.
                builder.AddContent(80, ConvertNE.ConvertEToNWithDash(DateTime.Parse(item.PaymentDate)));
                builder.CloseElement();

                builder.OpenElement(81, "td");
                builder.AddAttribute(82, "Class", "Row");
                builder.AddAttribute(83, "DataLabel", "DATE");
                builder.AddContent(84, ConvertNE.ConvertEToNWithDash(DateTime.Parse(item.PayDate)));
                builder.CloseElement();

                builder.OpenElement(85, "td");
                builder.AddAttribute(86, "Class", "Row");
                builder.AddAttribute(87, "DataLabel", "Particular");
                // Amounts go through getNepaliFormat, which builds a new culture on every call,
                // once per amount cell.
                builder.AddContent(88, getNepaliFormat(item.EmiAmt));
                builder.CloseElement();

                builder.OpenElement(89, "td");
                builder.AddAttribute(90, "Class", "Row");
                builder.AddAttribute(91, "DataLabel", "IssuedAmount");
                builder.AddContent(92, getNepaliFormat(item.IntAmt));
                builder.CloseElement();

                builder.OpenElement(93, "td");
                builder.AddAttribute(94, "Class", "Row");
                builder.AddAttribute(95, "DataLabel", "rebate");
                builder.AddContent(96, getNepaliFormat(item.PReduction));
                builder.CloseElement();

                builder.OpenElement(97, "td");
                builder.AddAttribute(98, "Class", "Row");
                builder.AddAttribute(99, "DataLabel", "Principal");
                builder.AddContent(100, getNepaliFormat(item.Due));
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            // The footer fills seven cells: three blank or label cells line up with SN and the two
            // date columns, and four totals follow.
            builder.OpenElement(110, "tfoot");
            builder.OpenElement(111, "tr");
            builder.AddMarkupContent(112, "<td></td>");
            builder.AddMarkupContent(113, "<td><b>Total:</b></td>");
            builder.AddMarkupContent(114, "<td><b></b></td>");

            builder.OpenElement(115, "td");
            builder.OpenElement(116, "b");
            builder.AddContent(117, _localizer["Rs"].Value);
            builder.AddContent(118, ".");
            builder.AddContent(119, getNepaliFormat(EMIAmount));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(120, "td");
            builder.OpenElement(121, "b");
            builder.AddContent(122, _localizer["Rs"].Value);
            builder.AddContent(123, ". ");
            // The interest total is summed and rounded to two places on every render, while the
            // other totals come from the values cached in GetLoanProjection.
            builder.AddContent(124, getNepaliFormat(Math.Round(loanProjection.loanProjectionList.Sum(x => x.IntAmt), 2)));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(125, "td");
            builder.OpenElement(126, "b");
            builder.AddContent(127, _localizer["Rs"].Value);
            builder.AddContent(128, ".");
            builder.AddContent(129, getNepaliFormat(PrincipalReduction));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(130, "td");
            builder.OpenElement(131, "b");
            builder.AddContent(132, _localizer["Rs"].Value);
            builder.AddContent(133, ".");
            builder.AddContent(134, getNepaliFormat(DueAmount));
            builder.CloseElement();
            builder.CloseElement();

            // Closes, in order, the footer row, tfoot, table, and the PrintLoanProjection div.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the three icon buttons that sit inside the toolbar chip.
        /// </summary>
        private void BuildToolbar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIconButton>(0);
            // Creating the callback with this as the receiver makes the component re-render after
            // the handler finishes, just as a Razor @onclick would.
            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Print));
            builder.AddAttribute(2, "Color", Color.Primary);
            builder.AddAttribute(3, "Title", "Print");
            builder.AddAttribute(4, "Icon", PrintIcon);
            builder.AddAttribute(5, "Size", Size.Medium);
            builder.CloseComponent();

            builder.OpenComponent<MudIconButton>(10);
            builder.AddAttribute(11, "Title", "Export To Excel");
            builder.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToExcel));
            builder.AddAttribute(13, "Color", Color.Primary);
            builder.AddAttribute(14, "Icon", ExcelIcon);
            builder.AddAttribute(15, "Size", Size.Medium);
            builder.CloseComponent();

            builder.OpenComponent<MudIconButton>(20);
            builder.AddAttribute(21, "class", "button");
            builder.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancle));
            builder.AddAttribute(23, "Color", Color.Primary);
            builder.AddAttribute(24, "Title", "Cancel");
            builder.AddAttribute(25, "Icon", CancelIcon);
            builder.AddAttribute(26, "Size", Size.Medium);
            builder.CloseComponent();
        }
    }
}
