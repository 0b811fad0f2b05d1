using SelviNex.Server.Data;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of area 08 manual activation.</summary>
    public static class ManualActivationApi
    {
        public static void Map(RouteGroupBuilder api)
        {
        }
    }
}
