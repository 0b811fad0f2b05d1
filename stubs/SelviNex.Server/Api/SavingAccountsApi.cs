using SelviNex.Server.Data;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of area 04 saving accounts.</summary>
    public static class SavingAccountsApi
    {
        public static void Map(RouteGroupBuilder api)
        {
        }
    }
}
