using SelviNex.Server.Data;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of area 09 member bank setup.</summary>
    public static class MemberBankSetupApi
    {
        public static void Map(RouteGroupBuilder api)
        {
        }
    }
}
