using SelviNex.Server.Data;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of area 10 identity: OTP.</summary>
    public static class OtpApi
    {
        public static void Map(RouteGroupBuilder api)
        {
        }
    }
}
