using SelviNex.Server.Data;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of area 06 recovery slips.</summary>
    public static class RecoverySlipsApi
    {
        public static void Map(RouteGroupBuilder api)
        {
        }
    }
}
