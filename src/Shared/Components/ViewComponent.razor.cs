/*
 * Declares the inputs of an authorization-gated component: a parent passes text values, two flags
 * and three callbacks. The class adds no state or logic, so these parameters are its whole
 * contract.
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
    public partial class ViewComponent : ComponentBase
    {
        [Parameter] public string TableName { get; set; }

        /// <summary>
        /// Nothing here copies this into BindValue, so the two strings stay independent of each
        /// other.
        /// </summary>
        [Parameter] public string InitialValue { get; set; }
        /// <summary>
        /// When the parent passes no handler, this holds the default EventCallback, whose
        /// InvokeAsync finishes without doing any work.
        /// </summary>
        [Parameter] public EventCallback OnClick { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        [Parameter] public string BindValue { get; set; }
        [Parameter] public EventCallback<string> TextChanged { get; set; }
        /// <summary>
        /// Both bool flags below default to false when the parent leaves them out, and nothing here
        /// links one to the other.
        /// </summary>
        [Parameter] public string For { get; set; }
        [Parameter] public bool Disabled { get; set; }

        [Parameter] public bool DisableTextField { get; set; }

    }
}
