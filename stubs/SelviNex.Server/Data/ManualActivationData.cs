namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of area 08 manual activation.</summary>
    public class ManualActivationData
    {
    }
}
