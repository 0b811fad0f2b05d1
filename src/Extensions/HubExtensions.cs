using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using SelviNex.Shared.Constants.Application;

namespace SelviNex.Client.Extensions
{
    public static class HubExtensions
    {
        /// <summary>
        /// The connection the layout hands down, or a new one to the server's hub where there is none
        /// (dialogs outside the layout's cascade). Callers start it.
        /// </summary>
        public static HubConnection TryInitialize(this HubConnection hubConnection, NavigationManager navigationManager)
        {
            return hubConnection ?? new HubConnectionBuilder().WithUrl(navigationManager.ToAbsoluteUri(ApplicationConstants.SignalR.HubUrl)).Build();
        }
    }
}
