/*
 * Shows one loan's statement in a MudBlazor dialog, built in code instead of Razor markup. On
 * initialization it checks permission policies, starts the SignalR hub connection if needed,
 * fetches the statement rows by loan number and totals each amount column. Rendering waits on the
 * _loaded flag: a spinner shows until loading ends, then a title, a Print/Export/Cancel button
 * strip, a hidden print block and a ten-column table with a totals footer. Amount columns arrive
 * as strings and are parsed to decimal twice: once for the totals in GetLoanStatement and again
 * for each row cell.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Shared.Settings;
using System.Net.Http;
using System.Security.Claims;
using Microsoft.JSInterop;
using Blazored.SessionStorage;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using MudBlazor;
using Microsoft.AspNetCore.SignalR.Client;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Managers.LoanList;
using SelviNex.Client.Shared.Components;
using SelviNex.Application.Responses.LoanList;
using SelviNex.Application.Requests;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SelviNex.Client.Pages.LoanAccounts
{
    /// <summary>
    /// Only authenticated users may open the component; finer rights are checked by named policies
    /// during initialization.
    /// </summary>
    [Authorize]
    public class LoanStatement : ComponentBase
    {
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IStringLocalizer<LoanStatement> _localizer { get; set; }
        [Inject] private GlobalVariable _globalVariable { get; set; }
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
        /// <summary>
        /// Supplies both the statement rows and the Excel export, each keyed by LoanNo.
        /// </summary>
        [Inject] private ILoanListManager loanAccountManager { get; set; }
        [Inject] private IAuthenticationManager _authenticationManager { get; set; }

        /// <summary>
        /// Loan number used for fetching rows and for export, and passed to the print component.
        /// </summary>
        [Parameter]
        public string LoanNo { get; set; }

        /// <summary>
        /// Passed to the print component under the attribute name "Member"; not used for fetching.
        /// </summary>
        [Parameter]
        public string MemberId { get; set; }
        [Parameter]
        public string LoanType { get; set; }

        /// <summary>
        /// Cascaded by the dialog host; Cancle closes the dialog through it, so the component must
        /// be opened as a MudBlazor dialog.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
        /// <summary>
        /// Replaced in OnInitializedAsync by the result of TryInitialize, so the cascaded value is
        /// only its starting point.
        /// </summary>
        [CascadingParameter] private HubConnection HubConnection { get; set; }

        #region Permission
        /// <summary>
        /// Set from the authentication manager before any policy check, since every AuthorizeAsync
        /// call below evaluates this principal.
        /// </summary>
        private ClaimsPrincipal _currentUser;

        private bool _canCreateLoanStatement;

        private bool _canEditLoanStatement;

        private bool _canDeleteLoanStatement;

        private bool _canExportLoanStatement;

        private bool _canSearchLoanStatement;

        private bool _canMorePayLoanStatement;
        #endregion

        /// <summary>
        /// False until OnInitializedAsync finishes; BuildContainerContent shows a spinner instead
        /// of the table while it is false.
        /// </summary>
        private bool _loaded;

        /// <summary>
        /// Column captions handed to the print component; filled only after the statement has
        /// loaded.
        /// </summary>
        public List<HeaderName> _headerNameList { get; set; } = new List<HeaderName>();


        /// <summary>
        /// Rows bound to both the on-screen table and the print component; left as the empty list
        /// if the fetch fails.
        /// </summary>
        private List<LoanStatementResponse> LoantatementList { get; set; } = new();


        /// <summary>
        /// While the awaited calls below are pending, Blazor renders with _loaded still false, so
        /// the user sees the spinner.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Each check below evaluates one named policy against this user and keeps only whether
            // it succeeded.
            _currentUser = await _authenticationManager.CurrentUser();
            _canCreateLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanStatement.Create")).Succeeded;
            _canEditLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanStatement.Edit")).Succeeded;
            _canDeleteLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanStatement.Delete")).Succeeded;
            _canExportLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanStatement.Export")).Succeeded;
            _canSearchLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanStatement.Search")).Succeeded;
            _canMorePayLoanStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "LoanStatement.MorePay")).Succeeded;

            // The connection is started only when disconnected, because calling StartAsync on a
            // connection that is already started or connecting throws.
            HubConnection = HubConnection.TryInitialize(_navigationManager);

            if (HubConnection.State == HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }
            // Loading happens before the header list and the flag are set, so the table never
            // renders against a half-filled state.
            await GetLoanStatement();
            _headerNameList.AddRange(new List<HeaderName>()
            {
                new(){Name = "Date"},
                new(){Name = "Value Date"},
                new(){Name = "Particular"},
                new(){Name = "Issued Amount"},
                new(){Name = "Rebate"},
                new(){Name = "Principal"},
                new(){Name = "Interest"},
                new(){Name = "Fine"},
                new(){Name = "Others"},
                new(){Name = "Remaining"},
            });
            // Setting this last switches the next render from the spinner to the full statement.
            _loaded = true;
        }

        /// <summary>
        /// Running column totals filled by GetLoanStatement and shown in the table footer; they
        /// stay zero when the fetch fails.
        /// </summary>
        decimal IssuedAmount;
        decimal Rebate; 
        decimal Principal;
        decimal Interest; 
        decimal SCharge;
        decimal Balance; 
        decimal Remaining;
        decimal Fine;

        /// <summary>
        /// Fetches the rows for LoanNo and sums each amount column across them. The totals are
        /// zeroed first so that calling this again recomputes them instead of adding onto the
        /// previous sums.
        /// </summary>
        public async Task GetLoanStatement()
        {
            IssuedAmount = 0; Rebate = 0;
            Principal = 0; Interest = 0; SCharge = 0;
            Balance = 0; Remaining = 0; Fine = 0;
            // The response carries Succeeded and Data; on failure nothing is replaced and the
            // totals stay at zero.
            var response = await loanAccountManager.GetAllLoanStatement(LoanNo);
            if (response.Succeeded)
            {
                LoantatementList = response.Data.ToList();
                // Iterates a copy of the list. Each string is parsed with decimal.Parse using the
                // current culture, so a null, empty or non-numeric value throws and stops the
                // load. Example: IssuedAmount values "1000" and "500.50" give a total of 1500.50.
                LoantatementList.ToList().ForEach(X =>
                {
                    IssuedAmount = IssuedAmount + decimal.Parse(X.IssuedAmount);
                    Rebate = Rebate + decimal.Parse(X.rebate);
                    Principal = Principal + decimal.Parse(X.Principal);
                    Interest = Interest + decimal.Parse(X.Interest);
                    SCharge = SCharge + decimal.Parse(X.SCharge);
                    Balance = Balance + decimal.Parse(X.Balance);
                    Remaining = Remaining + decimal.Parse(X.Remaining);
                    Fine = Fine + decimal.Parse(X.Fine);
                });
            }
        }


        /// <summary>
        /// Asks the JavaScript function "Print" to act on the element with id PrintHeader; any
        /// exception from the interop call is swallowed, so a failed print leaves the dialog
        /// unchanged.
        /// </summary>
        public async Task Print()
        {
            try
            {
                await JSRuntime.InvokeVoidAsync("Print", "PrintHeader");
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Gets the exported workbook for LoanNo from the manager and passes it, with a file name
        /// and the xlsx MIME type, to the JavaScript "Download" function.
        /// </summary>
        public async Task ExportToExcel()
        {
            var base64 = await loanAccountManager.ExportLoanStatement(LoanNo);
            await _jsRuntime.InvokeVoidAsync("Download", new
            {
                ByteArray = base64,
                FileName = $"{"Loan Statement".ToLower()}_{System.DateTime.Now.ToString("ddMMyyyyHHmmss")}.xlsx",
                MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
            });
            // Runs only if both awaited calls above completed without throwing.
            _snackBar.Add("Loan Statement Exported", Severity.Success);
        }
        public async Task Cancle()
        {
            MudDialog.Close();
        }

        /// <summary>
        /// Formats an amount with the ne-NP culture's symbols but Indian-style grouping: three
        /// digits first, then pairs. A new CultureInfo is created on each call because its
        /// NumberFormat is writable; a read-only culture's format would throw when the group sizes
        /// are set. Example: 1234567.891 groups as 12|34|567 with two decimals 89, using that
        /// culture's separator characters.
        /// </summary>
        private string getNepaliFormat(decimal value)
        {
            NumberFormatInfo numberFormatInfo = new CultureInfo("ne-NP", false).NumberFormat;
            numberFormatInfo.CurrencyGroupSizes = new int[]
              {
                  3, 2
              };
            numberFormatInfo.NumberGroupSizes = new int[]
            {
                  3, 2
            };
            // The commas in the pattern only turn grouping on; the sizes {3, 2} set in the code
            // above decide where the separators fall, and a final size of 2 repeats for all higher
            // digits.
            return value.ToString("#,##,##0.00", numberFormatInfo);
        }

        /// <summary>
        /// SVG path markup passed as the Icon string of MudIconButton.
        /// </summary>
        private const string PrintIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>";
        private const string ExcelIcon = "<path d=\"M13.92 2.4h-7.68c-1.060 0-1.92 0.86-1.92 1.92v0 15.36c0 1.060 0.86 1.92 1.92 1.92v0h11.52c1.060 0 1.92-0.86 1.92-1.92v0-11.52l-5.76-5.76zM15.648 19.68h-1.728l-1.92-3.264-1.92 3.264h-1.728l2.784-4.32-2.784-4.32h1.728l1.92 3.264 1.92-3.264h1.728l-2.784 4.32 2.784 4.32zM12.96 9.12v-5.28l5.28 5.28h-5.28z\"/>";
        private const string CancelIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm5 13.59L15.59 17 12 13.41 8.41 17 7 15.59 10.59 12 7 8.41 8.41 7 12 10.59 15.59 7 17 8.41 13.41 12 17 15.59z\"/>";

        /// <summary>
        /// Injected as raw markup inside the print area. It hides #PrintHeader on screen, makes
        /// .Header1 cells sticky with a coloured background, and gives .Row cells their borders.
        /// </summary>
        private const string StatementStyle = "<style>\r\n                        .Header1 {\r\n                            /* Background color */\r\n                            background-color: #1e88e5;\r\n                            color: white !important;\r\n                            position: -webkit-sticky;\r\n                            position: sticky;\r\n                            text-align: left;\r\n                        }\r\n\r\n                        #PrintHeader {\r\n                            display: none;\r\n                        }\r\n\r\n                        th,\r\n                        td {\r\n                            padding: 0.5rem;\r\n                        }\r\n\r\n                        .Row {\r\n                            border: 1px solid #f1e8e8 !important;\r\n                            border-collapse: collapse !important;\r\n                        }\r\n                    </style>";

        /// <summary>
        /// Wraps everything in a MudDialog without gutters; the body goes into DialogContent as a
        /// MudContainer whose content is produced by BuildContainerContent.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "Gutters", false);
            builder.AddAttribute(2, "DialogContent", (RenderFragment)(dialogContent =>
            {
                dialogContent.OpenComponent<MudContainer>(0);
                // Caps the dialog body at 500px and scrolls the table within it.
                dialogContent.AddAttribute(1, "Style", "max-height:500px; overflow-y: scroll");
                dialogContent.AddAttribute(2, "ChildContent", (RenderFragment)BuildContainerContent);
                dialogContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders either the spinner and returns early, or the title, the toolbar, the hidden
        /// print block and the table. Sequence numbers are grouped by tens so each block keeps
        /// distinct, stable numbers for Blazor's diffing.
        /// </summary>
        private void BuildContainerContent(RenderTreeBuilder builder)
        {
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

            // Title block on the left with the localized caption in bold.
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "width:60%;float:left;font-size:small");
            builder.OpenElement(12, "Legend");
            builder.OpenElement(13, "b");
            builder.AddContent(14, _localizer["Loan Statement"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Toolbar on the right; each button is added through AddIconButton with its own region
            // sequence.
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "style", "width:15%;float:right");
            builder.OpenComponent<MudChip<string>>(22);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(chip =>
            {
                AddIconButton(chip, 0, "Print", PrintIcon, Print, null);
                AddIconButton(chip, 1, "Export To Excel", ExcelIcon, ExportToExcel, null);
                // Only this button gets a CSS class, so AddIconButton skips the class attribute
                // when it is passed null.
                AddIconButton(chip, 2, "Cancel", CancelIcon, Cancle, "button");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The PrintLoanStatement element holds the style block and the hidden print header, so
            // the CSS loads with the content it targets.
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "id", "PrintLoanStatement");
            builder.AddAttribute(32, "style", "width:100%;margin-top:-2%");
            builder.AddMarkupContent(33, StatementStyle);
            // Hidden by the style above; it renders only so that the Print interop call can find
            // it by id.
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "id", "PrintHeader");
            // Receives the same rows, header names and loan identifiers as the screen table, so
            // the printed report shows the same data.
            builder.OpenComponent<PrintComponent>(36);
            builder.AddAttribute(37, "LoanNo", LoanNo);
            builder.AddAttribute(38, "LoanType", LoanType);
            builder.AddAttribute(39, "HeaderNameList", _headerNameList);
            builder.AddAttribute(40, "Member", MemberId);
            builder.AddAttribute(41, "LoantatementList", LoantatementList);
            builder.AddAttribute(42, "ReportName", "Loan Statement Report");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // CustomHeader and CustomFooter let the two header rows and the totals row be supplied
            // as raw fragments instead of generated columns.
            builder.OpenComponent<MudTable<LoanStatementResponse>>(50);
            builder.AddAttribute(51, "Items", LoantatementList);
            builder.AddAttribute(52, "Style", "font-size:small");
            builder.AddAttribute(53, "Hover", true);
            builder.AddAttribute(54, "Bordered", true);
            builder.AddAttribute(55, "HeaderClass", "table-head-bordered");
            builder.AddAttribute(56, "FooterClass", "table-foot-bordered");
            builder.AddAttribute(57, "CustomHeader", true);
            builder.AddAttribute(58, "CustomFooter", true);
            builder.AddAttribute(59, "Dense", true);
            builder.AddAttribute(60, "Striped", true);
            builder.AddAttribute(61, "FixedHeader", true);
            builder.AddAttribute(62, "HeaderContent", (RenderFragment)BuildTableHeader);
            // MudTable calls this template once per item; the outer lambda takes the row item and
            // returns a fragment that fills its ten cells.
            builder.AddAttribute(63, "RowTemplate", (RenderFragment<LoanStatementResponse>)(context => row => BuildTableRow(row, context)));
            builder.AddAttribute(64, "FooterContent", (RenderFragment)BuildTableFooter);
            builder.AddAttribute(65, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudTablePager>(0);
                pager.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one MudIconButton inside its own region, so every call can reuse the inner sequence
        /// numbers 0 to 6 without clashing with its neighbours.
        /// </summary>
        private void AddIconButton(RenderTreeBuilder builder, int sequence, string title, string icon, Func<Task> onClick, string cssClass)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudIconButton>(0);
            if (cssClass != null)
            {
                builder.AddAttribute(1, "class", cssClass);
            }
            builder.AddAttribute(2, "Title", title);
            // Turns the Func<Task> into an EventCallback bound to this component, so Blazor
            // re-renders the component after the handler finishes.
            builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(4, "Color", Color.Primary);
            builder.AddAttribute(5, "Icon", icon);
            builder.AddAttribute(6, "Size", Size.Medium);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a two-row header over ten columns. Row one has three rowspan-2 cells, then spans
        /// of 2, 4 and 1 (3+2+4+1 = 10). Row two fills the spanned 2+4+1 = 7 columns with seven
        /// cells.
        /// </summary>
        private void BuildTableHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTHeadRow>(0);
            builder.AddAttribute(1, "Class", "header-centered");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(headerRow =>
            {
                // The spanning cells pass lower-case "class" and the second row passes "Class";
                // AddHeaderCell uses whichever name it is given as the attribute key for
                // "Header1".
                AddHeaderCell(headerRow, 0, "Date", "class", "rowspan", "2", true);
                AddHeaderCell(headerRow, 1, "Value Date", "class", "rowspan", "2", true);
                AddHeaderCell(headerRow, 2, "Particular", "class", "rowspan", "2", true);
                AddHeaderCell(headerRow, 3, "DrAmount", "class", "colspan", "2", false);
                AddHeaderCell(headerRow, 4, "CrAmount", "class", "colspan", "4", false);
                AddHeaderCell(headerRow, 5, "Remaining", "class", "colspan", "1", true);
            }));
            builder.CloseComponent();

            // A sequence number different from the first row's keeps the two header rows apart in
            // the diff.
            builder.OpenComponent<MudTHeadRow>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(headerRow =>
            {
                AddHeaderCell(headerRow, 0, "Issued Amount", "Class", null, null, true);
                AddHeaderCell(headerRow, 1, "Rebate", "Class", null, null, true);
                AddHeaderCell(headerRow, 2, "Principal", "Class", null, null, true);
                AddHeaderCell(headerRow, 3, "Interest", "Class", null, null, true);
                AddHeaderCell(headerRow, 4, "Fine", "Class", null, null, true);
                AddHeaderCell(headerRow, 5, "Others", "Class", null, null, true);
                AddHeaderCell(headerRow, 6, "Principle", "Class", null, null, true);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one header cell in its own region. The span attribute is added only when a name
        /// is given, and the caption is localized, in bold when requested.
        /// </summary>
        private void AddHeaderCell(RenderTreeBuilder builder, int sequence, string text, string classAttribute, string spanAttribute, string spanValue, bool bold)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTh>(0);
            if (spanAttribute != null)
            {
                builder.AddAttribute(1, spanAttribute, spanValue);
            }
            builder.AddAttribute(2, "style", "font-size:small");
            builder.AddAttribute(3, classAttribute, "Header1");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(cell =>
            {
                if (bold)
                {
                    cell.OpenElement(0, "b");
                    cell.AddContent(1, _localizer[text].Value);
                    cell.CloseElement();
                }
                else
                {
                    cell.AddContent(2, _localizer[text].Value);
                }
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Fills one body row with ten cells in the same column order as the header and footer. The
        /// two dates are parsed with DateTime.Parse before conversion, and each amount is parsed
        /// again and shown in Nepali grouping.
        /// </summary>
        private void BuildTableRow(RenderTreeBuilder builder, LoanStatementResponse context)
        {
            AddRowCell(builder, 0, "DATE", "width:10%", ConvertNE.ConvertEToNWithDash(DateTime.Parse(context.DATE)));
            AddRowCell(builder, 1, "ValueDate", "width:10%", ConvertNE.ConvertEToNWithDash(DateTime.Parse(context.ValueDate)));
            AddRowCell(builder, 2, "Particular", null, context.Particular);
            AddRowCell(builder, 3, "IssuedAmount", null, getNepaliFormat(decimal.Parse(context.IssuedAmount)));
            AddRowCell(builder, 4, "rebate", null, getNepaliFormat(decimal.Parse(context.rebate)));
            AddRowCell(builder, 5, "Principal", null, getNepaliFormat(decimal.Parse(context.Principal)));
            AddRowCell(builder, 6, "Interest", null, getNepaliFormat(decimal.Parse(context.Interest)));
            AddRowCell(builder, 7, "Fine", null, getNepaliFormat(decimal.Parse(context.Fine)));
            // SCharge fills the column captioned "Others", matching the footer's eighth amount
            // cell.
            AddRowCell(builder, 8, "SCharge", null, getNepaliFormat(decimal.Parse(context.SCharge)));
            AddRowCell(builder, 9, "Remaining", null, getNepaliFormat(decimal.Parse(context.Remaining)));
        }

        /// <summary>
        /// Builds one body cell in its own region. The width style is added only when given; the
        /// Row class picks up the borders from StatementStyle, and DataLabel labels the cell.
        /// </summary>
        private void AddRowCell(RenderTreeBuilder builder, int sequence, string dataLabel, string style, object content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            if (style != null)
            {
                builder.AddAttribute(1, "Style", style);
            }
            builder.AddAttribute(2, "Class", "Row");
            builder.AddAttribute(3, "DataLabel", dataLabel);
            // The content is captured as an object, so strings and converted dates are added the
            // same way.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, content)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Lays out ten footer cells to line up with the body: a bold "Total:" label, two empty
        /// bold cells under Value Date and Particular, then the seven running totals in the body's
        /// column order.
        /// </summary>
        private void BuildTableFooter(RenderTreeBuilder builder)
        {
            AddFooterMarkupCell(builder, 0, "<b>Total:</b>");
            AddFooterMarkupCell(builder, 1, "<b></b>");
            AddFooterMarkupCell(builder, 2, "<b></b>");
            AddFooterAmountCell(builder, 3, IssuedAmount);
            AddFooterAmountCell(builder, 4, Rebate);
            AddFooterAmountCell(builder, 5, Principal);
            AddFooterAmountCell(builder, 6, Interest);
            AddFooterAmountCell(builder, 7, Fine);
            AddFooterAmountCell(builder, 8, SCharge);
            AddFooterAmountCell(builder, 9, Remaining);
        }

        /// <summary>
        /// Adds a footer cell whose content is raw markup rather than escaped text.
        /// </summary>
        private void AddFooterMarkupCell(RenderTreeBuilder builder, int sequence, string markup)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cell => cell.AddMarkupContent(0, markup)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shows a total as the localized "Rs" text, a dot, then the grouped amount, all in bold.
        /// Example: 1500.5 appears as Rs, a dot, then 1,500.50 with the ne-NP separator characters.
        /// </summary>
        private void AddFooterAmountCell(RenderTreeBuilder builder, int sequence, decimal amount)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenElement(0, "b");
                cell.AddContent(1, _localizer["Rs"].Value);
                cell.AddContent(2, ".");
                cell.AddContent(3, getNepaliFormat(amount));
                cell.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
