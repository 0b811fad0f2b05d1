namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of area 05 installments.</summary>
    public class InstallmentsData
    {
    }
}
