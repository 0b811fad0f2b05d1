using SelviNex.Server.Data;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of area 03 loan accounts.</summary>
    public static class LoanAccountsApi
    {
        public static void Map(RouteGroupBuilder api)
        {
        }
    }
}
