namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of area 06 recovery slips.</summary>
    public class RecoverySlipsData
    {
    }
}
