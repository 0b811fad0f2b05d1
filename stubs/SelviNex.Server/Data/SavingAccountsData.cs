namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of area 04 saving accounts.</summary>
    public class SavingAccountsData
    {
    }
}
