using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System.Security.Claims;
using Blazored.SessionStorage;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Shared.Constants.Permission;
using SelviNex.Shared.Settings;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using System.Net.Http;
using Microsoft.OData.Edm;

namespace SelviNex.Client.Shared.Components
{
    [Authorize]
    public partial class ExtendedAttributes : ComponentBase
    {
    }
}
