namespace SelviNex.Client.Infrastructure.Managers.BankDetails
{
    public interface IBankDetailsManager
    {
    }
}
