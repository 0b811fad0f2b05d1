/*
 * A Blazor dialog that collects a member's bank account details, optionally checks them against a
 * bank validation service, and saves them. Initialization loads the bank list, reads the match
 * threshold, starts the hub connection and fills branch and member from the user's claims
 * according to the user type. Saving takes two phases driven by _confirmValidation: the first
 * valid submit runs the check and switches the dialog to a confirmation message, and the second
 * compares the match percentage with the threshold and saves. Cancel during confirmation returns
 * to the form instead of closing. The render tree is built by hand, with AddItem and AddTextField
 * placing each grid field.
 */
using Blazored.FluentValidation;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using SelviNex.Application.Requests.Identity;
using SelviNex.Application.Requests.MemberBank;
using SelviNex.Application.Responses.BankDetails;
using SelviNex.Application.Responses.ClientInfo;
using SelviNex.Application.Responses.StaticVariable;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Managers.BankDetails;
using SelviNex.Client.Infrastructure.Managers.ClientInfo;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Settings.StaticVariable;
using SelviNex.Client.Shared.Components;
using SelviNex.Shared.Constants.Permission;
using SelviNex.Shared.Wrapper;
using System.Linq.Expressions;
using System.Security.Claims;

namespace SelviNex.Client.Pages.MemberBankSetup
{
    /// <summary>
    /// The dialog edits the memberBank parameter in place; an Id of 0 means a new record, and any
    /// other Id shows the Update title and a read-only Id field.
    /// </summary>
    [Authorize]
    public class AddEditMemberBankSetup : ComponentBase
    {
        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree; Validated calls through
        /// it.
        /// </summary>
        private FluentValidationValidator _fluentValidationValidator;

        bool resetValueOnEmptyText;
        private ClaimsPrincipal _currentUser;
        /// <summary>
        /// Kept as text and parsed with int.Parse where needed; it comes from the BranchId claim,
        /// the branch dropdown or the memberBank parameter, depending on user type.
        /// </summary>
        private string BranchId;
        private string MemberId;
        /// <summary>
        /// True only for user type 2, which fixes the branch dropdown to the branch in that user's
        /// claim.
        /// </summary>
        private bool DisableDropdown;
        private string UserTypeId;
        /// <summary>
        /// Parsed from the UserTypeId claim; the value 3 hides the branch and member selectors
        /// because both come from claims.
        /// </summary>
        private int UserType;
        /// <summary>
        /// While true, BuildDialogActions shows a spinner instead of the buttons.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Phase flag: false shows the form and makes submit run the bank check; true shows the
        /// confirmation text and makes submit save.
        /// </summary>
        private bool _confirmValidation;
        /// <summary>
        /// MatchPercentage is the name match from the last check. MatchThreshold is read from
        /// BANK_VALIDATION_THRESHOLD, and a save is refused when the match falls below it.
        /// </summary>
        private decimal MatchPercentage, MatchThreshold;

        [Inject] private IStringLocalizer<AddEditMemberBankSetup> _localizer { get; set; }
        [Inject] private SelviNex.Shared.Settings.GlobalVariable _globalVariable { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private ISessionStorageService _sessionStorage { get; set; }
        [Inject] private SelviNex.Client.Infrastructure.Managers.Identity.Users.IUserManager _userManager { get; set; }
        [Inject] private SelviNex.Client.Infrastructure.Managers.Preferences.ClientPreferenceManager _clientPreferenceManager { get; set; }
        [Inject] private SelviNex.Client.Infrastructure.Managers.Interceptors.IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private SelviNex.Client.Infrastructure.Authentication.HrStateProvider _stateProvider { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private IBankDetailsManager BankSetupManager { get; set; }
        [Inject] private IClientInfoManager clientInfoManager { get; set; }
        [Inject] private SelviNex.Client.Infrastructure.Managers.Identity.Account.IAccountManager _accountManager { get; set; }
        [Inject] private SelviNex.Client.Infrastructure.Managers.Identity.Authentication.IAuthenticationManager _authenticationManager { get; set; }
        [Inject] private IStaticVariableManager StaticVariableManager { get; set; }

        //We prepare a list of Banks that will be selected from the autocomplete.
        private List<GetBankList> _bankSetup = new();

        /// <summary>
        /// Refilled by GetMemberbyBranch whenever a branch is picked; SearchMembers and the member
        /// ToStringFunc read from it.
        /// </summary>
        private List<MemberByBranchResponseModel> _memberListByBranch { get; set; } = new();

        /// <summary>
        /// Bound to the EditForm and sent unchanged to both the validity check and the save call.
        /// </summary>
        [Parameter]
        public MemberBankDetailsRequest memberBank { get; set; }  = new();

        private AccountValidationResponseModel accValModel { get; set; } = new();
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
        /// <summary>
        /// Replaced in OnInitializedAsync by the result of TryInitialize, so the cascaded value
        /// only serves as the starting point.
        /// </summary>
        [CascadingParameter] private HubConnection HubConnection { get; set; }
        /// <summary>
        /// Runs every rule set each time it is read; the submit buttons read it on each render to
        /// set Disabled.
        /// </summary>
        private bool Validated => _fluentValidationValidator.Validate(options => options.IncludeAllRuleSets());
        /// <summary>
        /// The first Cancel in the confirmation phase only clears the flag, so the form reappears
        /// for editing. A Cancel from the form phase closes the dialog.
        /// </summary>
        public void Cancel()
        {
            if (_confirmValidation)
            {
                _confirmValidation = false;
                return;
            }
            MudDialog.Cancel();
        }
        /// <summary>
        /// Runs on each valid submit of the EditForm. Phase one checks the bank details and stores
        /// MatchPercentage. Phase two, or phase one when checking is switched off, compares the
        /// percentage with the threshold and saves. Every exit path clears _loading before
        /// returning.
        /// </summary>
        private async Task SaveAsync()
        {
            try
            {
                // int.Parse throws when BranchId is null or not numeric; the catch below turns
                // that into a snackbar message.
                memberBank.BranchId = int.Parse(BranchId);
                // Looked up from the loaded bank list; the result is null when no bank is selected
                // or the id is not in the list, and an empty code skips the remote check.
                memberBank.ConnectIPSBankCode = _bankSetup.Where(x => x.BankId == memberBank.BankId).Select(x => x.BankCode).FirstOrDefault();
                // This first test fires only when all four fields are null. Otherwise the checks
                // below run in order and report the first missing field, treating both null and
                // empty text as missing.
                if (memberBank.AccountHolderName == null && memberBank.AccountNumber == null && memberBank.BankId==null && memberBank.BankBranch==null)
                {
                     _snackBar.Add("Please Fill Up The Form Correctly !", Severity.Error);
                    return;
                }
                else if (memberBank.AccountHolderName == null || memberBank.AccountHolderName == "")
                {
                    _snackBar.Add("Account Holder's Name Required !", Severity.Error);
                    return;
                }
                else if (memberBank.AccountNumber == null || memberBank.AccountNumber == "")
                {
                    _snackBar.Add("AccountNumber Required !", Severity.Error);
                    return;
                }
                else if(memberBank.BankId == null||memberBank.BankId==0)
                {
                    _snackBar.Add("Please Select Bank", Severity.Error);
                    return;
                }
                else if (memberBank.BankBranch == null || memberBank.BankBranch=="")
                {
                    _snackBar.Add("BankBranch Name Required !", Severity.Error);
                    return;
                }
                _loading = true;

                // Phase one. A failed remote check returns with the flag still false, so the next
                // submit checks again.
                if (!_confirmValidation)
                {
                    // The CHECK_BANK_VALIDATION static variable turns the remote check on when its
                    // value is "1".
                    var checkBankValid = await StaticVariableManager.GetByNameAsync("CHECK_BANK_VALIDATION");
                    AccValDynamicResponse<AccountValidationResponseModel> response = new();
                    // Skips the remote call when checking is off or the bank has no code, and
                    // builds a local response with a 100% match, so that the threshold is always
                    // met.
                    if (checkBankValid.Data.Value != "1" || string.IsNullOrEmpty(checkBankValid.Data.Value) || string.IsNullOrEmpty(memberBank.ConnectIPSBankCode))
                    {
                        response = new AccValDynamicResponse<AccountValidationResponseModel>()
                        {
                            Messages = "Success",  Succeeded = true, Data = new AccountValidationResponseModel()
                            {
                                NameMatchPercentage = 100, 
                                AccountNumber = memberBank.AccountNumber,
                                MobileNumber = "", 
                                AccountName = memberBank.AccountHolderName
                            }

                        };
                        // The flag is now true. With checking off, the code falls through to the
                        // save block below in this same submit. With checking on but no bank code,
                        // it returns at the next test, so the dialog shows the "cannot be
                        // verified" prompt and the next submit saves.
                        MatchPercentage = response.Data.NameMatchPercentage;
                        _confirmValidation = true;
                        _loading = false;
                        if (string.IsNullOrEmpty(memberBank.ConnectIPSBankCode) && checkBankValid.Data.Value == "1")
                        {
                            return;
                        }
                    }
                    else
                    {
                        // On success, the percentage is kept and the method returns, so the dialog
                        // re-renders with the match prompt. On failure, the service message is
                        // shown and the form stays in phase one.
                        response = await BankSetupManager.CheckBankValidity(memberBank);
                        _loading = false;
                        if (response.Succeeded)
                        {
                            MatchPercentage = response.Data.NameMatchPercentage;
                            _confirmValidation = true;
                            return;
                        }
                        _snackBar.Add(response.Messages, Severity.Error);
                        return;
                    }
                }

                // Reached in phase two, or in phase one when checking is switched off.
                _loading = false;
                if (_confirmValidation)
                {
                    // Example: with a threshold of 80 and a match of 75, the save is refused.
                    if (MatchPercentage < MatchThreshold)
                    {
                        _snackBar.Add("The match did not meet threshold. Please verify and try again.", Severity.Error);
                        // Returns to phase one so the user can correct the details and run the
                        // check again.
                        _confirmValidation = false;
                        return;
                    }
                    _loading = true;
                    // The buttons stay hidden behind the spinner until the save call returns.
                    var result = await BankSetupManager.SaveMemberBankDetails(memberBank);
                    _loading = false;
                    if (result.Succeeded)
                    {
                        _snackBar.Add("Bank Added Successfully", Severity.Success);
                        MudDialog.Close();
                    }
                    else
                    {
                        // Here Messages is a collection and each entry gets its own snackbar,
                        // whereas the validation response carries a single message string.
                        foreach (var message in result.Messages)
                        {
                            _snackBar.Add(message, Severity.Error);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Covers parse failures and failed calls alike; _confirmValidation keeps whatever
                // value it had when the exception was thrown.
                _loading = false;
                _snackBar.Add(e.Message, Severity.Error);
            }
        }

        /// <summary>
        /// The list is replaced only on success. After a failure it stays empty, so the bank search
        /// offers nothing and the bank code lookup in SaveAsync yields null.
        /// </summary>
        private async Task GetBankList()
        {
            var result = await BankSetupManager.GetBankList();
            if (result.Succeeded)
            {
                _bankSetup = result.Data.ToList();
            }
        }

        /// <summary>
        /// Runs in this order: user, banks, hub connection, threshold, then the claim-based fields.
        /// MatchThreshold is parsed with decimal.Parse under the current culture.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _currentUser = await _authenticationManager.CurrentUser();
            await GetBankList();

            // StartAsync is called only when the connection is disconnected, so an already running
            // connection is not started twice.
            HubConnection = HubConnection.TryInitialize(_navigationManager);
            var thresholdSetting = await StaticVariableManager.GetByNameAsync("BANK_VALIDATION_THRESHOLD");
            MatchThreshold = decimal.Parse(thresholdSetting.Data.Value.ToString());
            if (HubConnection.State == HubConnectionState.Disconnected)
            {
                await HubConnection.StartAsync();
            }

            // SingleOrDefault throws if the claim appears more than once. A missing claim gives
            // null, which int.Parse rejects.
            UserTypeId = _currentUser.Claims.Where(c => c.Type == "UserTypeId").Select(c => c.Value).SingleOrDefault();
            UserType = int.Parse(UserTypeId);
            // Type 3 takes both branch and member from the claims and hides both selectors. Type 2
            // takes only the branch and locks the dropdown. Any other type keeps the values passed
            // in memberBank.
            if (int.Parse(UserTypeId) == 3)
            {
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
                MemberId = _currentUser.Claims.Where(c => c.Type == "ClientId").Select(c => c.Value).SingleOrDefault();
                memberBank.BranchId = Int32.Parse(BranchId);
                memberBank.MemberId = MemberId;
            }
            else if (int.Parse(UserTypeId) == 2)
            {
                BranchId = _currentUser.Claims.Where(c => c.Type == "BranchId").Select(c => c.Value).SingleOrDefault();
                memberBank.BranchId = Int32.Parse(BranchId);
                DisableDropdown = true;
            }
            else
            {
                BranchId = memberBank.BranchId.ToString();
                MemberId = memberBank.MemberId;
            }
            
        }
        /// <summary>
        /// The short delay makes the method asynchronous for MudAutocomplete. Empty text returns
        /// every bank id; otherwise the search is a case-insensitive substring match on BankName,
        /// so "ank" matches any name containing "Bank". Ids are returned, and the autocomplete
        /// turns them back into names through ToStringFunc.
        /// </summary>
        private async Task<IEnumerable<int?>> SearchBank(string value, CancellationToken token)
        {
            await Task.Delay(5);
            if (string.IsNullOrEmpty(value))
                return _bankSetup.Select(x => x.BankId);
            return _bankSetup.Where(x => x.BankName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).Select(x => x.BankId);
        }

        /// <summary>
        /// The parameter hides the field of the same name; the caller assigns the field before
        /// calling. The member list is replaced only on success, so after a failed call the
        /// previous branch's members remain.
        /// </summary>
        private async Task GetMemberbyBranch(string BranchId)
        {
            memberBank.BranchId = Int32.Parse(BranchId);
            var result = await clientInfoManager.GetMemberBranchId(Int32.Parse(BranchId));
            if (result.Succeeded)
            {
                _memberListByBranch = result.Data.ToList();
            }
        }

        /// <summary>
        /// Follows the same pattern as SearchBank, matching on MemberName and returning MemberId
        /// values.
        /// </summary>
        private async Task<IEnumerable<string>> SearchMembers(string value, CancellationToken token)
        {
            await Task.Delay(5);

            // if text is null or empty, show complete list
            if (string.IsNullOrEmpty(value))
                return _memberListByBranch.Select(x => x.MemberId);
            return _memberListByBranch.Where(x => x.MemberName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).Select(x => x.MemberId);
        }

        /// <summary>
        /// EditForm calls SaveAsync only when the FluentValidationValidator inside it passes.
        /// Sequence numbers are fixed constants for each position in the code, so each frame keeps
        /// the same number from render to render and Blazor can diff them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", memberBank);
            builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveAsync));
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<FluentValidationValidator>(4);
                form.AddComponentReferenceCapture(5, value => _fluentValidationValidator = (FluentValidationValidator)value);
                form.CloseComponent();

                form.OpenComponent<MudBlazor.MudDialog>(7);
                form.AddAttribute(8, "TitleContent", (RenderFragment)BuildTitle);
                form.AddAttribute(25, "DialogContent", (RenderFragment)BuildDialogContent);
                form.AddAttribute(121, "DialogActions", (RenderFragment)BuildDialogActions);
                form.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The two branches use different sequence ranges, 9–16 for Add and 17–24 for Update, so
        /// the frames for a new record and an edited record never share numbers.
        /// </summary>
        private void BuildTitle(RenderTreeBuilder title)
        {
            if (memberBank.Id == 0)
            {
                title.OpenComponent<MudText>(9);
                title.AddAttribute(10, "Typo", Typo.h6);
                title.AddAttribute(11, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenComponent<MudIcon>(12);
                    text.AddAttribute(13, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                    text.AddAttribute(14, "Class", "mr-3 mb-n1");
                    text.CloseComponent();
                    text.AddContent(16, _localizer["Add Member Bank"].Value);
                }));
                title.CloseComponent();
                return;
            }
            title.OpenComponent<MudText>(17);
            title.AddAttribute(18, "Typo", Typo.h6);
            title.AddAttribute(19, "ChildContent", (RenderFragment)(text =>
            {
                text.OpenComponent<MudIcon>(20);
                text.AddAttribute(21, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\" x=\"0\"/></g><g><g><g><path d=\"M21,10.12h-6.78l2.74-2.82c-2.73-2.7-7.15-2.8-9.88-0.1c-2.73,2.71-2.73,7.08,0,9.79s7.15,2.71,9.88,0 C18.32,15.65,19,14.08,19,12.1h2c0,1.98-0.88,4.55-2.64,6.29c-3.51,3.48-9.21,3.48-12.72,0c-3.5-3.47-3.53-9.11-0.02-12.58 s9.14-3.47,12.65,0L21,3V10.12z M12.5,8v4.25l3.5,2.08l-0.72,1.21L11,13V8H12.5z\"/></g></g></g>");
                text.AddAttribute(22, "Class", "mr-3 mb-n1");
                text.CloseComponent();
                text.AddContent(24, _localizer["Update Member Bank"].Value);
            }));
            title.CloseComponent();
        }

        /// <summary>
        /// Shows one of three states: the form in phase one, a save-anyway prompt when the bank has
        /// no code, or the rounded match percentage. Math.Round uses banker's rounding here, so
        /// 72.5 shows as 72 and 73.5 as 74.
        /// </summary>
        private void BuildDialogContent(RenderTreeBuilder content)
        {
            if (!_confirmValidation)
            {
                content.OpenComponent<MudGrid>(26);
                content.AddAttribute(27, "ChildContent", (RenderFragment)BuildFormFields);
                content.CloseComponent();
                return;
            }
            if (string.IsNullOrEmpty(memberBank.ConnectIPSBankCode))
            {
                content.OpenComponent<MudInputLabel>(113);
                content.AddAttribute(114, "ChildContent", (RenderFragment)(label =>
                    label.AddContent(115, "The provided Bank cannot be verified, do you wish to save anyway?")));
                content.CloseComponent();
                return;
            }
            content.OpenComponent<MudInputLabel>(116);
            content.AddAttribute(117, "ChildContent", (RenderFragment)(label =>
            {
                label.AddContent(118, "The provided bank details matched ");
                label.AddContent(119, Math.Round(MatchPercentage, 0));
                label.AddContent(120, " %. Do you wish to Continue?");
            }));
            content.CloseComponent();
        }

        /// <summary>
        /// The Id field appears only when editing, and the branch and member selectors only for
        /// users whose type is not 3.
        /// </summary>
        private void BuildFormFields(RenderTreeBuilder grid)
        {
            if (memberBank.Id != 0)
            {
                AddItem(grid, 28, item =>
                {
                    item.OpenComponent<MudTextField<int>>(32);
                    item.AddAttribute(33, "Disabled", true);
                    item.AddAttribute(34, "For", (Expression<Func<int>>)(() => memberBank.Id));
                    item.AddAttribute(35, "Label", _localizer["Id"].Value);
                    item.AddAttribute(36, "Value", memberBank.Id);
                    item.AddAttribute(37, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => memberBank.Id = value));
                    item.CloseComponent();
                });
            }
            if (UserType != 3)
            {
                AddItem(grid, 38, item =>
                {
                    item.OpenComponent<GenericSelectDropDown>(42);
                    item.AddAttribute(43, "Margin", Margin.Dense);
                    item.AddAttribute(44, "Disabled", DisableDropdown);
                    item.AddAttribute(45, "Variant", Variant.Outlined);
                    // The lambda stores the chosen id in BranchId and returns the task from
                    // GetMemberbyBranch. EventCallback awaits that task, then re-renders with the
                    // new member list.
                    item.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<string>(this, (string id) => GetMemberbyBranch(BranchId = id)));
                    item.AddAttribute(47, "LabelName", "Branch");
                    item.AddAttribute(48, "TableName", "Branch");
                    item.AddAttribute(49, "InitialValue", BranchId);
                    item.CloseComponent();
                });
                AddItem(grid, 51, item =>
                {
                    item.OpenComponent<MudAutocomplete<string>>(55);
                    item.AddAttribute(56, "Label", "Member");
                    item.AddAttribute(57, "ResetValueOnEmptyText", true);
                    item.AddAttribute(58, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<string>>>(SearchMembers));
                    item.AddAttribute(59, "Margin", Margin.Dense);
                    item.AddAttribute(60, "Variant", Variant.Outlined);
                    // Shows an empty string for a member id that is not in the current branch's
                    // list, for example after the branch changes.
                    item.AddAttribute(61, "ToStringFunc", new Func<string, string>(id => _memberListByBranch.FirstOrDefault(m => m.MemberId == id)?.MemberName ?? string.Empty));
                    item.AddAttribute(62, "Value", memberBank.MemberId);
                    item.AddAttribute(63, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => memberBank.MemberId = value));
                    item.CloseComponent();
                });
            }
            // AddItem takes four sequence numbers and AddTextField seven, so 64 and 68 here, 76
            // and 80 next, and so on, keep every field in its own range.
            AddItem(grid, 64, item => AddTextField(item, 68, () => memberBank.AccountHolderName, _localizer["Account Holder Name"].Value,
                memberBank.AccountHolderName, value => memberBank.AccountHolderName = value));
            AddItem(grid, 76, item => AddTextField(item, 80, () => memberBank.AccountNumber, _localizer["Account Number"].Value,
                memberBank.AccountNumber, value => memberBank.AccountNumber = value));
            AddItem(grid, 88, item =>
            {
                item.OpenComponent<MudAutocomplete<int?>>(92);
                item.AddAttribute(93, "Label", "Bank");
                item.AddAttribute(94, "ResetValueOnEmptyText", true);
                item.AddAttribute(95, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<int?>>>(SearchBank));
                item.AddAttribute(96, "Margin", Margin.Dense);
                item.AddAttribute(97, "Variant", Variant.Outlined);
                // Shows an empty string when the id is null or not among the loaded banks.
                item.AddAttribute(98, "ToStringFunc", new Func<int?, string>(id => _bankSetup.FirstOrDefault(b => b.BankId == id)?.BankName ?? string.Empty));
                item.AddAttribute(99, "Value", memberBank.BankId);
                item.AddAttribute(100, "ValueChanged", EventCallback.Factory.Create<int?>(this, (int? value) => memberBank.BankId = value));
                item.CloseComponent();
            });
            AddItem(grid, 102, item => AddTextField(item, 106, () => memberBank.BankBranch, _localizer["Bank Branch"].Value,
                memberBank.BankBranch, value => memberBank.BankBranch = value));
        }

        /// <summary>
        /// While _loading is true the buttons are replaced by a spinner, so no second submit or
        /// cancel is possible during the bank check or the save.
        /// </summary>
        private void BuildDialogActions(RenderTreeBuilder actions)
        {
            if (_loading)
            {
                actions.OpenComponent<MudInputLabel>(122);
                actions.AddAttribute(123, "ChildContent", (RenderFragment)(label =>
                    label.AddContent(124, "Validating Bank Account. Please wait while we process your Request.")));
                actions.CloseComponent();
                actions.AddContent(125, " ");
                actions.OpenComponent<MudProgressCircular>(126);
                actions.AddAttribute(127, "Color", Color.Primary);
                actions.AddAttribute(128, "Indeterminate", true);
                actions.CloseComponent();
                return;
            }

            actions.OpenComponent<MudButton>(129);
            actions.AddAttribute(130, "DropShadow", false);
            actions.AddAttribute(131, "Variant", Variant.Filled);
            actions.AddAttribute(132, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(133, "ChildContent", (RenderFragment)(text => text.AddContent(134, _localizer["Cancel"].Value)));
            actions.CloseComponent();

            // When editing, the submit button reads Update and is styled Secondary. When adding,
            // it reads Save and is styled Success. In phase one both read Validate. Both submit
            // through the EditForm into SaveAsync.
            if (memberBank.Id != 0)
            {
                actions.OpenComponent<MudButton>(135);
                actions.AddAttribute(136, "DropShadow", false);
                actions.AddAttribute(137, "Variant", Variant.Filled);
                actions.AddAttribute(138, "ButtonType", ButtonType.Submit);
                actions.AddAttribute(139, "Disabled", !Validated);
                actions.AddAttribute(140, "Color", Color.Secondary);
                actions.AddAttribute(141, "ChildContent", (RenderFragment)(text =>
                {
                    if (!_confirmValidation)
                    {
                        text.AddContent(142, _localizer["Validate"].Value);
                        return;
                    }
                    text.AddContent(143, _localizer["Update"].Value);
                }));
                actions.CloseComponent();
                return;
            }

            actions.OpenComponent<MudButton>(144);
            actions.AddAttribute(145, "DropShadow", false);
            actions.AddAttribute(146, "Variant", Variant.Filled);
            actions.AddAttribute(147, "ButtonType", ButtonType.Submit);
            actions.AddAttribute(148, "Disabled", !Validated);
            actions.AddAttribute(149, "Color", Color.Success);
            actions.AddAttribute(150, "ChildContent", (RenderFragment)(text =>
            {
                if (!_confirmValidation)
                {
                    text.AddContent(151, _localizer["Validate"].Value);
                    return;
                }
                text.AddContent(152, _localizer["Save"].Value);
            }));
            actions.CloseComponent();
        }

        /// <summary>
        /// Places a field full width on small screens and half width from md up. It uses sequence
        /// through sequence+3.
        /// </summary>
        private static void AddItem(RenderTreeBuilder builder, int sequence, RenderFragment childContent)
        {
            builder.OpenComponent<MudItem>(sequence);
            builder.AddAttribute(sequence + 1, "xs", 12);
            builder.AddAttribute(sequence + 2, "md", 6);
            builder.AddAttribute(sequence + 3, "ChildContent", childContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses sequence through sequence+6. The For expression lets the validator attach its
        /// messages to the matching memberBank property, and setValue writes user input straight
        /// back to the model.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, Expression<Func<string>> field, string label, string value, Action<string> setValue)
        {
            builder.OpenComponent<MudTextField<string>>(sequence);
            builder.AddAttribute(sequence + 1, "Variant", Variant.Outlined);
            builder.AddAttribute(sequence + 2, "Margin", Margin.Dense);
            builder.AddAttribute(sequence + 3, "For", field);
            builder.AddAttribute(sequence + 4, "Label", label);
            builder.AddAttribute(sequence + 5, "Value", value);
            builder.AddAttribute(sequence + 6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.CloseComponent();
        }
    }
}
