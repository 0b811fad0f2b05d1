namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of area 09 member bank setup.</summary>
    public class MemberBankSetupData
    {
    }
}
