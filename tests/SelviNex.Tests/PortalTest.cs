using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using MiniExcelLibs;
using SelviNex.Shared.Settings;
using System.Globalization;
using SelviNex.Application.Requests.Identity;
using SelviNex.Client;
using SelviNex.Client.Infrastructure.Managers.Identity.Authentication;
using SelviNex.Server.Data;
using System.Net;

// Each test runs a server and renders pages that answer over HTTP; one at a time keeps them steady.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelviNex.Tests
{
    /// <summary>
    /// Starts the stand-in server on a loopback port, registers the client's services the way
    /// Program.cs does (with an HttpClient to that server) and renders through the client's App.
    /// </summary>
    public abstract class PortalTest : TestContext
    {
        protected readonly WebApplicationFactory<Program> Server = new WebApplicationFactory<Program>();
        protected readonly TestJsRuntime Js = new TestJsRuntime();

        protected PortalTest()
        {
            // Answers come over HTTP from the stand-in; give them time on a busy machine.
            DefaultWaitTimeout = TimeSpan.FromSeconds(15);
            Server.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
            Server.StartServer();
            var address = Server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";
            // bUnit registers placeholders for these; the client's own registrations take their place.
            Services.RemoveAll<IAuthorizationService>();
            Services.RemoveAll<AuthenticationStateProvider>();
            Services.AddClientServices(_ => new HttpClient { BaseAddress = new Uri(address) });
            Services.AddSingleton<IJSRuntime>(Js);
            Services.AddSingleton<NavigationManager>(new TestNavigationManager(address));
        }

        protected Store Store => Server.Services.GetRequiredService<Store>();

        protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

        protected async Task SignIn(string userName, string password)
        {
            var result = await Services.GetRequiredService<IAuthenticationManager>().Login(new TokenRequest { UserName = userName, Password = password });
            Assert.True(result.Succeeded, string.Join(", ", result.Messages));
        }

        /// <summary>Opens <paramref name="url"/> in the client's App, as a browser would.</summary>
        protected IRenderedComponent<App> Open(string url)
        {
            // On the renderer's thread: a dialog provider of a page rendered before still hears of it.
            Renderer.Dispatcher.InvokeAsync(() => Navigation.NavigateTo(url)).Wait();
            return RenderComponent<App>();
        }

        /// <summary>An amount as the pages show it: Nepali digit grouping, two decimals.</summary>
        protected static string Rs(decimal amount)
        {
            var format = new CultureInfo("ne-NP", false).NumberFormat;
            format.NumberGroupSizes = new[] { 3, 2 };
            return amount.ToString("#,##,##0.00", format);
        }

        /// <summary>The BS date (yyyy-MM-dd) <paramref name="day"/> days from the stand-in's operating date.</summary>
        protected string Bs(int day) => ConvertNE.ConvertEToNWithDash(Store.Day(day));

        /// <summary>Each Download call so far: its file name and the first sheet's rows.</summary>
        protected List<(string FileName, List<IDictionary<string, object>> Rows)> Downloads() =>
            Js.Calls.Where(c => c.Identifier == "Download").Select(c =>
            {
                var options = c.Args[0];
                string Value(string name) => (string)options.GetType().GetProperty(name).GetValue(options);
                using var stream = new MemoryStream(Convert.FromBase64String(Value("ByteArray")));
                return (Value("FileName"), stream.Query(useHeaderRow: true).Cast<IDictionary<string, object>>().ToList());
            }).ToList();

        /// <summary>
        /// Types <paramref name="text"/> into the element again until <paramref name="assertion"/> holds: a
        /// member box offers nothing until the branch's members have come from the stand-in.
        /// </summary>
        protected static void TypeUntil(IRenderedFragment app, string selector, string text, Action assertion)
        {
            for (var tries = 0; ; tries++)
            {
                app.Find(selector).Input(text);
                try
                {
                    app.WaitForAssertion(assertion, TimeSpan.FromSeconds(2));
                    return;
                }
                catch (Bunit.Extensions.WaitForHelpers.WaitForFailedException) when (tries < 5)
                {
                    // Emptied first, so that the same text starts a new search.
                    app.Find(selector).Input("");
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Server.Dispose();
        }
    }

    public class TestNavigationManager : NavigationManager
    {
        public TestNavigationManager(string baseUri)
        {
            Initialize(baseUri, baseUri);
        }

        protected override void NavigateToCore(string uri, NavigationOptions options)
        {
            Uri = ToAbsoluteUri(uri).ToString();
            NotifyLocationChanged(false);
        }
    }

    /// <summary>The browser side: keeps sessionStorage and records every other call.</summary>
    public class TestJsRuntime : IJSRuntime
    {
        public Dictionary<string, string> SessionStorage { get; } = new Dictionary<string, string>();

        private readonly List<(string Identifier, object[] Args)> _calls = new List<(string, object[])>();

        /// <summary>A copy of the calls so far; pages call from several threads at once.</summary>
        public List<(string Identifier, object[] Args)> Calls
        {
            get
            {
                lock (_calls)
                {
                    return _calls.ToList();
                }
            }
        }

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) => InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
        {
            switch (identifier)
            {
                case "sessionStorage.getItem":
                    return ValueTask.FromResult((TValue)(object)SessionStorage.GetValueOrDefault((string)args[0]));
                case "sessionStorage.setItem":
                    SessionStorage[(string)args[0]] = (string)args[1];
                    break;
                case "sessionStorage.removeItem":
                    SessionStorage.Remove((string)args[0]);
                    break;
                default:
                    lock (_calls)
                    {
                        _calls.Add((identifier, args));
                    }
                    break;
            }
            return ValueTask.FromResult(default(TValue));
        }
    }
}
