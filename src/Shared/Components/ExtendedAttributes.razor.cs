using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System.Security.Claims;
using Microsoft.AspNetCore.Identity;
using Blazored.SessionStorage;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Roles;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Shared.Constants.Permission;
using SelviNex.Shared.Constants.Role;
using SelviNex.Shared.Settings;
using SelviNex.Shared.Constants.Language;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using System.Net.Http;
using ChartType = SelviNex.Client.Extensions.ChartType;
using Microsoft.OData.Edm;
using SelviNex.Client.Pages.Property;

namespace SelviNex.Client.Shared.Components
{
    [Authorize]
    public partial class ExtendedAttributes : ComponentBase
    {
    }
}
