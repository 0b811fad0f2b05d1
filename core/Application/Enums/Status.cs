namespace SelviNex.Application.Enums
{
    /// <summary>Status of a loan payment request.</summary>
    public enum Status
    {
        PENDING = 1,
        APPROVED = 2,
        REJECTED = 3
    }
}
