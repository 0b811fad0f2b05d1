/*
 * Declares the two inputs of an authorization-gated heading component, which a parent passes in;
 * the class keeps no state or logic of its own.
 */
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

namespace SelviNex.Client.Shared.Components
{
    [Authorize]
    public partial class HeroTitle : ComponentBase
    {
        /// <summary>
        /// Stays null when the parent leaves it out, and Blazor sets it again each time the parent
        /// re-renders with a new value.
        /// </summary>
        [Parameter] public string Title { get; set; }
        [Parameter] public string Description { get; set; }

    }
}
