using SelviNex.Server.Data;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of area 05 installments.</summary>
    public static class InstallmentsApi
    {
        public static void Map(RouteGroupBuilder api)
        {
        }
    }
}
