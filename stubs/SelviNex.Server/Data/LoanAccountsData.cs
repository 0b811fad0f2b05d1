namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of area 03 loan accounts.</summary>
    public class LoanAccountsData
    {
    }
}
