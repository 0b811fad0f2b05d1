/*
 * Renders the side navigation for the current user as a fixed Home link followed by menu entries
 * loaded per user. OnParametersSetAsync fetches a flat menu list and records the culture name.
 * BuildRenderTree wraps a MudNavMenu in a MudPaper and hands its content to RenderMenuItems.
 * RenderMenuItems turns entries into one level of groups and links by matching each entry's
 * ParentItem to a top-level entry's MenuName. GetMenuTitle chooses the Nepali or default name for
 * each label.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using MudBlazor.Services;
using SelviNex.Application.Responses.Identity;
using SelviNex.Client.Extensions;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.MenuRole;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Shared;
using SelviNex.Shared.Constants.Permission;
using SelviNex.Shared.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;


namespace SelviNex.Client.Shared
{
    [Authorize]
    public class NavMenu : ComponentBase
    {
        /// <summary>
        /// SVG path markup passed as the Home link's Icon; MudBlazor takes icon strings of this
        /// form and draws them inside an svg element.
        /// </summary>
        private const string HomeIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 5.69l5 4.5V18h-2v-6H9v6H7v-7.81l5-4.5M12 3L2 12h3v8h6v-6h2v6h6v-8h3L12 3z\"/>";

        /// <summary>
        /// Flat list in which hierarchy is implied only by ParentItem naming another entry's
        /// MenuName. It starts empty, so a render before loading finishes shows just the Home link.
        /// </summary>
        private List<MenuRoleResponse> menuList = new List<MenuRoleResponse>();
        /// <summary>
        /// Culture name captured when the menu loads and compared with "ne-NP" in GetMenuTitle.
        /// While it is still empty, default names are used.
        /// </summary>
        private string currLangCode = "";
        [Inject]
        private IMenuRoleManager menuRoleManager { get; set; }

        [Inject]
        private IStringLocalizer<NavMenu> _localizer { get; set; }

        [Inject]
        private GlobalVariable _globalVariable { get; set; }

        [Inject]
        private IJSRuntime _jsRuntime { get; set; }

        [Inject]
        private Blazored.SessionStorage.ISessionStorageService _sessionStorage { get; set; }

        [Inject]
        private IUserManager _userManager { get; set; }

        [Inject]
        private ClientPreferenceManager _clientPreferenceManager { get; set; }

        [Inject]
        private IHttpInterceptorManager _interceptor { get; set; }

        [Inject]
        private HttpClient _httpClient { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }

        [Inject]
        private ISnackbar _snackBar { get; set; }

        [Inject]
        private IAuthorizationService _authorizationService { get; set; }

        [Inject]
        private HrStateProvider _stateProvider { get; set; }

        [Inject]
        private NavigationManager _navigationManager { get; set; }

        [Inject]
        private IAccountManager _accountManager { get; set; }

        [Inject]
        private IAuthenticationManager _authenticationManager { get; set; }


        /// <summary>
        /// Runs on every parameter set and reloads the menu each time. Blazor renders again once
        /// the awaited load completes, so the new list and culture appear then.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            menuList = (await menuRoleManager.GetUserMenuListAsync()).Data;
            currLangCode = System.Globalization.CultureInfo.DefaultThreadCurrentCulture.Name;

        }

        /// <summary>
        /// For example, with currLangCode "ne-NP" this returns MenuNameNepali, and with "en-US" or
        /// an empty string it returns MenuName.
        /// </summary>
        private string GetMenuTitle(MenuRoleResponse item)
        {
            return currLangCode == "ne-NP" ? item.MenuNameNepali : item.MenuName;
        }

        /// <summary>
        /// Sequence numbers are fixed literals tied to each source position, which Blazor's diffing
        /// relies on to match frames between renders. They must not be generated at runtime.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Class", "d-inline-flex py-3");
            builder.AddAttribute(2, "Square", true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(paperContent =>
            {
                paperContent.OpenComponent<MudNavMenu>(4);
                paperContent.AddAttribute(5, "Class", "mud-width-full");
                paperContent.AddAttribute(6, "ChildContent", (RenderFragment)RenderMenuItems);
                paperContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderMenuItems(RenderTreeBuilder builder)
        {
            // Match is set to NavLinkMatch.All so Home is highlighted only on the exact "/" URL,
            // not on every page beneath it.
            builder.OpenComponent<MudNavLink>(7);
            builder.AddAttribute(8, "Href", "/");
            builder.AddAttribute(9, "Match", NavLinkMatch.All);
            builder.AddAttribute(10, "Icon", HomeIcon);
            builder.AddAttribute(11, "IconColor", Color.Primary);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(homeContent =>
            {
                homeContent.AddContent(13, _localizer["Home"].Value);
            }));
            builder.CloseComponent();

            // Only entries with a null or empty ParentItem become top-level items. Other entries
            // are shown only inside the group of the top-level entry whose MenuName equals their
            // ParentItem. An entry pointing at a nested or missing parent is therefore never
            // rendered.
            foreach (var menu in menuList.Where(s => string.IsNullOrEmpty(s.ParentItem)).ToList())
            {
                // Scans the whole list for any entry naming this one as parent. For example,
                // "Reports" with two such entries becomes a group holding two links. An entry with
                // none becomes a plain link to its own Path.
                bool hasChildren = menuList.Where(s => s.ParentItem == menu.MenuName).FirstOrDefault() != null;
                if (hasChildren)
                {
                    builder.OpenComponent<MudNavGroup>(14);
                    builder.AddAttribute(15, "Title", GetMenuTitle(menu));
                    builder.AddAttribute(16, "Icon", menu.Icon);
                    // Every group starts collapsed on each render.
                    builder.AddAttribute(17, "Expanded", false);
                    builder.AddAttribute(18, "ChildContent", (RenderFragment)(groupContent =>
                    {
                        // Children keep the order they have in menuList. A group's own Path is not
                        // rendered as a link.
                        foreach (var subMenu in menuList.Where(s => s.ParentItem == menu.MenuName).ToList())
                        {
                            groupContent.OpenComponent<MudNavLink>(19);
                            groupContent.AddAttribute(20, "Href", subMenu.Path);
                            groupContent.AddAttribute(21, "Icon", subMenu.Icon);
                            groupContent.AddAttribute(22, "ChildContent", (RenderFragment)(linkContent =>
                            {
                                linkContent.AddContent(23, GetMenuTitle(subMenu));
                            }));
                            groupContent.CloseComponent();
                        }
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    // Childless top-level entries get the primary icon colour, like Home. Links
                    // inside groups use the default colour.
                    builder.OpenComponent<MudNavLink>(24);
                    builder.AddAttribute(25, "IconColor", Color.Primary);
                    builder.AddAttribute(26, "Href", menu.Path);
                    builder.AddAttribute(27, "Icon", menu.Icon);
                    builder.AddAttribute(28, "ChildContent", (RenderFragment)(linkContent =>
                    {
                        linkContent.AddContent(29, GetMenuTitle(menu));
                    }));
                    builder.CloseComponent();
                }
            }
        }


    }
}
