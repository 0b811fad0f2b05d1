namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of manual activation.</summary>
    public class ManualActivationData
    {
        public List<ActivationRow> Activations { get; set; } = new List<ActivationRow>();
    }

    public class ActivationRow
    {
        public int Id { get; set; }

        public string MemberId { get; set; }

        public string PhoneNumber { get; set; }
    }
}
