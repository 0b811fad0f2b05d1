namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of area 07 loan payment requests.</summary>
    public class LoanPaymentRequestsData
    {
    }
}
