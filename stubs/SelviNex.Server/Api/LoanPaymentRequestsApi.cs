using SelviNex.Server.Data;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of area 07 loan payment requests.</summary>
    public static class LoanPaymentRequestsApi
    {
        public static void Map(RouteGroupBuilder api)
        {
        }
    }
}
