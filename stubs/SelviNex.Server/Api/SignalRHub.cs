using Microsoft.AspNetCore.SignalR;

namespace SelviNex.Server.Api
{
    /// <summary>The hub the pages connect to; nothing is sent over it.</summary>
    public class SignalRHub : Hub
    {
    }
}
