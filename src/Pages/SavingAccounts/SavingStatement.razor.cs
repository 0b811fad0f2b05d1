/*
 * Shows a saving account's statement in a MudBlazor dialog, lists its transactions for a date
 * range, and lets the user print them or export them to Excel. OnInitializedAsync evaluates the
 * permission policies, loads the first statement and reads the "OPDate" claim. The radio buttons
 * and date pickers only change FromDate and ToDate; nothing is fetched again until the View button
 * calls GetSavingStatement. The markup is built by hand in BuildRenderTree, and the helper methods
 * wrap their frames in regions so that their fixed sequence numbers do not clash.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using SelviNex.Application.Requests;
using SelviNex.Application.Responses.SavingList;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Client.Infrastructure.Managers.SavingList;
using SelviNex.Client.Shared.Components;
using SelviNex.Shared.Constants.Application;
using SelviNex.Shared.Settings;
using SelviNex.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Threading.Tasks;

namespace SelviNex.Client.Pages.SavingAccounts
{
    /// <summary>
    /// Rendering this component requires an authenticated user; the permission flags below are
    /// checked separately in OnInitializedAsync.
    /// </summary>
    [Authorize]
    public class SavingStatement : ComponentBase
    {
        /// <summary>
        /// The icon constants hold raw SVG path markup, which is passed as the Icon or StartIcon
        /// value of the MudBlazor buttons.
        /// </summary>
        private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        private const string PrintIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>";
        private const string ExcelIcon = "<path d=\"M13.92 2.4h-7.68c-1.060 0-1.92 0.86-1.92 1.920v0 15.36c0 1.060 0.86 1.92 1.92 1.92v0h11.52c1.060 0 1.92-0.86 1.92-1.92v0-11.52l-5.76-5.76zM15.648 19.68h-1.728l-1.92-3.264-1.92 3.264h-1.728l2.784-4.32-2.784-4.32h1.728l1.920 3.264 1.92-3.264h1.728l-2.784 4.32 2.784 4.32zM12.96 9.12v-5.28l5.28 5.28h-5.28z\"/>";
        private const string CancelIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm5 13.59L15.59 17 12 13.41 8.41 17 7 15.59 10.59 12 7 8.41 8.41 7 12 10.59 15.59 7 17 8.41 13.41 12 17 15.59z\"/>";

        /// <summary>
        /// Added as raw markup inside the printable div. It hides the PrintHeader block on screen
        /// and keeps table header cells sticky at the top while the container scrolls.
        /// </summary>
        private const string StatementStyles =
            "<style>" +
            "table { border-collapse: collapse; } " +
            "#PrintHeader { display: none; } " +
            ".Header { border: 1px solid #f1e8e8 !important; background-color: #1e88e5 !important; color: white; } " +
            ".Row { border: 1px solid #f1e8e8 !important; border-collapse: collapse !important; } " +
            "th, td { padding: 0.5rem; } " +
            "tfoot { background: #eee; } " +
            "th { position: sticky; top: 0; border-bottom: 2px solid #ccc; } " +
            ".td { position: sticky; bottom: 0; border-top: 2px solid #ccc; }" +
            "</style>";

        #region Permissions
        /// <summary>
        /// Filled once in OnInitializedAsync. Its claims give the permission checks and OPDate.
        /// </summary>
        private ClaimsPrincipal _currentUser;
        /// <summary>
        /// Each flag holds whether the current user passes the "SavingStatement.*" policy of the
        /// same name; the results are computed once, when the component is created.
        /// </summary>
        private bool _canCreateSavingStatement;
        private bool _canEditSavingStatement;
        private bool _canDeleteSavingStatement;
        private bool _canExportSavingStatement;
        private bool _canSearchSavingStatement;
        private bool _canMorePaySavingStatement;

        #endregion

        /// <summary>
        /// Column titles handed to PrintComponent for the printed header.
        /// </summary>
        public List<HeaderName> _headerNameList { get; set; } = new List<HeaderName>();

        /// <summary>
        /// Replaced as a whole by each fetch, never appended to, so it is an empty list rather than
        /// null after a failed request.
        /// </summary>
        List<SavingStatementResponse> SavingStatementList { get; set; } = new List<SavingStatementResponse>();

        /// <summary>
        /// While false, BuildDialogBody renders only a spinner and returns early.
        /// </summary>
        private bool _loaded;
        private decimal WithAmount;

        /// <summary>
        /// The default 30-day window ending today is the range used by the first fetch.
        /// </summary>
        DateTime FromDate = DateTime.Today.AddDays(-30);
        DateTime ToDate = DateTime.Today;
        /// <summary>
        /// Value of the "OPDate" claim, or null when the user has no such claim; CheckRadio parses
        /// it as the base date for both preset ranges.
        /// </summary>
        string OPDate;

        [Parameter]
        public string? AccountNo { get; set; }

        [Parameter]
        public string? AccountType { get; set; }

        [Parameter]
        public string? MemberId { get; set; }

        /// <summary>
        /// Supplied by the dialog service when this component is shown as a dialog; Cancle uses it
        /// to close that dialog.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }

        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private ISavingListManager savingListManager { get; set; }

        [Inject] private IStringLocalizer<SavingStatement> _localizer { get; set; }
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
        [Inject] private IAuthenticationManager _authenticationManager { get; set; }

        /// <summary>
        /// Selected preset range: 1 is the last 30 days, 2 is six months. CheckRadio treats any
        /// value other than 1 as the six-month range.
        /// </summary>
        public int Radio { get; set; }

        /// <summary>
        /// The permission checks run one after another, each awaiting its own policy evaluation,
        /// before any data is fetched.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _currentUser = await _authenticationManager.CurrentUser();
            _canCreateSavingStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "SavingStatement.Create")).Succeeded;
            _canEditSavingStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "SavingStatement.Edit")).Succeeded;
            _canDeleteSavingStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "SavingStatement.Delete")).Succeeded;
            _canExportSavingStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "SavingStatement.Export")).Succeeded;
            _canSearchSavingStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "SavingStatement.Search")).Succeeded;
            _canMorePaySavingStatement = (await _authorizationService.AuthorizeAsync(_currentUser, "SavingStatement.MorePay")).Succeeded;

            // The fetch runs before OPDate is read, so the first load covers the field defaults
            // based on DateTime.Today, not the OPDate-based ranges.
            await GetSavingStatement();
            Radio = 1;
            // SingleOrDefault gives null when the claim is missing and throws when the user
            // carries more than one "OPDate" claim.
            OPDate = _currentUser.Claims.Where(c => c.Type == "OPDate").Select(c => c.Value).SingleOrDefault();

            List<HeaderName> headerList = new()
            {
                new HeaderName() { Name = "Date" },
                new HeaderName() { Name = "Dr Amount" },
                new HeaderName() { Name = "Cr Amount" },
                new HeaderName() { Name = "Balance" },
                new HeaderName() { Name = "Particulars" }
                    };

            // Appended to the existing list, so the header names are added only on this one
            // initialization.
            _headerNameList.AddRange(headerList);
            // Set again here because the list of header names is only ready at this point;
            // GetSavingStatement already set the flag once.
            _loaded = true;

        }

        /// <summary>
        /// _loaded is cleared first so the spinner replaces the table while the request is pending.
        /// When the response has not succeeded, SavingStatementList is emptied and each server
        /// message is shown.
        /// </summary>
        public async Task GetSavingStatement()
        {
            _loaded = false;
            // Both dates are sent as DateTime.ToString() text, in the current culture's general
            // format, which includes the time part.
            var response = await savingListManager.GetAllSavingStatement(AccountNo, FromDate.ToString(), ToDate.ToString());
            if (response.Succeeded)
            {
                SavingStatementList = response.Data.ToList();
            }
            else
            {
                SavingStatementList = new List<SavingStatementResponse>();
                foreach (var message in response.Messages)
                {
                    _snackBar.Add(message, Severity.Error);
                }
            }

            _loaded = true;
        
    }

        /// <summary>
        /// Calls a page-level JavaScript function "Print" with the id of the hidden header block.
        /// Any exception from the call is swallowed, so a failed print shows no message.
        /// </summary>
        public async Task Print()
        {
            try { await JSRuntime.InvokeVoidAsync("Print", "PrintHeader"); }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Asks the server for an Excel workbook covering the current FromDate and ToDate, which
        /// may differ from the displayed rows if the dates were changed without pressing View. The
        /// bytes go to the JavaScript "Download" function.
        /// </summary>
        public async Task ExportToExcel()
        {
            var data = await savingListManager.ExportSavingStatementToExcelAsync(AccountNo, FromDate.ToString(), ToDate.ToString());

            await _jsRuntime.InvokeVoidAsync("Download", new
            {
                ByteArray = data,
                FileName = $"{"Saving Statement".ToLower()}_{DateTime.Now.ToString("ddMMyyyyHHmmss")}.xlsx",
                MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
            });
            // Shown after the JavaScript call has returned.
            _snackBar.Add("Saving Statement Exported", Severity.Success);
        }

        /// <summary>
        /// Closes the dialog without a result, so this only works while the component is hosted
        /// inside a MudDialog.
        /// </summary>
        public async Task Cancle()
        {
            MudDialog.Close();

        }

        /// <summary>
        /// Only sets the range and does not reload. The user must press View to see the new range.
        /// OPDate must hold text that DateTime.Parse accepts under the current culture, or the call
        /// throws.
        /// </summary>
        public async Task CheckRadio(int value)
        {
            if (value == 1)
            {

                // Option 1 ends on OPDate and starts 30 days before it.
                FromDate = DateTime.Parse(OPDate).AddDays(-30);
                ToDate = DateTime.Parse(OPDate);
            }
            else
            {
                // Option 2 goes back six calendar months. AddMonths clamps the day, so the 31st
                // becomes the 30th when the target month has 30 days.
                FromDate = DateTime.Parse(OPDate).AddMonths(-6);
                ToDate = DateTime.Parse(OPDate);
            }
        }

        /// <summary>
        /// Formats amounts with a group of three digits first and then groups of two. For example,
        /// 1234567.5 becomes 12,34,567.50, with the group separator taken from the ne-NP culture.
        /// </summary>
        string getNepaliFormat(decimal value)
        {
            // A new culture instance is built on every call, which means once for each amount
            // cell. It is not read-only, so its group sizes can be changed.
            var culture = new CultureInfo("ne-NP", false);
            culture.NumberFormat.CurrencyGroupSizes = new int[] { 3, 2 };
            culture.NumberFormat.NumberGroupSizes = new int[] { 3, 2 };
            // In a .NET custom format, the commas only turn grouping on. The group widths come
            // from NumberGroupSizes, not from where the commas sit in the pattern.
            return value.ToString("#,##,##0.00", culture.NumberFormat);
        }

        /// <summary>
        /// The outer dialog has its gutters off. Its content is a container limited to a height of
        /// 500px that scrolls vertically, and BuildDialogBody fills it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "Gutters", false);
            builder.AddAttribute(2, "DialogContent", (RenderFragment)(dialogContent =>
            {
                dialogContent.OpenComponent<MudContainer>(3);
                dialogContent.AddAttribute(4, "Style", "max-height:500px; overflow-y: scroll");
                dialogContent.AddAttribute(5, "ChildContent", (RenderFragment)BuildDialogBody);
                dialogContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The sequence numbers here and in BuildFilters are fixed constants, one for each position
        /// in the source. Blazor's diff matches frames by these numbers, so a new element needs a
        /// new number that is not used elsewhere.
        /// </summary>
        private void BuildDialogBody(RenderTreeBuilder builder)
        {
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

            // Title block holding the localized "Saving Statement" heading.
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "style", "width:60%;float:left");
            builder.OpenElement(14, "Legend");
            builder.OpenElement(15, "b");
            builder.AddContent(16, (string)_localizer["Saving Statement"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "style", "width:85%;float:left;");
            builder.OpenComponent<MudGrid>(20);
            builder.AddAttribute(21, "ChildContent", (RenderFragment)BuildFilters);
            builder.CloseComponent();
            builder.CloseElement();

            // Print, Export and Cancel icon buttons. Their region starts are spaced apart, though
            // each helper call numbers its own frames from zero inside its region.
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "style", "width:15%;float:right;top:0");
            builder.OpenComponent<MudChip<string>>(74);
            builder.AddAttribute(75, "ChildContent", (RenderFragment)(chip =>
            {
                AddIconButton(chip, 76, "Print", Print, PrintIcon, null);
                AddIconButton(chip, 83, "Export To Excel", ExportToExcel, ExcelIcon, null);
                AddIconButton(chip, 90, "Cancel", Cancle, CancelIcon, "button");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The container for printing. It holds the styles, the header that only appears in
            // print, and the table.
            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "id", "PrintSavingStatement");
            builder.AddAttribute(100, "style", "width:100%");
            // AddMarkupContent inserts the style block as unescaped HTML.
            builder.AddMarkupContent(101, StatementStyles);

            // The StatementStyles CSS hides this block on screen. Print passes its id to the
            // JavaScript "Print" function.
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "id", "PrintHeader");
            builder.OpenComponent<PrintComponent>(104);
            builder.AddAttribute(105, "HeaderNameList", _headerNameList);
            builder.AddAttribute(106, "AccountNo", AccountNo);
            builder.AddAttribute(107, "AccountType", AccountType);
            builder.AddAttribute(108, "Member", MemberId);
            builder.AddAttribute(109, "SavingStatementList", SavingStatementList);
            // The dates are converted to the dashed Nepali form with ConvertNE.ConvertEToNWithDash
            // before they reach the printed header.
            builder.AddAttribute(110, "FromDate", ConvertNE.ConvertEToNWithDash(FromDate));
            builder.AddAttribute(111, "ToDate", ConvertNE.ConvertEToNWithDash(ToDate));
            builder.AddAttribute(112, "ReportName", "Saving Statement Report");
            builder.CloseComponent();
            builder.CloseElement();

            // The pager in PagerContent pages through SavingStatementList in memory; each fetch
            // already loads the whole range.
            builder.OpenComponent<MudTable<SavingStatementResponse>>(114);
            builder.AddAttribute(115, "Items", SavingStatementList);
            builder.AddAttribute(116, "Hover", true);
            builder.AddAttribute(117, "Bordered", true);
            builder.AddAttribute(118, "Striped", true);
            builder.AddAttribute(119, "Dense", true);
            builder.AddAttribute(120, "FixedHeader", true);
            builder.AddAttribute(121, "HeaderContent", (RenderFragment)(header =>
            {
                AddHeaderCell(header, 122, "Date");
                AddHeaderCell(header, 129, "Particulars");
                AddHeaderCell(header, 136, "Dr Amount");
                AddHeaderCell(header, 143, "Cr Amount");
                AddHeaderCell(header, 150, "Balance");
            }));
            builder.AddAttribute(156, "RowTemplate", (RenderFragment<SavingStatementResponse>)(context => row =>
            {
                // SystemDate is shown as it arrives, without formatting.
                AddRowCell(row, 157, "DATE", context.SystemDate);
                AddRowCell(row, 163, "Particulars", context.Remarks);
                // The amount fields are strings. A null or empty value shows a blank cell. Any
                // other value is parsed with decimal.Parse under the current culture, which throws
                // on text it cannot read, and is then regrouped by getNepaliFormat.
                AddRowCell(row, 169, "DrAmount", string.IsNullOrEmpty(context.WithdrawAmount) ? "" : getNepaliFormat(decimal.Parse(context.WithdrawAmount)));
                AddRowCell(row, 175, "CrAmount", string.IsNullOrEmpty(context.DepositAmount) ? "" : getNepaliFormat(decimal.Parse(context.DepositAmount)));
                AddRowCell(row, 181, "Balance", string.IsNullOrEmpty(context.Balance) ? "" : getNepaliFormat(decimal.Parse(context.Balance)));
            }));
            builder.AddAttribute(186, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudTablePager>(187);
                pager.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Lays out the filter row: the preset radio group, the From and To pickers, and the View
        /// button.
        /// </summary>
        private void BuildFilters(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(22);
            builder.AddAttribute(23, "xs", 5);
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudRadioGroup<int>>(25);
                item.AddAttribute(26, "Value", Radio);
                // Value and ValueChanged are wired by hand, so the assignment keeps Radio in step
                // with the selection before CheckRadio recomputes the dates. The callback's
                // receiver is this component, so it renders again afterwards.
                item.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => CheckRadio(Radio = value)));
                item.AddAttribute(28, "ChildContent", (RenderFragment)(group =>
                {
                    group.OpenComponent<MudRadio<int>>(29);
                    group.AddAttribute(30, "Value", 1);
                    group.AddAttribute(31, "Color", Color.Primary);
                    group.AddAttribute(32, "Dense", true);
                    group.AddAttribute(33, "ChildContent", (RenderFragment)(radio => radio.AddContent(34, (string)_localizer["Last 30 Days"])));
                    group.CloseComponent();

                    group.OpenComponent<MudRadio<int>>(36);
                    group.AddAttribute(37, "Value", 2);
                    group.AddAttribute(38, "Color", Color.Primary);
                    group.AddAttribute(39, "Dense", false);
                    group.AddAttribute(40, "ChildContent", (RenderFragment)(radio => radio.AddContent(41, (string)_localizer["Since 6 Months"])));
                    group.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(43);
            builder.AddAttribute(44, "xs", 2);
            builder.AddAttribute(45, "Style", "margin-top:0.2%");
            builder.AddAttribute(46, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<NepaliDate>(47);
                // Only stores the picked date, converted back with
                // ConvertNE.convertNepaliToEnglish; the statement reloads when View is pressed.
                item.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, (string date) => { FromDate = ConvertNE.convertNepaliToEnglish(date); }));
                // The picker starts from FromDate, converted with ConvertNE.ConvertEToN.
                item.AddAttribute(49, "InitialValue", ConvertNE.ConvertEToN(FromDate).ToString());
                item.AddAttribute(50, "LabelName", "From Date");
                item.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(52);
            builder.AddAttribute(53, "xs", 2);
            builder.AddAttribute(54, "Style", "margin-top:0.2%");
            builder.AddAttribute(55, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<NepaliDate>(56);
                item.AddAttribute(57, "ValueChanged", EventCallback.Factory.Create<string>(this, (string date) => { ToDate = ConvertNE.convertNepaliToEnglish(date); }));
                item.AddAttribute(58, "InitialValue", ConvertNE.ConvertEToN(ToDate).ToString());
                item.AddAttribute(59, "LabelName", "To Date");
                item.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(61);
            builder.AddAttribute(62, "xs", 2);
            builder.AddAttribute(63, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudButton>(64);
                item.AddAttribute(65, "Variant", Variant.Filled);
                // View reloads the statement with whatever FromDate and ToDate hold at that
                // moment.
                item.AddAttribute(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GetSavingStatement));
                item.AddAttribute(67, "Color", Color.Primary);
                item.AddAttribute(68, "StartIcon", SearchIcon);
                item.AddAttribute(69, "ChildContent", (RenderFragment)(button => button.AddContent(70, "View")));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps the button in a region so its inner sequence numbers, starting at 0, are local to
        /// that region and do not clash between calls.
        /// </summary>
        private void AddIconButton(RenderTreeBuilder builder, int sequence, string title, Func<Task> onClick, string icon, string? cssClass)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudIconButton>(0);
            // The class attribute is only set when one is given; in this file that is the Cancel
            // button, which gets "button".
            if (cssClass != null)
            {
                builder.AddAttribute(1, "class", cssClass);
            }
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(3, "Color", Color.Primary);
            builder.AddAttribute(4, "Title", title);
            builder.AddAttribute(5, "Icon", icon);
            builder.AddAttribute(6, "Size", Size.Medium);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds one bold header cell from the localized text, using a region in the same way as
        /// AddIconButton.
        /// </summary>
        private void AddHeaderCell(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "Class", "Header");
            builder.AddAttribute(2, "style", "font-size:small");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenElement(4, "b");
                cell.AddContent(5, (string)_localizer[text]);
                cell.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The content is added as an object, so Blazor renders its string form. The cell's
        /// DataLabel gives the column name that MudTable shows in its small-screen layout.
        /// </summary>
        private void AddRowCell(RenderTreeBuilder builder, int sequence, string dataLabel, object? content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "Class", "Row");
            builder.AddAttribute(2, "DataLabel", dataLabel);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(cell => cell.AddContent(4, content)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

    }
}
