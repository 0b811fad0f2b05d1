/*
 * A Blazor page built without markup that lists a member's recent transactions between two dates,
 * with print and Excel export. On start it checks the user's permissions and reads the user's type
 * from the claims. Type 3 users are fixed to their own branch and member and get an immediate
 * fetch. Other users pick a branch, which loads that branch's members for the member autocomplete,
 * and then press View. GetRecentTransaction fills _RecentTrans, which is shared by the on-screen
 * table, the hidden print block used by Print, and the numbering. The _loaded flag switches the
 * view between the spinner and the content.
 */
using AutoMapper;
using Blazored.FluentValidation;
using Blazored.SessionStorage;
using MudBlazor;
using SelviNex.Application.Requests;
using SelviNex.Application.Responses.ClientInfo;
using SelviNex.Application.Responses.Identity;
using SelviNex.Application.Responses.Transaction;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.ClientInfo;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Client.Infrastructure.Managers.Transaction;
using SelviNex.Shared.Constants.Application;
using SelviNex.Shared.Settings;
using SelviNex.Shared.Wrapper;  
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using SelviNex.Client.Infrastructure.Managers.Settings;
using System.Net.Http;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Web;
using SelviNex.Client.Shared.Components;
using SelviNex.Client.Shared.Dialogs;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using System.Linq;

namespace SelviNex.Client.Pages.RecentTransaction
{
    /// <summary>
    /// Only authorized users reach this page, at the RecoverySlip route. The UI comes from
    /// BuildRenderTree below rather than from a razor template, so sequence numbers and attribute
    /// names there must match the component parameters exactly.
    /// </summary>
    [Authorize]
    [Route("/RecoverySlip")]
    public class RecentTransaction : ComponentBase
    {
        #region For Displaying Page
        [Inject] private IStringLocalizer<RecentTransaction> _localizer { get; set; }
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
        /// The cascaded value is replaced in OnInitializedAsync by the result of TryInitialize, so
        /// what the cascade supplies is not used as-is.
        /// </summary>
        [CascadingParameter] private HubConnection HubConnection { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IClientInfoManager clientInfoManager { get; set; }
        [Inject] private IRecentTransactionManager recentTransactionManager { get; set; }

        /// <summary>
        /// Stays false until initialization ends and while a fetch is running. BuildRenderTree then
        /// shows only the title and a spinner, which also hides the View button so a second fetch
        /// can't start mid-request.
        /// </summary>
        private bool _loaded;
        private string BranchId;
        private string MemberId;
        /// <summary>
        /// Raw claim text, read with int.Parse in both initialization and rendering, so it must
        /// hold a number once OnInitializedAsync has run.
        /// </summary>
        private string UserTypeId;
        private bool DisableDropdown;
        private bool DisableTextBox;

        /// <summary>
        /// Column titles handed only to the print component. The on-screen table passes its own
        /// header texts in BuildRenderTree, so a column change has to be made in both places.
        /// </summary>
        public List<HeaderName> _headerNameList { get; set; } = new();

        //Permissions
        private bool _canCreateRecentTransaction;
        /// <summary>
        /// Each permission flag holds the Succeeded result of the matching policy check made once
        /// at start. A permission change takes effect only after the page reloads.
        /// </summary>
        private bool _canEditRecentTransaction;
        private bool _canDeleteRecentTransaction;
        private bool _canExportRecentTransaction;
        private bool _canSearchRecentTransaction;
        private ClaimsPrincipal _currentUser;
        /// <summary>
        /// Members of the selected branch. It is replaced only when GetMemberbyBranch gets a
        /// successful response, and it feeds both the autocomplete search and the id-to-name
        /// display.
        /// </summary>
        private List<MemberByBranchResponseModel> _memberListByBranch= new();

        #endregion
        /// <summary>
        /// Gregorian dates held internally. The date pickers show and return Nepali dates, which
        /// are converted at the boundary in both directions.
        /// </summary>
        private DateTime FromDate;
        private DateTime ToDate;
        /// <summary>
        /// Holds the last successful fetch and is shared by reference with the table and the print
        /// component. A failed fetch leaves the previous rows in place.
        /// </summary>
        private List<RecentTransactionResponse> _RecentTrans { get; set; } = new();

        #region for calling on component load

        /// <summary>
        /// The permission checks run before anything else because _currentUser, which they need, is
        /// set first. The type-based setup must finish before the first full render, since
        /// rendering parses UserTypeId.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            _currentUser = await _authenticationManager.CurrentUser();
            _canCreateRecentTransaction = (await _authorizationService.AuthorizeAsync(_currentUser, "RecentTransaction.Create")).Succeeded;
            _canEditRecentTransaction = (await _authorizationService.AuthorizeAsync(_currentUser, "RecentTransaction.Edit")).Succeeded;
            _canDeleteRecentTransaction = (await _authorizationService.AuthorizeAsync(_currentUser, "RecentTransaction.Delete")).Succeeded;
            _canExportRecentTransaction = (await _authorizationService.AuthorizeAsync(_currentUser, "RecentTransaction.Export")).Succeeded;
            _canSearchRecentTransaction = (await _authorizationService.AuthorizeAsync(_currentUser, "RecentTransaction.Search")).Succeeded;
            // Serial numbering starts at 1. GetRecentTransaction resets it again itself, so this
            // matters only until the first fetch.
            serialNumber = 1;



            // The default window is the last 30 days up to now. The date pickers start from these
            // values.
            FromDate = DateTime.Now.AddDays(-30);
            ToDate = DateTime.Now;
            // SingleOrDefault gives null when the claim is missing and throws if it appears twice.
            // The int.Parse calls that follow need exactly one numeric value.
            UserTypeId = _currentUser.Claims.Where(c => c.Type == "UserTypeId").Select(c => c.Value).SingleOrDefault();
            // Type 3 users are locked to the branch and client ids in their own claims. Both
            // pickers are disabled, and data loads right away because there is nothing for them to
            // choose.
            if (int.Parse(UserTypeId) == 3)
            {
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
                MemberId = _currentUser.Claims.Where(c => c.Type == "ClientId").Select(c => c.Value).SingleOrDefault();
                DisableDropdown = true;
                DisableTextBox= true;
                await GetRecentTransaction();
                

            }
            else if(int.Parse(UserTypeId) == 2)
            {
                // Type 2 users have their branch fixed from the claim but may still choose a
                // member. Only the dropdown is disabled, and MemberId stays null until a member is
                // picked.
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
                DisableDropdown= true;
            }
            else
            {
                // Any other user type may choose both branch and member freely.
                DisableDropdown = false;
                DisableTextBox = false;
            }


            // StartAsync runs only when the state is Disconnected, so a connection that is already
            // running or connecting is reused rather than started a second time.
            HubConnection = HubConnection.TryInitialize(_navigationManager);
            if (HubConnection.State == HubConnectionState.Disconnected)
                await HubConnection.StartAsync();

            
                       
            // Titles for the printed report, in print column order: SN, Date, Member Id, Bill
            // Number, Member Name.
            _headerNameList = new List<HeaderName>
            {
                new HeaderName
                {
                    Name = "SN"
                },
                new HeaderName
                {
                    Name = "Date"
                },
                new HeaderName
                {
                    Name = "Member Id"
                },
                new HeaderName
                {
                    Name = "Bill Number"
                },
                new HeaderName
                {
                    Name = "Member Name"
                },
                
            };


            // Setting this last shows the filters only after the claim-based locking above is in
            // place. For type 3 users the fetch has already set it to true earlier.
            _loaded = true;
        }

        #endregion

        /// <summary>
        /// A running counter used only while numbering rows in GetRecentTransaction. It ends one
        /// past the last SN assigned.
        /// </summary>
        public int serialNumber;

        /// <summary>
        /// Called at start for type 3 users and from the View button. It sends MemberId and the two
        /// dates, converted to Nepali slash text, to the transaction manager.
        /// </summary>
        public async Task GetRecentTransaction()
        {
            // serialNumber is reset before every fetch, so numbering restarts at 1 each time.
            serialNumber = 1;
            // Clearing the flag before the first await makes the render that follows the click
            // show the spinner while the request runs.
            _loaded = false;
            // Both bounds are converted separately. A FromDate later than ToDate is sent
            // unchanged; the page makes no check.
            var fromdate = ConvertNE.ConvertEToNWithSlash(FromDate);
            var todate = ConvertNE.ConvertEToNWithSlash(ToDate);

            // The converter returns a Nepali date as slash text. Splitting it and joining the
            // numbers again as yyyy/M/d drops leading zeros, so "2080/05/07" becomes "2080/5/7", and
            // that form is what the request sends. The parts are never read as a Gregorian date.
            fromdate = string.Join("/", fromdate.Split('/').Select(int.Parse));
            todate = string.Join("/", todate.Split('/').Select(int.Parse));

            // MemberId may be null for non-type-3 users who have not picked a member, and it is
            // passed through as-is.
            var response = await recentTransactionManager.GetRecentTransaction(MemberId, fromdate, todate);

            if (response.Succeeded)
            {
                _RecentTrans = response.Data.ToList();
                // The serial numbers are written onto the response objects themselves, so the
                // table and the print view show the same SN. The list copy only drives the loop.
                // Numbering starts at 1 because serialNumber is reset just above.
                _RecentTrans.ToList().ForEach(x =>
                {
                    x.SN = serialNumber;
                    serialNumber++;
                });
            }
            else
            {
                // On failure only this message appears. _RecentTrans keeps its previous rows, so
                // the table still shows the last good result.
                _snackBar.Add("Error While Fetching The Data", Severity.Error);
            }

            // Reset on both branches, so the page always leaves the spinner after a fetch.
            _loaded = true;
        }

        /// <summary>
        /// Prints by asking a JavaScript function named Print to act on the element with id
        /// PrintHeader. That element exists only while _RecentTrans has rows, because the table
        /// block renders it.
        /// </summary>
        public async Task Print()
        {
            try
            {
                // Any exception from the JavaScript call is caught and ignored, so a missing Print
                // function or element gives no message.
                await JSRuntime.InvokeVoidAsync("Print", "PrintHeader");
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Asks the server for an Excel file covering the same member and dates as the table, then
        /// hands the bytes to a JavaScript Download function to save.
        /// </summary>
        public async Task ExportToExcel()
        {
            // These dates are sent as the converter returns them. Unlike GetRecentTransaction,
            // they are not split and rejoined, so leading zeros stay in.
            var fromdate = ConvertNE.ConvertEToNWithSlash(FromDate);
            var todate = ConvertNE.ConvertEToNWithSlash(ToDate);
            
            var result=await recentTransactionManager.ExportToExcelAsync(MemberId,fromdate,todate);
            // The file name is the lowercase report name plus a ddMMyyyyHHmmss timestamp taken at
            // export time, so repeated exports get different names down to the second.
            await _jsRuntime.InvokeVoidAsync("Download", new
            {
                ByteArray = result,
                FileName = $"{"RecentTransactionList".ToLower()}_{DateTime.Now:ddMMyyyyHHmmss}.xlsx",
                MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
            });
            // Shown once the download call returns; the export result itself is not checked first.
            _snackBar.Add("Recent Transaction Exported", Severity.Success);
        }

        /// <summary>
        /// Runs when the branch dropdown changes. It stores the branch id and reloads the member
        /// list for the autocomplete.
        /// </summary>
        private async Task GetMemberbyBranch(string branchId)
        {
            BranchId = branchId;
            // The branch id arrives as text and must parse as an int, or int.Parse throws before
            // any request is made.
            var response=await clientInfoManager.GetMemberBranchId(int.Parse(BranchId));
            if (response.Succeeded)
            {
                // The list is replaced only on success. A failed lookup keeps the previous
                // branch's members offered in the autocomplete.
                _memberListByBranch = response.Data.ToList();
            }

        }

        /// <summary>
        /// The autocomplete's search callback. It filters the in-memory member list and returns
        /// member ids, which ToStringFunc then turns into names for display. The cancellation token
        /// is not used.
        /// </summary>
        private async Task<IEnumerable<string>> SearchMembers(string value, CancellationToken token)
        {
            // A short await, so the method yields before it filters.
            await Task.Delay(5);
            // Empty or null input returns every member id, so opening the box lists the whole
            // branch.
            if (string.IsNullOrEmpty(value))
                return _memberListByBranch.Select(x => x.MemberId);
            // Matches are by name substring, ignoring case. For example, typing "an" finds any
            // member whose name contains "AN", "an" or "An", and their ids are returned.
            return _memberListByBranch.Where(x => x.MemberName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).Select(x=>x.MemberId);
        }

        /// <summary>
        /// Builds the whole page by hand in this order: title, then either a spinner or the filter
        /// row, then the print and export buttons, then the print block and table when rows exist.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The local helpers use fixed sequence numbers. Blazor matches frames by sequence
            // within each builder, so repeated calls are diffed like loop iterations and don't
            // clash with the outer numbers.
            void AddSpinner(RenderTreeBuilder spinner)
            {
                spinner.OpenComponent<MudProgressCircular>(200);
                spinner.AddAttribute(201, "Size", Size.Large);
                spinner.AddAttribute(202, "style", "height:70px;width:70px;margin-top:22%;margin-left:38%");
                spinner.AddAttribute(203, "Class", "align-content-center");
                spinner.AddAttribute(204, "Color", Color.Primary);
                spinner.AddAttribute(205, "Indeterminate", true);
                spinner.CloseComponent();
            }

            // Wraps one filter control in a responsive grid cell, so every filter gets the same
            // width at each breakpoint.
            void AddFilterItem(RenderTreeBuilder row, RenderFragment content)
            {
                row.OpenComponent<MudItem>(210);
                row.AddAttribute(211, "Class", "col-lg-2 col-md-3 col-sm-6 mx-1 my-1");
                row.AddAttribute(212, "ChildContent", content);
                row.CloseComponent();
            }

            // Builds a bold, localized header cell. The text doubles as the localizer key, so a
            // missing translation shows the key itself.
            void AddHeaderCell(RenderTreeBuilder header, string text)
            {
                header.OpenComponent<MudTh>(220);
                header.AddAttribute(221, "Class", "Header");
                header.AddAttribute(222, "style", "font-size:small");
                header.AddAttribute(223, "ChildContent", (RenderFragment)(cell =>
                {
                    cell.OpenElement(224, "b");
                    cell.AddContent(225, _localizer[text].Value);
                    cell.CloseElement();
                }));
                header.CloseComponent();
            }

            // The DataLabel gives each cell its column name when the table collapses to a stacked
            // layout on small screens.
            void AddRowCell(RenderTreeBuilder row, string label, RenderFragment content)
            {
                row.OpenComponent<MudTd>(230);
                row.AddAttribute(231, "Class", "Row");
                row.AddAttribute(232, "DataLabel", label);
                row.AddAttribute(233, "ChildContent", content);
                row.CloseComponent();
            }

            // The title is drawn before the _loaded check, so it stays visible while the spinner
            // shows.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "margin-top:3%");
            builder.OpenComponent<MudText>(2);
            builder.AddAttribute(3, "Style", "font-family:'Nunito'; color:grey;font-size:18px;");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenElement(5, "b");
                title.AddContent(6, _localizer["Recovery Slip"].Value);
                title.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // Returning early skips the filters, buttons and table while loading. That is what
            // stops a second View click during a fetch.
            if (!_loaded)
            {
                AddSpinner(builder);
                return;
            }

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "width:100%;margin-top:1%");
            builder.OpenComponent<MudItem>(12);
            builder.AddAttribute(13, "Class", "col-12");
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(filters =>
            {
                filters.OpenElement(15, "div");
                filters.AddAttribute(16, "class", "row");
                // Type 3 users get no branch or member picker, only the date range, since both
                // values come from their claims.
                if (int.Parse(UserTypeId) != 3)
                {
                    AddFilterItem(filters, branch =>
                    {
                        branch.OpenComponent<GenericSelectDropDown>(17);
                        branch.AddAttribute(18, "Margin", Margin.Dense);
                        branch.AddAttribute(19, "Disabled", DisableDropdown);
                        branch.AddAttribute(20, "Variant", Variant.Outlined);
                        // The lambda sets BranchId and then calls GetMemberbyBranch, which sets it
                        // again. The member list is loaded only through this callback.
                        branch.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<string>(this, id => GetMemberbyBranch(BranchId = id)));
                        branch.AddAttribute(22, "LabelName", "Branch");
                        branch.AddAttribute(23, "TableName", "Branch");
                        // Seeds the dropdown with the branch taken from the claims for type 2
                        // users. For other users it starts as null.
                        branch.AddAttribute(24, "InitialValue", BranchId);
                        branch.CloseComponent();
                    });
                    AddFilterItem(filters, member =>
                    {
                        member.OpenComponent<MudAutocomplete<string>>(25);
                        member.AddAttribute(26, "Label", "Member");
                        member.AddAttribute(27, "Disabled", DisableTextBox);
                        // When the text is cleared, the selected value is reset as well, which
                        // sets MemberId back to null through ValueChanged.
                        member.AddAttribute(28, "ResetValueOnEmptyText", true);
                        member.AddAttribute(29, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<string>>>(SearchMembers));
                        member.AddAttribute(30, "Margin", Margin.Dense);
                        member.AddAttribute(31, "Variant", Variant.Outlined);
                        // The autocomplete stores member ids but shows names. An id not found in
                        // the current branch list shows as empty text.
                        member.AddAttribute(32, "ToStringFunc", new Func<string, string>(i => _memberListByBranch.FirstOrDefault(b => b.MemberId == i)?.MemberName ?? string.Empty));
                        member.AddAttribute(33, "OffsetY", true);
                        member.AddAttribute(34, "Value", MemberId);
                        // Picking a member only stores MemberId; nothing is fetched until View is
                        // pressed.
                        member.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<string>(this, selected => MemberId = selected));
                        member.CloseComponent();
                    });
                }
                AddFilterItem(filters, from =>
                {
                    from.OpenComponent<NepaliDate>(36);
                    // The picker works in Nepali dates, so FromDate is converted for display and
                    // each change is converted back to a Gregorian DateTime.
                    from.AddAttribute(37, "InitialValue", ConvertNE.ConvertEToN(FromDate).ToString());
                    from.AddAttribute(38, "ValueChanged", EventCallback.Factory.Create<string>(this, date => FromDate = ConvertNE.convertNepaliToEnglish(date)));
                    from.AddAttribute(39, "LabelName", "From Date");
                    from.CloseComponent();
                });
                AddFilterItem(filters, to =>
                {
                    to.OpenComponent<NepaliDate>(40);
                    to.AddAttribute(41, "InitialValue", ConvertNE.ConvertEToN(ToDate).ToString());
                    // The same two-way conversion as From Date. Changing either date doesn't fetch
                    // until View is pressed.
                    to.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<string>(this, date => ToDate = ConvertNE.convertNepaliToEnglish(date)));
                    to.AddAttribute(43, "LabelName", "To Date");
                    to.CloseComponent();
                });
                AddFilterItem(filters, view =>
                {
                    view.OpenComponent<MudButton>(44);
                    view.AddAttribute(45, "Variant", Variant.Filled);
                    view.AddAttribute(46, "StartIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M19,3H5C3.89,3,3,3.9,3,5v14c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.11,3,19,3z M19,19H5V7h14V19z M13.5,13 c0,0.83-0.67,1.5-1.5,1.5s-1.5-0.67-1.5-1.5c0-0.83,0.67-1.5,1.5-1.5S13.5,12.17,13.5,13z M12,9c-2.73,0-5.06,1.66-6,4 c0.94,2.34,3.27,4,6,4s5.06-1.66,6-4C17.06,10.66,14.73,9,12,9z M12,15.5c-1.38,0-2.5-1.12-2.5-2.5c0-1.38,1.12-2.5,2.5-2.5 c1.38,0,2.5,1.12,2.5,2.5C14.5,14.38,13.38,15.5,12,15.5z\"/></g>");
                    // View reruns GetRecentTransaction with whatever branch, member and dates are
                    // current.
                    view.AddAttribute(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(GetRecentTransaction)));
                    view.AddAttribute(48, "Style", "height:40px;background-color:#2B6777;color:white;");
                    view.AddAttribute(49, "ChildContent", (RenderFragment)(text => text.AddContent(50, _localizer["View"].Value)));
                    view.CloseComponent();
                });
                if (!_loaded)
                {
                    AddSpinner(filters);
                }
                filters.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "d-flex justify-content-end");
            builder.OpenComponent<MudChip<string>>(53);
            builder.AddAttribute(54, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudIconButton>(55);
                actions.AddAttribute(56, "class", "button");
                // Print and Export both use the current MemberId and dates, so they reflect what
                // is selected even if View wasn't pressed after a change.
                actions.AddAttribute(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Print)));
                actions.AddAttribute(58, "Color", Color.Primary);
                actions.AddAttribute(59, "Title", "Print");
                actions.AddAttribute(60, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>");
                actions.AddAttribute(61, "Size", Size.Medium);
                actions.CloseComponent();

                actions.OpenComponent<MudIconButton>(62);
                actions.AddAttribute(63, "class", "button");
                actions.AddAttribute(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ExportToExcel)));
                actions.AddAttribute(65, "Title", "Export To Excel");
                actions.AddAttribute(66, "Color", Color.Primary);
                actions.AddAttribute(67, "Icon", "<path d=\"M13.92 2.4h-7.68c-1.060 0-1.92 0.86-1.92 1.92v0 15.36c0 1.060 0.86 1.92 1.92 1.92v0h11.52c1.060 0 1.92-0.86 1.92-1.92v0-11.52l-5.76-5.76zM15.648 19.68h-1.728l-1.92-3.264-1.92 3.264h-1.728l2.784-4.32-2.784-4.32h1.728l1.92 3.264 1.92-3.264h1.728l-2.784 4.32 2.784 4.32zM12.96 9.12v-5.28l5.28 5.28h-5.28z\"/>");
                actions.AddAttribute(68, "Size", Size.Medium);
                actions.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(69, "<br>");

            // With no rows, neither the table nor the hidden print block renders, so Print then
            // finds no PrintHeader element.
            if (_RecentTrans.Count >= 1)
            {
                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "id", "PrintRecentTransaction");
                builder.AddAttribute(72, "class", "PrintLoanAccount");
                builder.AddAttribute(73, "style", "width:100%;margin-top:-2%");
                builder.AddMarkupContent(74,
                    "<style>\r\n" +
                    "table { border-collapse: collapse; }\r\n" +
                    "#PrintHeader { display: none; }\r\n" +
                    ".Header { border: 1px solid #b1afaf; background-color: #2B6777 !important; color: white !important; text-align: left !important; }\r\n" +
                    ".Row { border: 1px solid #b1afaf; border-collapse: collapse !important; text-align: left !important; }\r\n" +
                    "thead { position: sticky; top: 0; border-bottom: 2px solid #ccc; }\r\n" +
                    "th, td { padding: 0.5rem; }\r\n" +
                    "</style>");

                builder.OpenElement(75, "div");
                builder.AddAttribute(76, "id", "PrintHeader");
                // The print view receives the same _RecentTrans list as the table, so its SN
                // values match those assigned during the fetch.
                builder.OpenComponent<PrintComponent>(77);
                builder.AddAttribute(78, "HeaderNameList", _headerNameList);
                builder.AddAttribute(79, "RecentTrans", _RecentTrans);
                builder.AddAttribute(80, "Member", MemberId);
                builder.AddAttribute(81, "ReportName", "Recent Transaction Report");
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenComponent<MudTable<RecentTransactionResponse>>(82);
                builder.AddAttribute(83, "Style", "margin-left:-11px;font-size:small");
                builder.AddAttribute(84, "Items", _RecentTrans);
                builder.AddAttribute(85, "Hover", true);
                builder.AddAttribute(86, "Height", "fit-content");
                builder.AddAttribute(87, "Dense", true);
                builder.AddAttribute(88, "Bordered", true);
                builder.AddAttribute(89, "Striped", true);
                builder.AddAttribute(90, "FixedHeader", true);
                // The on-screen headers are passed here, separately from _headerNameList. "Member
                // ID" and "Name" differ from the print titles "Member Id" and "Member Name".
                builder.AddAttribute(91, "HeaderContent", (RenderFragment)(header =>
                {
                    AddHeaderCell(header, "SN");
                    AddHeaderCell(header, "Date");
                    AddHeaderCell(header, "Member ID");
                    AddHeaderCell(header, "Bill Number");
                    AddHeaderCell(header, "Name");
                }));
                // Each row shows the SN written during the fetch, so the numbering follows the
                // server's order, not any sorting done in the table.
                builder.AddAttribute(92, "RowTemplate", (RenderFragment<RecentTransactionResponse>)(context => row =>
                {
                    AddRowCell(row, "SN", cell => cell.AddContent(93, context.SN));
                    AddRowCell(row, "Date", cell => cell.AddContent(94, context.Date));
                    AddRowCell(row, "Member ID", cell => cell.AddContent(95, context.MemberId));
                    AddRowCell(row, "Bill Number", cell =>
                    {
                        cell.OpenComponent<MudLink>(96);
                        // The bill number links to its detail page by putting BillNo straight into
                        // the path.
                        cell.AddAttribute(97, "Href", "/RecentTransactionDetails/" + context.BillNo);
                        cell.AddAttribute(98, "ChildContent", (RenderFragment)(link => link.AddContent(99, context.BillNo)));
                        cell.CloseComponent();
                    });
                    AddRowCell(row, "Name", cell => cell.AddContent(100, context.Name));
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
        }
    }
}
