/*
 * Defines the path at which the SignalR hub is reached.
 */
namespace SelviNex.Shared.Constants.Application
{
    public static class ApplicationConstants
    {
        public static class SignalR
        {
            public const string HubUrl = "/signalRHub";
        }
    }
}
