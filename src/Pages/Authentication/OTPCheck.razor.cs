/*
 * Renders a registration step page where the user types the OTP sent to their phone, with the
 * client ID and phone number taken from the route. BuildRenderTree draws a two-panel layout: an
 * image on the left and, on the right, the form that BuildForm builds from the AddTextField and
 * AddButton helpers. The Verify button runs VerifyOtp, which checks the typed OTP through
 * UserManager and, on the exact message "OTP VERIFIED", moves on to the InsertUser page. The
 * Resend button runs ResendOTP, which makes a registration call first and asks for a new SMS only
 * when that call succeeds. Each outcome is shown to the user as a snackbar message.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using SelviNex.Application.Requests.Identity;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Shared.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;

namespace SelviNex.Client.Pages.Authentication
{
    /// <summary>
    /// The two route segments fill ClientId and PhoneNumber, so /Otpcheck/abc/5551234 sets ClientId
    /// to "abc" and PhoneNumber to "5551234".
    /// </summary>
    [Authorize]
    [AllowAnonymous]
    [Microsoft.AspNetCore.Components.Layout(typeof(Shared.MainLayout))]
    [Route("/Otpcheck/{ClientId}/{PhoneNumber}")]
    public class OTPCheck : ComponentBase
    {
        /// <summary>
        /// CSS is written into the page as raw markup ahead of the layout. The 1300px rule shrinks
        /// padding, inputs and buttons. The 700px rule hides the left image panel, stacks the
        /// buttons at full width and lets the right panel span the whole width.
        /// </summary>
        private const string PageStyle = "<style>\r\n    .wrapper {\r\n        width: 80%;\r\n        height: 80%;\r\n        display: flex;\r\n    }\r\n\r\n    .right-container {\r\n        width: 50%;\r\n        height: 100%;\r\n        background-color: white;\r\n        border-radius: 0 25px 25px 0;\r\n        padding: 5% 10% 0 10%;\r\n        box-shadow: rgba(0, 0, 0, 0.1) 0px 10px 15px -3px, rgba(0, 0, 0, 0.05) 0px 4px 6px -2px;\r\n        ;\r\n    }\r\n\r\n    .left-container {\r\n        width: 50%;\r\n        background: linear-gradient(180deg, #80D4CB 0.01%, #4097C9 0.02%, #92EDE3 100%);\r\n        /* background-color:#67BFB5;*/\r\n        height: 100%;\r\n        border-radius: 25px 0 0 25px;\r\n        box-shadow: rgba(0, 0, 0, 0.1) 0px 10px 15px -3px, rgba(0, 0, 0, 0.05) 0px 4px 6px -2px;\r\n        padding: 5%;\r\n    }\r\n      .btns {\r\n        font-family: 'Nunito';\r\n        font-size: 16px;\r\n        font-weight: bold;\r\n        height: 50px;\r\n        border-radius: 10px;\r\n        background-color: #1DA1F2;\r\n        margin-top:15px;\r\n        color:white;\r\n        width:48%;\r\n        \r\n    }\r\n    .btnss{\r\n        display:flex;\r\n        justify-content:space-between;\r\n        \r\n    }\r\n       \r\n\r\n    .btns:hover {\r\n        background-color: #5FCFE2;\r\n    }\r\n     .heading {\r\n        font-size: 24px;\r\n        color: grey;\r\n    }\r\n     .mud-input-control.mud-input-control-margin-dense {\r\n        margin-top: 25px;\r\n    }\r\n\r\n    .mud-input > input.mud-input-root, div.mud-input-slot.mud-input-root {\r\n        font-family: 'Nunito';\r\n        height: 2rem;\r\n    }\r\n\r\n    .mud-input.mud-input-outlined .mud-input-outlined-border {\r\n        border-radius: 10px;\r\n    }\r\n     @media only screen and (max-width: 1300px) {\r\n        .right-container {\r\n            padding: 5%;\r\n        }\r\n\r\n        .mud-input > input.mud-input-root, div.mud-input-slot.mud-input-root {\r\n            height: 1.5rem;\r\n        }\r\n\r\n        .mud-input-control.mud-input-control-margin-dense {\r\n            margin-top: 15px;\r\n        }\r\n\r\n        .btns {\r\n            height: 40px;\r\n        }\r\n\r\n        .heading {\r\n            font-size: 20px;\r\n            \r\n        }\r\n    }\r\n\r\n    @media only screen and (max-width: 700px) {\r\n        .heading {\r\n            font-size: 18px;\r\n    \r\n        }\r\n        .left-container {\r\n            display: none;\r\n        }\r\n        .btns{\r\n            width:100%;\r\n        }\r\n        .btnss{\r\n            display:block;\r\n        }\r\n        .right-container {  \r\n            width: 100%;\r\n            border-radius: 25px;\r\n        }\r\n        .registers{\r\n            display:block;\r\n        }\r\n    }\r\n   </style>\r\n";

        [Inject] private IStringLocalizer<OTPCheck> _localizer { get; set; }
        [Inject] private GlobalVariable _globalVariable { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private Blazored.SessionStorage.ISessionStorageService _sessionStorage { get; set; }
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
        /// VerifyOtp and ResendOTP make their server calls through this property, not through
        /// _userManager.
        /// </summary>
        [Inject] private IUserManager UserManager { get; set; }

        RegisterRequest _registerUserModel = new RegisterRequest();
        /// <summary>
        /// Set from the route and shown in a read-only field. VerifyOtp sends it on in Base64, and
        /// ResendOTP sends it as plain text in the RegisterRequest.
        /// </summary>
        [Parameter]
        public string ClientId { get; set; }
        [Parameter]
        public string PhoneNumber { get; set; }
        protected override async Task OnInitializedAsync()
        {
        }
        /// <summary>
        /// Holds whatever the user typed in the OTP field, written by that field's ValueChanged
        /// callback. It stays null until the user types, and VerifyOtp sends it exactly as it is.
        /// </summary>
        private string OTPValue;

        [Inject]
        private IAuthenticationManager _authenticationManager { get; set; }
        
      
        /// <summary>
        /// Success depends only on an exact match of the response message. Any other text,
        /// including the same words in different casing, is shown as an error, and the page stays
        /// where it is.
        /// </summary>
        public async Task VerifyOtp()
        {
          
            var response =await UserManager.VerifyOTP(PhoneNumber,OTPValue);
            if (response.Message == "OTP VERIFIED")
            {
                _snackBar.Add(response.Message, Severity.Success);

                // Both route values go through UTF-8 and then Base64 before navigation. For
                // example, ClientId "ab" (bytes 0x61 0x62) becomes "YWI=", and phone "123" becomes
                // "MTIz".
                var selectedClientIdBytes = System.Text.Encoding.UTF8.GetBytes(ClientId);
                var SelectedClientBase64 = Convert.ToBase64String(selectedClientIdBytes);
                var PhoneBytes = System.Text.Encoding.UTF8.GetBytes(PhoneNumber);
                var Phonebase64 = Convert.ToBase64String(PhoneBytes);

                _navigationManager.NavigateTo("/InsertUser/" + SelectedClientBase64 + "/" + Phonebase64);
            }
            else
            {
                _snackBar.Add(response.Message, Severity.Error);
            }

        }

        /// <summary>
        /// Both request objects are built before any call is made. The SMS request built here is
        /// sent only when RegistrationOTP returns the exact message "Phone Number Verified".
        /// </summary>
        public async Task ResendOTP()
        {
            RegisterRequest request = new RegisterRequest();
            request.ClientId = ClientId;
            request.PhoneNumber = PhoneNumber;

            System.Collections.Generic.List<Jsondata> objList = new System.Collections.Generic.List<Jsondata>();

            // This is the single entry in the SMS batch for this phone. Both date fields hold
            // today's date as a short date string in the current culture.
            Jsondata data = new Jsondata
            {
                COMPANYCODE = "eldania",
                MEMBERNO = "",
                PHONENO = PhoneNumber,
                // The server that sends the SMS adds the OTP it made for this phone.
                SMS= "Your verification OTP code is : ",
                MEETINGDATE = DateTime.Now.Date.ToShortDateString(),
                CREATEDDATE = DateTime.Now.Date.ToShortDateString(),
                BRANCH_ID = 0,
                CENTERCODE = "",
                STATUS = "false"
            };
            objList.Add(data);

            // The payload wraps the one-item list together with its own fixed company code.
            SmsOtpRequestModel otpRequest = new SmsOtpRequestModel
            {
                jsondata = objList,
                companycode = "31",

            };

            var response = await UserManager.RegistrationOTP(request);

            if (response.Message == "Phone Number Verified")
            {
                // This call is reached only after the registration step has succeeded.
                var otpResult = await UserManager.OTPCHECK(otpRequest);


                // Only the exact reply "SUCCESS" counts as sent. Any other reply shows a fixed
                // error text, not the server's message.
                if (otpResult.Message == "SUCCESS")
                {

                    _snackBar.Add("OTP SEND", Severity.Success);
                }

                else
                {
                    _snackBar.Add("Could Not Send OTP", Severity.Error);
                }
            }

            else
            {

                // On a failed registration step, the server's own message is shown, and no SMS is
                // requested.
                _snackBar.Add(response.Message, Severity.Error);

            }
        }

        /// <summary>
        /// Sequence numbers are fixed literals for each position so Blazor's diffing can match
        /// frames between renders. Each nested lambda writes into its own child builder, and every
        /// Open call must be paired with a Close call at the same level.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, PageStyle);
            builder.OpenComponent<MudItem>(1);
            builder.AddAttribute(2, "Class", "wrapper ");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(wrapper =>
            {
                wrapper.OpenComponent<MudItem>(4);
                wrapper.AddAttribute(5, "Class", "left-container");
                wrapper.AddAttribute(6, "ChildContent", (RenderFragment)(left =>
                {
                    left.OpenComponent<MudItem>(7);
                    left.AddAttribute(8, "Style", "display:flex; justify-content:center; align-items:center;height:90%");
                    left.AddAttribute(9, "Class", "pt-2");
                    left.AddAttribute(10, "ChildContent", (RenderFragment)(image =>
                        image.AddMarkupContent(11, "<img src=\"\\media\\reg-bg.png\" width=\"100%\" height=\"fit-content\">")));
                    left.CloseComponent();
                }));
                wrapper.CloseComponent();

                wrapper.OpenComponent<MudItem>(12);
                wrapper.AddAttribute(13, "Class", "right-container");
                // The right panel's content comes from BuildForm, passed as a method group that is
                // converted to a RenderFragment.
                wrapper.AddAttribute(14, "ChildContent", (RenderFragment)BuildForm);
                wrapper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the heading, three text fields and the button row. The sequence numbers here
        /// belong to this fragment's builder, so they can repeat numbers used in BuildRenderTree.
        /// </summary>
        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(heading =>
            {
                heading.OpenElement(3, "div");
                heading.AddAttribute(4, "style", "text-align:center");
                heading.OpenComponent<MudText>(5);
                heading.AddAttribute(6, "Class", "heading");
                heading.AddAttribute(7, "Style", "font-family:'Nunito';font-weight:bold;");
                heading.AddAttribute(8, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(9, _localizer["OTP Verification (Register)"].Value)));
                heading.CloseComponent();
                heading.CloseElement();
            }));
            builder.CloseComponent();

            // These two fields get a For expression and are marked read-only. Their ValueChanged
            // callbacks still write back to the properties.
            AddTextField(builder, 10, () => ClientId, true, _localizer["Client ID"].Value, ClientId, value => ClientId = value);
            AddTextField(builder, 11, () => PhoneNumber, true, _localizer["Phone Number"].Value, PhoneNumber, value => PhoneNumber = value);
            // Passing null for the field means AddTextField adds neither For nor ReadOnly. The
            // false readOnly value is therefore never applied, and the field stays editable by
            // default.
            AddTextField(builder, 12, null, false, _localizer["OTP"].Value, OTPValue, value => OTPValue = value);

            builder.OpenComponent<MudItem>(13);
            builder.AddAttribute(14, "Class", "btnss");
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(buttons =>
            {
                AddButton(buttons, 16, VerifyOtp, _localizer["Verify OTP"].Value);
                AddButton(buttons, 17, ResendOTP, _localizer["Resend Otp"].Value);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// OpenRegion gives each call its own sequence space, so the inner numbers 0 to 10 do not
        /// clash across the three calls made from BuildForm. Together, Value and ValueChanged form
        /// a two-way binding: the typed text is passed to the valueChanged action, and because the
        /// callback is created with this page as its receiver, the page re-renders afterwards.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, Expression<Func<string>> field, bool readOnly, string label, string value, Action<string> valueChanged)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudTextField<string>>(3);
                // For and ReadOnly are added together. A field without a For expression is always
                // left editable, whatever readOnly says.
                if (field != null)
                {
                    item.AddAttribute(4, "For", field);
                    item.AddAttribute(5, "ReadOnly", readOnly);
                }
                item.AddAttribute(6, "Label", label);
                item.AddAttribute(7, "Margin", Margin.Dense);
                item.AddAttribute(8, "Variant", Variant.Outlined);
                item.AddAttribute(9, "Value", value);
                item.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Uses the same region pattern as AddTextField. The Func&lt;Task&gt; is wrapped as an
        /// EventCallback&lt;MouseEventArgs&gt;, so the click arguments are dropped, and the page
        /// re-renders once the returned task completes.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, Func<Task> onClick, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Class", "btns");
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(3, "Variant", Variant.Filled);
            builder.AddAttribute(4, "Size", Size.Large);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(6, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
