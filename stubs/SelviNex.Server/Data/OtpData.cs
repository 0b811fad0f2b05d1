namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of area 10 identity: OTP.</summary>
    public class OtpData
    {
    }
}
