/*
 * Starts the Blazor WebAssembly app and fills its service container. Main mounts App and
 * HeadOutlet, then calls AddClientServices with a factory for an HttpClient based at the host
 * address. AddClientServices sets the culture first, then registers the UI, authorization, storage
 * and manager services the pages inject. Every manager takes the same scoped HttpClient, so all of
 * them use the base address set in Main.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Managers.BankDetails;
using SelviNex.Client.Infrastructure.Managers.ClientInfo;
using SelviNex.Client.Infrastructure.Managers.Identity.Account;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Client.Infrastructure.Managers.Identity.MenuRole;
using SelviNex.Client.Infrastructure.Managers.Identity.Users;
using SelviNex.Client.Infrastructure.Managers.Installments;
using SelviNex.Client.Infrastructure.Managers.Interceptors;
using SelviNex.Client.Infrastructure.Managers.LoanList;
using SelviNex.Client.Infrastructure.Managers.LoanPaymentApprove;
using SelviNex.Client.Infrastructure.Managers.LoanPaymentRequest;
using SelviNex.Client.Infrastructure.Managers.MannualActivation;
using SelviNex.Client.Infrastructure.Managers.OrgFullDetails;
using SelviNex.Client.Infrastructure.Managers.Preferences;
using SelviNex.Client.Infrastructure.Managers.SavingList;
using SelviNex.Client.Infrastructure.Managers.Settings.StaticVariable;
using SelviNex.Client.Infrastructure.Managers.Settings.TableSetup;
using SelviNex.Client.Infrastructure.Managers.Transaction;
using SelviNex.Client.Infrastructure.Managers.ValidateDayClose;
using SelviNex.Shared.Constants.Localization;
using SelviNex.Shared.Settings;
using System.Globalization;

namespace SelviNex.Client
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            // App renders into the element whose id is app. HeadOutlet is appended inside head,
            // after its existing content.
            builder.RootComponents.Add<App>("#app");
            builder.RootComponents.Add<HeadOutlet>("head::after");
            // The factory runs when the scoped HttpClient is first resolved. In WebAssembly one
            // scope lasts for the whole app run, so one client serves every manager.
            builder.Services.AddClientServices(_ => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
            await builder.Build().RunAsync();
        }

        /// <summary>
        /// Sets the culture and registers everything the pages inject; the tests call it too, with their own HttpClient.
        /// </summary>
        public static IServiceCollection AddClientServices(this IServiceCollection services, Func<IServiceProvider, HttpClient> httpClientFactory)
        {
            // The menu reads the default culture's name, and the pages parse and print dates in it.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(LocalizationConstants.DefaultCulture);
            services.AddMudServices();
            services.AddLocalization();
            services.AddAuthorizationCore();
            // Registered as a singleton, so one policy provider answers every authorization policy
            // lookup for the app's lifetime.
            services.AddSingleton<IAuthorizationPolicyProvider, PermissionPolicyProvider>();
            // Registers the factory's HttpClient as scoped; each manager below receives this
            // instance through its constructor.
            services.AddScoped(httpClientFactory);
            services.AddScoped<ISessionStorageService, SessionStorageService>();
            services.AddScoped<HrStateProvider>();
            // Maps AuthenticationStateProvider to the same HrStateProvider instance. Code that
            // injects either type therefore gets one object and one authentication state.
            services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<HrStateProvider>());
            // In WebAssembly, singleton and scoped registrations both give one instance per app
            // run.
            services.AddSingleton<GlobalVariable>();
            // Registered as its concrete class, with no interface.
            services.AddScoped<ClientPreferenceManager>();
            services.AddScoped<IHttpInterceptorManager, HttpInterceptorManager>();
            services.AddScoped<IAuthenticationManager, AuthenticationManager>();
            services.AddScoped<IAccountManager, AccountManager>();
            services.AddScoped<IUserManager, UserManager>();
            services.AddScoped<IMenuRoleManager, MenuRoleManager>();
            services.AddScoped<IOrgDetailsManager, OrgDetailsManager>();
            services.AddScoped<ITableSetupManager, TableSetupManager>();
            services.AddScoped<IStaticVariableManager, StaticVariableManager>();
            services.AddScoped<IValidateDayCloseLogsManager, ValidateDayCloseLogsManager>();
            services.AddScoped<IClientInfoManager, ClientInfoManager>();
            services.AddScoped<ILoanListManager, LoanListManager>();
            services.AddScoped<IInstallmentManager, InstallmentManager>();
            services.AddScoped<ISavingListManager, SavingListManager>();
            services.AddScoped<IRecentTransactionManager, RecentTransactionManager>();
            services.AddScoped<ILoanPaymentRequestManager, LoanPaymentRequestManager>();
            services.AddScoped<ILoanPaymentApproveManager, LoanPaymentApproveManager>();
            services.AddScoped<IMannualActivationManager, MannualActivationManager>();
            services.AddScoped<IBankDetailsManager, BankDetailsManager>();
            // Returns the collection so further registrations can be chained.
            return services;
        }
    }
}
